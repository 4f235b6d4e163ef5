# Shares the folder given as the first argument over SMB with full access for Everyone and shows
# the resulting share path. The folder context menu written by NetworkShareContextMenuTweak runs it.
param([Parameter(Mandatory = $true)][string]$Path)

# Creating a share needs administrator rights: the script starts itself again elevated.
$principal = New-Object Security.Principal.WindowsPrincipal([Security.Principal.WindowsIdentity]::GetCurrent())
if (-not $principal.IsInRole([Security.Principal.WindowsBuiltInRole]::Administrator)) {
    Start-Process powershell.exe -Verb RunAs -WindowStyle Hidden -ArgumentList @(
        '-NoProfile', '-ExecutionPolicy', 'Bypass', '-File', "`"$PSCommandPath`"", "`"$Path`"")
    exit
}

$shell = New-Object -ComObject WScript.Shell
try {
    $folder = (Resolve-Path -LiteralPath $Path).ProviderPath.TrimEnd('\')
    $name = Split-Path -Path $folder -Leaf
    # Everyone is named by its SID, since the account name differs by Windows language.
    $everyone = (New-Object Security.Principal.SecurityIdentifier 'S-1-1-0').Translate([Security.Principal.NTAccount]).Value

    $existing = Get-SmbShare -Name $name -ErrorAction SilentlyContinue
    if (-not $existing) {
        New-SmbShare -Name $name -Path $folder -FullAccess $everyone -ErrorAction Stop | Out-Null
    } elseif ($existing.Path -ne $folder) {
        throw "'$name' adında başka bir klasör zaten paylaşılıyor: $($existing.Path)"
    }

    $shell.Popup("Paylaşıldı: \\$env:COMPUTERNAME\$name", 0, 'Ağ paylaşımı', 64) | Out-Null
} catch {
    $shell.Popup("Paylaşılamadı: $($_.Exception.Message)", 0, 'Ağ paylaşımı', 16) | Out-Null
    exit 1
}
