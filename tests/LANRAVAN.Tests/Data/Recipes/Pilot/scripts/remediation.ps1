# Pilot recipe remediation: sets "{7}" to "{8}" through {2}\{3}.{4}.
$logFile = {0} + '\Remediation.log'
"Setting {7} to {8} for {1}" | Out-File $logFile -Append
$provider = Get-CimInstance -Namespace "{2}" -ClassName "{3}"
$provider.{4}("{6}") | Out-File $logFile -Append
Write-Output "0"
[System.Environment]::Exit(0)
