# Discovery of setting {4}: asks {3} in {2} for its current value through the provider's get method.
$logFolder = {0}
New-Item -ItemType Directory -Path $logFolder -Force | Out-Null
$logFile = Join-Path $logFolder '{1}.log'
$request = @'
{6}
'@
$result = Invoke-CimMethod -Namespace '{2}' -ClassName '{3}' -MethodName 'get' -Arguments @{{ xmlDocument = $request }}
"$(Get-Date -Format o) get {4}: $($result.xmlResponse)" | Out-File $logFile -Append
Write-Output ([xml]$result.xmlResponse).SelectSingleNode("//*[@name='{4}']").InnerText
