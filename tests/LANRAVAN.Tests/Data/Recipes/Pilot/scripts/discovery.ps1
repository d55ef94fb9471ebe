# Pilot recipe discovery: the value of "{5}" that {2}\{3} reports.
$logFile = {0} + '\Discovery.log'
"Checking {5} for {1}" | Out-File $logFile -Append
$provider = Get-CimInstance -Namespace "{2}" -ClassName "{3}"
Write-Host $provider.Get("{7}")
