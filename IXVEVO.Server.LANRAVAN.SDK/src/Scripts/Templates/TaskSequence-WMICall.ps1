# Task sequence step: sets {0} through the {5} method of {4} in {3}.
$request = @'
{2}
'@
$result = Invoke-CimMethod -Namespace '{3}' -ClassName '{4}' -MethodName '{5}' -Arguments @{{ xmlDocument = $request }}
"$(Get-Date -Format o) {5} {0}: $($result.xmlResponse)"
exit $result.ReturnValue
