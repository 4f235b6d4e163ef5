/*
 * Builds the catalog of one-click install actions and the packs that group them, all bound to a
 * single ProgramInstallService passed in by the caller. BuildExtraActions defines the data-driven
 * entries (silent installers and portable downloads), each keyed by a string Id. The three public
 * builders call it again on every call, index the result by Id and pick entries out of it, mixing
 * them with dedicated action classes. Each public call therefore returns new action objects that
 * are not shared with other calls. The small path and detection helpers at the end build Program
 * Files or local app data paths and forward checks to ProgramInstallService.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

/// <summary>
/// Tüm tek-tık programlar ve paketler. Detayı UI'da gösterme; sadece kur ve paket öner.
/// </summary>
internal static class ProgramCatalog
{
    /// <summary>
    /// Returns the flat list of individual programs in display order: the three remote-desktop
    /// tools first, then the eighteen dedicated action classes, then the remaining data-driven
    /// entries in the order BuildExtraActions defines them. With the current 24 extras, 19 are
    /// appended, for 40 actions in total.
    /// </summary>
    public static IReadOnlyList<IProgramAction> BuildIndividualActions(ProgramInstallService installer)
    {
        // The same list feeds both the Id lookup and the filter below, so the entries in top and
        // in rest are the very objects built here and none is created twice.
        var all = BuildExtraActions(installer);
        // ToDictionary throws ArgumentException if two entries share an Id, so Ids in
        // BuildExtraActions must stay unique. Ordinal comparison means the lookups below must
        // match the Id's case exactly.
        var extras = all.ToDictionary(a => a.Id, StringComparer.Ordinal);

        // A missing Id throws KeyNotFoundException here, which fails the whole call. Renaming
        // "program-rustdesk" or "program-alpemix" therefore needs matching edits here and in the
        // filter below.
        IProgramAction[] top =
        [
            new AnyDeskInstallAction(installer),
            extras["program-rustdesk"],
            extras["program-alpemix"]
        ];

        // These types take only the installer. They are constructed here and nowhere else in this
        // method, so each appears once in the result.
        var rest = new List<IProgramAction>
        {
            new ChromeInstallAction(installer),
            new DiscordInstallAction(installer),
            new EdgeInstallAction(installer),
            new OperaGxInstallAction(installer),
            new WinRarInstallAction(installer),
            new HardDiskSentinelInstallAction(installer),
            new OfficeInstallAction(installer),
            new ProcessExplorerInstallAction(installer),
            new CoreTempInstallAction(installer),
            new WubInstallAction(installer),
            new RufusInstallAction(installer),
            new AttoDiskBenchmarkInstallAction(installer),
            new MsiAfterburnerInstallAction(installer),
            new NvidiaDriverInstallAction(installer),
            new FurMarkInstallAction(installer),
            new OcctInstallAction(installer),
            new TightVncInstallAction(installer),
            new SpotifyInstallAction(installer)
        };
        // The excluded Ids must stay in step with the ones used elsewhere. RustDesk and Alpemix
        // are already in top, so leaving them in would list them twice. Steam, Epic and EA belong
        // to BuildGamingPlatformActions. Every other extra, including any new one, falls through
        // to this list automatically.
        rest.AddRange(all.Where(a => a.Id is not "program-rustdesk" and not "program-alpemix"
            and not "program-steam" and not "program-epic" and not "program-ea"));

        // The spreads keep order: top's three items come first, then rest exactly as built above.
        return [..top, ..rest];
    }

    /// <summary>
    /// Returns the gaming launchers in the order Steam, EA, Epic, which differs from their order in
    /// BuildExtraActions. Like the other builders, it constructs the full extras list just to pick
    /// three entries, so it returns new instances on every call.
    /// </summary>
    public static IReadOnlyList<IProgramAction> BuildGamingPlatformActions(ProgramInstallService installer)
    {
        // Same Id lookup as in BuildIndividualActions: a duplicate Id throws while the dictionary
        // is built, and a missing one throws at the indexer below.
        var extras = BuildExtraActions(installer).ToDictionary(a => a.Id, StringComparer.Ordinal);
        return
        [
            extras["program-steam"],
            extras["program-ea"],
            extras["program-epic"]
        ];
    }

    /// <summary>
    /// Returns eight packs. Each one has an Id, a title, a summary string, an icon string and the
    /// actions it contains. Packs draw either on dedicated action classes built here or on extras
    /// looked up by Id.
    /// </summary>
    public static IReadOnlyList<IProgramPack> BuildPacks(ProgramInstallService installer)
    {
        // Each dedicated action is created once and can be reused across packs. winRar is the same
        // object in both "Basic Windows" and "Office Pack". None of these objects is shared with
        // the lists returned by the other builders.
        var chrome = new ChromeInstallAction(installer);
        var winRar = new WinRarInstallAction(installer);
        var coreTemp = new CoreTempInstallAction(installer);
        var hds = new HardDiskSentinelInstallAction(installer);
        var rufus = new RufusInstallAction(installer);
        var procExp = new ProcessExplorerInstallAction(installer);
        var office = new OfficeInstallAction(installer);
        // A fresh extras list, separate from the one built by any other method call.
        var extras = BuildExtraActions(installer).ToDictionary(a => a.Id, StringComparer.Ordinal);

        // Req turns a wrong or renamed Id into a KeyNotFoundException while the packs are built. A
        // typo therefore fails all of BuildPacks rather than leaving a gap in one pack.
        IProgramAction Req(string id) => extras[id];

        // The summary strings are hand-written and are not derived from the action lists. Adding
        // or removing an action in a pack means editing its summary too.
        return
        [
            new ProgramPack("pack-gaming-essentials", "Gaming Essentials",
                "DirectX, Visual C++, .NET, PhysX",
                "\uE7FC",
                [Req("program-directx"), Req("program-vcredist"), Req("program-dotnet"), Req("program-physx")]),
            new ProgramPack("pack-basic-windows", "Basic Windows",
                "Chrome, WinRAR, K-Lite, Everything (hızlı dosya arama)",
                "\uE770",
                [chrome, winRar, Req("program-klite"), Req("program-everything")]),
            new ProgramPack("pack-hardware-tools", "Hardware Tools",
                "CPU-Z, GPU-Z, HWiNFO, Core Temp",
                "\uE950",
                [Req("program-cpu-z"), Req("program-gpu-z"), Req("program-hwinfo"), coreTemp]),
            new ProgramPack("pack-disk-tools", "Disk Tools",
                "Hard Disk Sentinel, CrystalDiskMark, CrystalDiskInfo, Rufus",
                "\uEDA2",
                [hds, Req("program-crystaldiskmark"), Req("program-crystaldiskinfo"), rufus]),
            new ProgramPack("pack-system-admin", "System Admin",
                "Process Explorer, Autoruns",
                "\uE7EE",
                [procExp, Req("program-autoruns")]),
            new ProgramPack("pack-system-tools-extra", "Sysinternals + araçlar",
                "TCPView, Process Monitor, 7-Zip, Notepad++",
                "\uE90F",
                [Req("program-tcpview"), Req("program-procmon"), Req("program-7zip"), Req("program-notepadpp")]),
            new ProgramPack("pack-office", "Office Pack", "Office, WinRAR", "\uE8A5",
                [office, winRar]),
            new ProgramPack("pack-developer", "Developer Pack", "Cursor, VS Code, Git", "\uE943",
                [Req("program-cursor"), Req("program-vscode"), Req("program-git")])
        ];
    }

    /// <summary>
    /// Defines every data-driven action. SimpleSilentInstallAction takes, in order: installer, Id,
    /// display name, description, icon string, download URL, local file name, command-line
    /// arguments, a bool predicate and a string-or-null path provider, plus optional named flags.
    /// PortableZipInstallAction takes the same first six, then a folder name and an executable
    /// name. The list order sets the order in which leftover extras are appended in
    /// BuildIndividualActions.
    /// </summary>
    private static List<IProgramAction> BuildExtraActions(ProgramInstallService installer)
    {
        // Ids are referenced by string in three builders, so changing one here means updating
        // every lookup and the exclusion filter. Predicates joined with || short-circuit: in most
        // entries a positive disk check skips the uninstall lookup, while HWiNFO asks the
        // uninstall lookup first. Entries that omit verifyAuthenticode, launchAfterInstall or
        // processNamesToWaitFor get the constructor's defaults. Epic and EA pass an empty argument
        // string. Several path providers return null outright or when no listed file exists.
        return
        [
            new SimpleSilentInstallAction(
                installer,
                "program-directx",
                "DirectX",
                "Microsoft DirectX End-User Runtime (web kurucu).",
                "\uE7F3",
                "https://download.microsoft.com/download/1/7/1/1718CCC4-6315-4D8E-9543-8E28A4E18A4C/dxwebsetup.exe",
                "dxwebsetup.exe",
                "/Q",
                () => IsUninstallPresent("DirectX"),
                () => null),

            new SimpleSilentInstallAction(
                installer,
                "program-vcredist",
                "Visual C++ Redistributable",
                "VC++ 2015–2022 x64 (aka.ms).",
                "\uE943",
                "https://aka.ms/vs/17/release/vc_redist.x64.exe",
                "vc_redist.x64.exe",
                "/install /quiet /norestart",
                () => IsUninstallPresent("Microsoft Visual C++ 2015-2022 Redistributable (x64)",
                    "Microsoft Visual C++ 2017 Redistributable (x64)",
                    "Microsoft Visual C++ 2019 Redistributable (x64)"),
                () => null),

            new SimpleSilentInstallAction(
                installer,
                "program-dotnet",
                ".NET Desktop Runtime 8",
                "Microsoft .NET 8 Windows Desktop Runtime x64.",
                "\uE943",
                "https://aka.ms/dotnet/8.0/windowsdesktop-runtime-win-x64.exe",
                "windowsdesktop-runtime-8-x64.exe",
                "/install /quiet /norestart",
                () => IsUninstallPresent("Microsoft Windows Desktop Runtime - 8"),
                () => null),

            new SimpleSilentInstallAction(
                installer,
                "program-physx",
                "NVIDIA PhysX",
                "NVIDIA PhysX System Software.",
                "\uE7F3",
                "https://us.download.nvidia.com/Windows/9.21.0713/PhysX_9.21.0713_SystemSoftware.exe",
                "PhysX_9.21.0713_SystemSoftware.exe",
                "/quiet /norestart",
                () => IsUninstallPresent("NVIDIA PhysX", "PhysX"),
                () => FirstExisting(Px86(@"NVIDIA Corporation\PhysX\Common\PhysX.dll"))),

            new SimpleSilentInstallAction(
                installer,
                "program-klite",
                "K-Lite Codec Pack",
                "K-Lite Basic codec paketi.",
                "\uE714",
                "https://files3.codecguide.com/K-Lite_Codec_Pack_1850_Basic.exe",
                "K-Lite_Codec_Pack_Basic.exe",
                "/verysilent /norestart",
                () => IsUninstallPresent("K-Lite Codec Pack"),
                () => FirstExisting(Px86(@"K-Lite Codec Pack\Tools\CodecTweakTool.exe"))),

            new SimpleSilentInstallAction(
                installer,
                "program-everything",
                "Everything (hızlı dosya arama)",
                "voidtools Everything — sistem genelinde hızlı dosya arama.",
                "\uE721",
                "https://www.voidtools.com/Everything-1.4.1.1026.x64-Setup.exe",
                "Everything-Setup.exe",
                "/S",
                () => IsPresentOnDisk(Pf(@"Everything\Everything.exe")) ||
                      IsUninstallPresent("Everything"),
                () => FirstExisting(Pf(@"Everything\Everything.exe"))),

            new SimpleSilentInstallAction(
                installer,
                "program-cpu-z",
                "CPU-Z",
                "CPUID CPU-Z.",
                "\uE950",
                "https://download.cpuid.com/cpu-z/cpu-z_2.12-en.exe",
                "cpu-z_setup.exe",
                "/SP- /VERYSILENT /NORESTART",
                () => IsPresentOnDisk(Pf(@"CPUID\CPU-Z\cpuz.exe"), Px86(@"CPUID\CPU-Z\cpuz.exe")) ||
                      IsUninstallPresent("CPU-Z"),
                () => FirstExisting(Pf(@"CPUID\CPU-Z\cpuz.exe"), Px86(@"CPUID\CPU-Z\cpuz.exe"))),

            new PortableZipInstallAction(
                installer,
                "program-gpu-z",
                "GPU-Z",
                "TechPowerUp GPU-Z (taşınabilir).",
                "\uE7F3",
                "https://us.download.techpowerup.com/files/GPU-Z.2.66.0.exe",
                "GPU-Z.exe",
                "GPU-Z",
                "GPU-Z.exe"),

            new SimpleSilentInstallAction(
                installer,
                "program-hwinfo",
                "HWiNFO",
                "HWiNFO sistem bilgisi.",
                "\uE9D9",
                "https://downloads.sourceforge.net/project/hwinfo/Windows_Installer/hwi_820.exe",
                "hwi_820.exe",
                "/VERYSILENT /NORESTART",
                () => IsUninstallPresent("HWiNFO") ||
                      IsPresentOnDisk(Pf(@"HWiNFO64\HWiNFO64.exe"), Px86(@"HWiNFO64\HWiNFO64.exe")),
                () => FirstExisting(Pf(@"HWiNFO64\HWiNFO64.exe"), Px86(@"HWiNFO64\HWiNFO64.exe"))),

            new PortableZipInstallAction(
                installer,
                "program-crystaldiskmark",
                "CrystalDiskMark",
                "CrystalDiskMark disk benchmark.",
                "\uE9F9",
                "https://sourceforge.net/projects/crystaldiskmark/files/8.0.6/CrystalDiskMark8_0_6.zip/download",
                "CrystalDiskMark.zip",
                "CrystalDiskMark",
                "DiskMark64.exe"),

            new PortableZipInstallAction(
                installer,
                "program-crystaldiskinfo",
                "CrystalDiskInfo",
                "CrystalDiskInfo S.M.A.R.T.",
                "\uE9D2",
                "https://sourceforge.net/projects/crystaldiskinfo/files/9.4.0/CrystalDiskInfo9_4_0.zip/download",
                "CrystalDiskInfo.zip",
                "CrystalDiskInfo",
                "DiskInfo64.exe"),

            new PortableZipInstallAction(
                installer,
                "program-autoruns",
                "Autoruns",
                "Sysinternals Autoruns.",
                "\uE7B5",
                "https://download.sysinternals.com/files/Autoruns.zip",
                "Autoruns.zip",
                "Autoruns",
                "Autoruns64.exe"),

            new PortableZipInstallAction(
                installer,
                "program-tcpview",
                "TCPView",
                "Sysinternals TCPView — ağ bağlantıları.",
                "\uE774",
                "https://download.sysinternals.com/files/TCPView.zip",
                "TCPView.zip",
                "TCPView",
                "tcpview64.exe"),

            new PortableZipInstallAction(
                installer,
                "program-procmon",
                "Process Monitor",
                "Sysinternals Process Monitor.",
                "\uE8EF",
                "https://download.sysinternals.com/files/ProcessMonitor.zip",
                "ProcessMonitor.zip",
                "Procmon",
                "Procmon64.exe"),

            new SimpleSilentInstallAction(
                installer,
                "program-7zip",
                "7-Zip",
                "7-Zip arşivleyici.",
                "\uE7B8",
                "https://www.7-zip.org/a/7z2408-x64.exe",
                "7z2408-x64.exe",
                "/S",
                () => IsPresentOnDisk(Pf(@"7-Zip\7zFM.exe"), Px86(@"7-Zip\7zFM.exe")) ||
                      IsUninstallPresent("7-Zip"),
                () => FirstExisting(Pf(@"7-Zip\7zFM.exe"), Px86(@"7-Zip\7zFM.exe"))),

            new SimpleSilentInstallAction(
                installer,
                "program-notepadpp",
                "Notepad++",
                "Notepad++ metin editörü.",
                "\uE8A5",
                "https://github.com/notepad-plus-plus/notepad-plus-plus/releases/download/v8.7.1/npp.8.7.1.Installer.x64.exe",
                "npp-Installer.x64.exe",
                "/S",
                () => IsPresentOnDisk(Pf(@"Notepad++\notepad++.exe"), Px86(@"Notepad++\notepad++.exe")) ||
                      IsUninstallPresent("Notepad++"),
                () => FirstExisting(Pf(@"Notepad++\notepad++.exe"), Px86(@"Notepad++\notepad++.exe"))),

            new SimpleSilentInstallAction(
                installer,
                "program-rustdesk",
                "RustDesk",
                "Resmi RustDesk uzaktan masaüstü (tek tık kur).",
                "\uE8AF",
                "https://github.com/rustdesk/rustdesk/releases/download/1.3.7/rustdesk-1.3.7-x86_64.exe",
                "rustdesk-setup.exe",
                "--silent-install",
                () => IsPresentOnDisk(Pf(@"RustDesk\rustdesk.exe")) || IsUninstallPresent("RustDesk"),
                () => FirstExisting(Pf(@"RustDesk\rustdesk.exe")),
                verifyAuthenticode: true,
                launchAfterInstall: false,
                processNamesToWaitFor: ["RustDesk"]),

            new PortableZipInstallAction(
                installer,
                "program-alpemix",
                "Alpemix",
                "Resmi Alpemix uzaktan masaüstü (alpemix.com). Tek tık indir / çalıştır.",
                "\uE8AF",
                "https://www.alpemix.com/site/Alpemix.exe",
                "Alpemix.exe",
                "Alpemix",
                "Alpemix.exe"),

            new SimpleSilentInstallAction(
                installer,
                "program-steam",
                "Steam",
                "Steam istemcisi.",
                "\uE7FC",
                "https://cdn.cloudflare.steamstatic.com/client/installer/SteamSetup.exe",
                "SteamSetup.exe",
                "/S",
                () => IsPresentOnDisk(Px86(@"Steam\steam.exe"), Pf(@"Steam\steam.exe")) ||
                      IsUninstallPresent("Steam"),
                () => FirstExisting(Px86(@"Steam\steam.exe"), Pf(@"Steam\steam.exe")),
                verifyAuthenticode: true,
                launchAfterInstall: false),

            new SimpleSilentInstallAction(
                installer,
                "program-epic",
                "Epic Games Launcher",
                "Epic Games Launcher.",
                "\uE7FC",
                "https://launcher-public-service-prod06.ol.epicgames.com/launcher/api/installer/download/EpicGamesLauncherInstaller.msi",
                "EpicGamesLauncherInstaller.msi",
                "",
                () => IsPresentOnDisk(Px86(@"Epic Games\Launcher\Portal\Binaries\Win32\EpicGamesLauncher.exe")) ||
                      IsUninstallPresent("Epic Games Launcher"),
                () => FirstExisting(Px86(@"Epic Games\Launcher\Portal\Binaries\Win32\EpicGamesLauncher.exe"))),

            new SimpleSilentInstallAction(
                installer,
                "program-ea",
                "EA App",
                "EA App / EA Desktop.",
                "\uE7FC",
                "https://origin-a.akamaihd.net/EA-Desktop-Client-Download/installer/Prod/EADesktopInstaller.exe",
                "EADesktopInstaller.exe",
                "",
                () =>
                    IsPresentOnDisk(Lp(@"Electronic Arts\EA Desktop\EA Desktop\EADesktop.exe")) ||
                    IsUninstallPresent("EA App", "EA Desktop"),
                () => FirstExisting(Lp(@"Electronic Arts\EA Desktop\EA Desktop\EADesktop.exe")),
                verifyAuthenticode: true,
                launchAfterInstall: true),

            new SimpleSilentInstallAction(
                installer,
                "program-cursor",
                "Cursor",
                "Cursor editör.",
                "\uE943",
                "https://downloader.cursor.sh/windows/nsis/x64",
                "CursorSetup.exe",
                "/S",
                () => IsPresentOnDisk(Lp(@"Programs\cursor\Cursor.exe")) || IsUninstallPresent("Cursor"),
                () => FirstExisting(Lp(@"Programs\cursor\Cursor.exe")),
                verifyAuthenticode: true,
                launchAfterInstall: false),

            new SimpleSilentInstallAction(
                installer,
                "program-vscode",
                "VS Code",
                "Visual Studio Code (kullanıcı kurulumu).",
                "\uE943",
                "https://code.visualstudio.com/sha/download?build=stable&os=win32-x64-user",
                "VSCodeUserSetup.exe",
                "/VERYSILENT /NORESTART /MERGETASKS=!runcode",
                () => IsPresentOnDisk(Lp(@"Programs\Microsoft VS Code\Code.exe")) ||
                      IsUninstallPresent("Microsoft Visual Studio Code"),
                () => FirstExisting(Lp(@"Programs\Microsoft VS Code\Code.exe")),
                verifyAuthenticode: true,
                launchAfterInstall: false),

            new SimpleSilentInstallAction(
                installer,
                "program-git",
                "Git",
                "Git for Windows.",
                "\uE943",
                "https://github.com/git-for-windows/git/releases/download/v2.47.1.windows.1/Git-2.47.1-64-bit.exe",
                "Git-64-bit.exe",
                "/VERYSILENT /NORESTART",
                () => IsPresentOnDisk(Pf(@"Git\cmd\git.exe")) || IsUninstallPresent("Git"),
                () => FirstExisting(Pf(@"Git\cmd\git.exe"))),
        ];
    }

    /// <summary>
    /// Joins the parts, then roots them at the Program Files folder. For example,
    /// Pf(@"Git\cmd\git.exe") gives "&lt;Program Files&gt;\Git\cmd\git.exe". In a 32-bit process on
    /// 64-bit Windows, SpecialFolder.ProgramFiles points to the x86 folder; this is one reason many
    /// checks try both Pf and Px86. If a part is rooted, Path.Combine drops everything before it.
    /// </summary>
    internal static string Pf(params string[] parts) =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Path.Combine(parts));

    /// <summary>
    /// Same join rooted at the Program Files (x86) folder. Steam and Epic look here first.
    /// </summary>
    internal static string Px86(params string[] parts) =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), Path.Combine(parts));

    /// <summary>
    /// Same join rooted at the per-user local application data folder. It is used for user-scope
    /// installs such as EA Desktop, Cursor and VS Code, so detection depends on which user the
    /// process runs as.
    /// </summary>
    internal static string Lp(params string[] parts) =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.Combine(parts));

    /// <summary>
    /// Passes all given display names to ProgramInstallService in a single call, so an entry can
    /// list several alternative names, as the Visual C++ and PhysX entries do.
    /// </summary>
    internal static bool IsUninstallPresent(params string[] names) =>
        ProgramInstallService.IsUninstallEntryPresent(names);

    /// <summary>
    /// Forwards the candidate paths unchanged. Callers pass the Program Files variant and the x86
    /// variant together so either install location is covered.
    /// </summary>
    internal static bool IsPresentOnDisk(params string[] paths) => ProgramInstallService.FileExistsAny(paths);

    /// <summary>
    /// Forwards the candidate paths in the caller's order, so when both locations hold the file,
    /// the path listed first is the one returned. This order is Pf before Px86 for most tools and
    /// the reverse for Steam.
    /// </summary>
    internal static string? FirstExisting(params string[] paths) => ProgramInstallService.FirstExisting(paths);
}
