# Remediation of setting {7}: hands the request to {3} in {2} through the provider's {4} method.
$logFolder = {0}
New-Item -ItemType Directory -Path $logFolder -Force | Out-Null
$logFile = Join-Path $logFolder '{1}.log'
$request = @'
{6}
'@
$result = Invoke-CimMethod -Namespace '{2}' -ClassName '{3}' -MethodName '{4}' -Arguments @{{ xmlDocument = $request }}
"$(Get-Date -Format o) {4} {7}: $($result.xmlResponse)" | Out-File $logFile -Append
exit $result.ReturnValue
