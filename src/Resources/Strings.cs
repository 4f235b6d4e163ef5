/*
 * Holds the program's Turkish user-interface text as compile-time string constants, grouped by
 * screen: navigation, page titles and subtitles, status and error messages, tweak and permission
 * descriptions, program and pack descriptions, and health-check wording. The class has no state
 * and no methods, and callers read the fields directly. Every member is const, so its value is
 * copied into each calling assembly when that assembly is compiled, and a change here takes effect
 * there only after a rebuild. Several members are composite format strings with numbered
 * placeholders, which callers fill through string.Format or an equivalent.
 */
namespace LandeBex.Resources;

/// <summary>
/// A static class cannot be instantiated, and const members are implicitly static, so each one is
/// reached as Strings.Name. Because these are constants and not static readonly fields, they can
/// also serve as attribute arguments, switch case labels and default parameter values.
/// </summary>
public static class Strings
{
    /// <summary>
    /// The value is AppBrandName, one space and AppBrandCredit joined in that order. The three are
    /// separate literals, so editing one does not update the others, and all three have to be
    /// changed together to stay in step.
    /// </summary>
    public const string AppTitle = "LandeBex (Can Yılmaz)";
    public const string AppBrandName = "LandeBex";
    public const string AppBrandCredit = "(Can Yılmaz)";
    public const string SidebarMenuHeader = "ANA MENÜ";
    public const string AppVersionLabel = "v1.0 MVP";
    public const string DeveloperCredit = "Geliştiren: Can Yılmaz";

    /// <summary>
    /// These are general status and error texts shared across pages. None of them has placeholders,
    /// so they can be shown as they are, without string.Format.
    /// </summary>
    public const string AdminMode = "Yönetici modu";
    public const string NotAdminWarning = "Uygulama yönetici olarak çalışmıyor. Kayıt defteri değişiklikleri başarısız olabilir.";
    public const string StatusActive = "Etkin";
    public const string StatusInactive = "Devre dışı";
    /// <summary>
    /// The middle dot is the non-ASCII character U+00B7. It and the spaces around it are part of
    /// the text, so an exact comparison with this label has to include them.
    /// </summary>
    public const string RestoreDefault = "Varsayılan · Geri yükle";
    public const string ComingSoon = "Yakında";
    /// <summary>
    /// Placeholder_Subtitle and Placeholder_Body form one pair. Placeholder_Subtitle is the shorter
    /// subtitle line, and Placeholder_Body is the body text.
    /// </summary>
    public const string Placeholder_Subtitle = "Bu bölüm yakında kullanıma sunulacak.";
    public const string Placeholder_Body = "Bu kategori henüz geliştirilmedi.";
    public const string Error_Title = "Hata";
    public const string Error_ApplyFailed = "Ayar uygulanamadı. Yönetici olarak çalıştırdığınızdan emin olun.";
    public const string Error_ReadFailed = "Geçerli durum okunamadı.";
    /// <summary>
    /// The meaning is close to Startup_Critical_Desc further down, but the two are independent
    /// literals. Rewording one does not change the other.
    /// </summary>
    public const string Error_StartupCriticalLocked = "Windows Güvenliği / kritik sistem başlangıç öğeleri kapatılamaz.";

    /// <summary>
    /// Several navigation labels hold the same text as the matching Page_*_Title: Nav_Programs and
    /// Page_Programs_Title are both "Programlar", and Nav_Network and Page_Network_Title are both
    /// "Ağ". Others differ, such as Nav_Diagnostics against Page_Diagnostics_Title and
    /// Nav_AppPermissions against Page_AppPermissions_Title. The pairing is therefore not a rule
    /// that code can rely on.
    /// </summary>
    public const string Nav_DesktopAppearance = "Masaüstü ve Görünüm";
    public const string Nav_Programs = "Programlar";
    public const string Nav_Overview = "Genel Bakış";
    public const string Nav_WindowsPerformance = "Windows Performans";
    public const string Nav_Startup = "Başlangıç Programları";
    public const string Nav_GamingPlatforms = "Oyun Platformları";
    public const string Nav_Network = "Ağ";
    public const string Nav_AppPermissions = "Uygulama İzinleri";
    public const string Nav_History = "İşlem Geçmişi";
    public const string Nav_Diagnostics = "Çökme / Kasma";

    /// <summary>
    /// Nav_DiskCleanup and Page_DiskCleanup_Title currently share the same text, but they are
    /// separate constants, so the two can be changed independently.
    /// </summary>
    public const string Nav_DiskCleanup = "Disk Temizliği";
    public const string Page_DiskCleanup_Title = "Disk Temizliği";
    public const string Page_DiskCleanup_Subtitle = "Güvenli önbellek ve geçici dosya temizliği. Program / belge / başlangıç dokunulmaz.";
    public const string Disk_Title = "Güvenli disk temizliği";
    public const string Disk_Desc = "İstediğiniz maddeleri seçin. Boyutlar tahmindir; kilitli dosyalar atlanır.";
    public const string Disk_WarningTitle = "Geri alınamaz";
    public const string Disk_WarningBody = "Seçilen temp / önbellek dosyaları kalıcı silinir. Programlar, belgeler, oturum açma ve başlangıç öğelerine dokunulmaz.";
    public const string Disk_Refresh = "Yenile";
    public const string Disk_Clean = "Temizle";
    public const string Disk_Cancel = "Vazgeç";
    /// <summary>
    /// The trailing ellipsis is the single character U+2026, not three periods. The same character
    /// ends the other in-progress texts, such as Disk_Cleaning, Program_Status_Downloading and
    /// Health_Busy. A search or comparison written with "..." will not match any of them.
    /// </summary>
    public const string Disk_Scanning = "Boyutlar hesaplanıyor…";
    public const string Disk_Ready = "Hazır.";
    public const string Disk_Cleaning = "Temizleniyor…";
    public const string Disk_NoneSelected = "En az bir madde seçin.";
    /// <summary>
    /// This is a composite format with one placeholder. The argument is inserted through its own
    /// ToString, so a bare number would print with no size unit. For example,
    /// string.Format(Disk_SelectedTotal, "1,2 GB") gives "Seçili tahmini: 1,2 GB".
    /// </summary>
    public const string Disk_SelectedTotal = "Seçili tahmini: {0}";
    public const string Disk_ConfirmTitle = "Disk temizliği";
    public const string Disk_ConfirmBody = "Seçilen dosyalar silinecek ve geri alınamaz. Devam edilsin mi?";
    /// <summary>
    /// This one placeholder has to be supplied. If string.Format is called with this format and an
    /// empty argument array, placeholder index 0 has no argument and a FormatException is thrown.
    /// </summary>
    public const string Disk_Done = "Tamamlandı. Yaklaşık {0} boşaltıldı.";

    public const string Nav_Backup = "Yedekleme";

    public const string Page_AppPermissions_Title = "Windows uygulama izinleri";
    /// <summary>
    /// The subtitle and Perm_Warning below each list the same five permissions in prose. They are
    /// independent texts, so a change to the list in one has to be repeated in the other to keep
    /// the page consistent.
    /// </summary>
    public const string Page_AppPermissions_Subtitle = "Her izin ayrı açılır/kapanır. Discord ve oyunlar için Mikrofon, Kamera, USB, Bluetooth ve Bildirimler varsayılan açık.";
    public const string Perm_Warning = "Uyarı: Mikrofon, Kamera, USB, Bluetooth veya Bildirimleri kapatmak Discord / oyun sesi / kulaklık / bildirimleri bozabilir. Toplu kapatma yok — yalnızca ihtiyacınız olanı değiştirin.";

    /// <summary>
    /// Each permission has a short label constant followed by a twin whose name adds "_Desc". That
    /// naming pattern runs through every Perm_* entry down to Perm_Background.
    /// </summary>
    public const string Perm_Camera = "Kamera";
    public const string Perm_Camera_Desc = "Uygulamaların kamerayı kullanmasına izin ver.";
    public const string Perm_Microphone = "Mikrofon";
    public const string Perm_Microphone_Desc = "Uygulamaların mikrofonu kullanmasına izin ver. Discord için açık tutun.";
    public const string Perm_Location = "Konum";
    public const string Perm_Location_Desc = "Uygulamaların konumunuza erişmesine izin ver.";
    public const string Perm_Contacts = "Kişiler";
    public const string Perm_Contacts_Desc = "Uygulamaların kişilere erişmesine izin ver.";
    public const string Perm_Calendar = "Takvim";
    public const string Perm_Calendar_Desc = "Uygulamaların takvime erişmesine izin ver.";
    public const string Perm_Email = "E-posta";
    public const string Perm_Email_Desc = "Uygulamaların e-posta erişimine izin ver.";
    public const string Perm_Notifications = "Bildirimler";
    public const string Perm_Notifications_Desc = "Uygulamaların bildirim erişimine izin ver. Discord için açık tutun.";
    public const string Perm_Bluetooth = "Bluetooth";
    public const string Perm_Bluetooth_Desc = "Bluetooth ve diğer cihaz erişimi. Kulaklık / gamepad için açık tutun.";
    /// <summary>
    /// "Wi‑Fi" here is written with a non-ASCII hyphen, and Page_Network_Subtitle and Dns_Desc use
    /// the same one. A search term or comparison typed with the ASCII "-" will not find these
    /// texts.
    /// </summary>
    public const string Perm_WifiInfo = "Wi‑Fi bilgisi";
    public const string Perm_WifiInfo_Desc = "Uygulamaların Wi‑Fi bilgisine erişmesine izin ver.";
    public const string Perm_Usb = "USB";
    public const string Perm_Usb_Desc = "USB cihaz erişimi. Donanım / kulaklık için açık tutun.";
    public const string Perm_Messages = "Mesajlar";
    public const string Perm_Messages_Desc = "Uygulamaların mesajlaşmaya erişmesine izin ver.";
    public const string Perm_Background = "Arka plan";
    public const string Perm_Background_Desc = "Uygulamaların arka planda çalışmasına izin ver. Kapatmak Discord bildirimlerini bozabilir.";

    /// <summary>
    /// The example terms inside the placeholder are display text only. Search_Module, Search_Tweak
    /// and Search_Program that follow are short category words with no placeholders.
    /// </summary>
    public const string Search_Placeholder = "Ara (ör. steam, dns, masaüstü)…";
    public const string Search_NoResults = "Sonuç yok";
    public const string Search_Module = "Bölüm";
    public const string Search_Tweak = "Ayar";
    public const string Search_Program = "Program";

    /// <summary>
    /// "Explorer’ı" uses the typographic apostrophe U+2019, not the ASCII ' character. An ordinal
    /// comparison or search typed with ' will not match, and the same applies to other texts that
    /// contain ’.
    /// </summary>
    public const string Button_RestartExplorer = "Explorer’ı yeniden başlat";
    public const string RestartExplorer_Done = "Explorer yeniden başlatıldı.";
    public const string RestartExplorer_Failed = "Explorer yeniden başlatılamadı.";

    public const string Page_DesktopAppearance_Title = "Masaüstü ve Görünüm";
    public const string Page_DesktopAppearance_Subtitle = "Windows görünümünü kişiselleştirin.";
    public const string Page_Programs_Title = "Programlar";
    public const string Page_Programs_Subtitle = "Sık kullanılan programları tek tıkla indirip kurun.";
    public const string Page_Startup_Title = "Başlangıç Programları";
    public const string Page_GamingPlatforms_Title = "Oyun Platformları";
    public const string Page_GamingPlatforms_Subtitle = "Steam, EA App ve Epic Games — her biri ayrı kur.";
    public const string Page_Backup_Title = "Yedekleme";
    public const string Page_Backup_Subtitle = "AOMEI Backupper Technician Plus 6.9.1 gömülü. Harici indirme yok.";
    public const string Page_Startup_Subtitle = "Oturum açılışında çalışan uygulamaları etkinleştirin veya kapatın.";
    public const string Page_WindowsPerformance_Title = "Windows Performans";
    public const string Page_WindowsPerformance_Subtitle = "Görsel efektler, Oyun Modu ve güç planı ayarları.";
    public const string Page_Overview_Title = "Genel Bakış";
    public const string Page_Overview_Subtitle = "Format sonrası bilgisayarı tek tıkla hazırlayın.";
    /// <summary>
    /// The curly quotes “ and ” inside this regular literal need no escaping. An ASCII double quote
    /// in the same place would have to be written as \".
    /// </summary>
    public const string Overview_Intro = "İstediğiniz adımları işaretleyin, ardından “Format sonrası hazırla”ya basın. Adımlar sırayla çalışır; biri başarısız olsa da devam edilir.";
    public const string Overview_Step_Desktop = "Masaüstü varsayılanları";
    public const string Overview_Step_Desktop_Desc = "Kısayol oklarını gizle, klasik sağ tık, uzantıları göster, görev çubuğu sola.";
    public const string Overview_Step_Perf = "Windows Performans";
    public const string Overview_Step_Perf_Desc = "En iyi görsel performans, Oyun Modu ve Yüksek performans güç planı.";
    public const string Overview_Step_Startup = "Önerilen başlangıç öğelerini kapat";
    public const string Overview_Step_Startup_Desc = "Yalnızca kritik olmayan kullanıcı Run öğeleri. Edge / Steam / Discord korunur. Varsayılan: kapalı.";
    public const string Overview_Step_Nvidia = "NVIDIA Sürücü";
    public const string Overview_Step_Nvidia_Desc = "GPU tespiti → indirme → sessiz kurulum (uzun sürebilir).";
    public const string Overview_Step_Programs = "Programlar";
    public const string Overview_Step_Programs_Desc = "Seçilen programları indirip sessiz kurar.";
    public const string Overview_Step_Wallpaper = "Wallpaper değiştir";
    public const string Overview_Step_Wallpaper_Desc = "Gömülü 5 wallpaper’dan birincisini (01-primary) masaüstüne uygular.";
    public const string Overview_Button_Run = "Format sonrası hazırla";
    public const string Overview_Button_Busy = "Hazırlanıyor…";
    public const string Overview_Status_Idle = "Hazır";
    /// <summary>
    /// Overview_Status_Running and Overview_Step_Running below hold identical text as separate
    /// constants, so the status line and the per-step label can be reworded independently.
    /// </summary>
    public const string Overview_Status_Running = "Çalışıyor…";
    public const string Overview_Status_Done = "Tamamlandı";
    /// <summary>
    /// A status text for the finished-with-errors case, distinct from Overview_Status_Done. Both
    /// are fixed texts with no count placeholder.
    /// </summary>
    public const string Overview_Status_DoneWithErrors = "Tamamlandı (bazı adımlar başarısız)";
    public const string Overview_Step_Ok = "Tamam";
    public const string Overview_Step_Failed = "Başarısız";
    public const string Overview_Step_Skipped = "Atlandı";
    public const string Overview_Step_Running = "Çalışıyor…";
    public const string Overview_Summary_Title = "Özet";
    public const string Overview_Progress_Overall = "Genel ilerleme";
    public const string Overview_Office_Unavailable = "Office kiti yok — atlandı";
    public const string Overview_Error_Admin = "Bu paket için yönetici yetkisi gerekir. Uygulamayı yönetici olarak çalıştırın.";

    /// <summary>
    /// These five labels each name one place that startup entries are read from. Each has its own
    /// constant, with no shared prefix or format string between them.
    /// </summary>
    public const string Startup_Source_HkcuRun = "Kullanıcı Run (HKCU)";
    public const string Startup_Source_HklmRun = "Sistem Run (HKLM)";
    public const string Startup_Source_HklmRun32 = "Sistem Run 32-bit (HKLM)";
    public const string Startup_Source_UserFolder = "Başlangıç klasörü (kullanıcı)";
    public const string Startup_Source_CommonFolder = "Başlangıç klasörü (ortak)";
    public const string Startup_Critical_Desc = "Kritik Windows Güvenliği / sistem öğesi — kapatılamaz.";
    /// <summary>
    /// The empty-state text names both kinds of source, registry Run keys and startup folders. It
    /// carries no placeholder for which of them was checked.
    /// </summary>
    public const string Startup_Empty = "Başlangıç uygulaması bulunamadı (Run anahtarları ve Başlangıç klasörleri boş).";

    public const string Tweak_VisualEffectsBestPerf = "En iyi performans görsel efektleri";
    public const string Tweak_VisualEffectsBestPerf_Desc = "Açık: Performans Seçenekleri → En iyi performans. Kapalı: Windows’un karar vermesine bırak.";
    public const string Tweak_GameMode = "Oyun Modu";
    public const string Tweak_GameMode_Desc = "Windows 10/11 Oyun Modu (Game Bar). Açıkken arka plan yükü azaltılır.";
    public const string Tweak_HighPerformancePower = "Yüksek performans güç planı";
    public const string Tweak_HighPerformancePower_Desc = "Açık: Yüksek performans. Kapalı: Dengeli. Yoksa Yüksek performans planı oluşturulur.";
    public const string Tweak_UltimatePerformancePower = "Nihai performans güç planı";
    public const string Tweak_UltimatePerformancePower_Desc = "Açık: Nihai performans (Ultimate Performance). Yoksa powercfg ile oluşturulur. Kapalı: Dengeli.";
    public const string Tweak_OemBranding = "Destek paneli (OEM + WhatsApp)";
    public const string Tweak_OemBranding_Desc = "Tek tık: Windows Destek’e SELLETIX yazısı, telefon (Can Yılmaz) ve WhatsApp yazar.";
    /// <summary>
    /// The value equals Oem_SupportPhone, one space and the same parenthesised credit as
    /// AppBrandCredit. The three are separate literals, so editing the phone or the credit in one
    /// place leaves this combined value stale.
    /// </summary>
    public const string Oem_SupportPhoneWithCredit = "+90 500 000 00 00 (Can Yılmaz)";
    public const string Desktop_DestekOemSection = "Destek / OEM";
    /// <summary>
    /// Oem_BrandingText and Oem_BrandingLong below hold exactly the same sentence. That sentence
    /// also equals Oem_BrandingPrefix, Oem_BrandingBrand and Oem_BrandingSuffix joined with no
    /// separator, so any wording change has to be made in all five.
    /// </summary>
    public const string Oem_BrandingText = "Bu sistem SELLETIX tarafından özelleştirilmiş ve optimize edilmiştir.";
    public const string Oem_BrandingLong = "Bu sistem SELLETIX tarafından özelleştirilmiş ve optimize edilmiştir.";
    /// <summary>
    /// The prefix keeps a trailing space and the suffix a leading space. Joining prefix, brand and
    /// suffix directly therefore reproduces the full sentence, and trimming either part would run
    /// the words together.
    /// </summary>
    public const string Oem_BrandingPrefix = "Bu sistem ";
    public const string Oem_BrandingBrand = "SELLETIX";
    public const string Oem_BrandingSuffix = " tarafından özelleştirilmiş ve optimize edilmiştir.";
    /// <summary>
    /// This value carries the same digits as Oem_SupportPhone, without the plus sign and spaces.
    /// Changing one of the two without the other leaves them pointing at different numbers.
    /// </summary>
    public const string Oem_SupportUrl = "https://wa.me/905000000000";
    public const string Oem_SupportPhone = "+90 500 000 00 00";
    public const string Oem_Destek_Title = "Destek";
    public const string Oem_Destek_PhoneLabel = "Telefon (Can Yılmaz)";
    public const string Oem_Destek_OnlineLabel = "Çevrimiçi Destek";
    public const string Oem_Destek_WhatsAppCta = "WhatsApp ile İletişime Geç";
    /// <summary>
    /// The label is written with a slash and spaces. It is independent of the Destek/OEM section
    /// title defined above.
    /// </summary>
    public const string SysInfo_Oem = "OEM / yapılandırma";

    public const string Page_Network_Title = "Ağ";
    public const string Page_Network_Subtitle = "Wi‑Fi ve Ethernet için hızlı DNS seçimi.";
    public const string Page_History_Title = "İşlem Geçmişi";
    public const string Page_History_Subtitle = "Toggle, kurulum, DNS ve hazırlık paketi kayıtları.";
    public const string Page_Diagnostics_Title = "Çökme / Kasma Teşhisi";
    public const string Page_Diagnostics_Subtitle = "Olay Görüntüleyici + minidump özeti ve kısa stres testi.";

    public const string SysInfo_Title = "Sistem Genel Bakış";
    public const string SysInfo_Subtitle = "Donanım, işletim sistemi ve canlı kullanım";
    public const string SysInfo_Active = "Sistem aktif";

    /// <summary>
    /// The section titles Desktop_AdsSection and Programs_OtherSection have no placeholders.
    /// Programs_RemoteSection, further down, belongs to the same family of section titles.
    /// </summary>
    public const string Desktop_AdsSection = "Reklam ve gizlilik";
    public const string Programs_OtherSection = "Diğer programlar";

    public const string Program_Aomei = "AOMEI Backupper";
    public const string Program_Aomei_Desc = "Technician Plus 6.9.1 gömülü kit. Tek tık: kopyala + aç. Kaldır = Tools kopyasını siler.";

    /// <summary>
    /// Each \\ in a regular string literal is an escape for one backslash, so the message shows a
    /// path with single separators. The same rule applies to every other path shown in these
    /// messages, such as NetworkShare_ScriptMissing and Program_Error_WubPackageMissing.
    /// </summary>
    public const string Program_Error_AomeiMissing = "AOMEI kiti bulunamadı. Beklenen: Assets\\Bundled\\AOMEI\\AOMEI Backupper.exe";
    /// <summary>
    /// SysInfo_Cpu and SysInfo_CpuUsage both hold "İşlemci", and SysInfo_Unknown matches
    /// Health_Unknown. They are separate constants, so the hardware label and the usage label can
    /// diverge.
    /// </summary>
    public const string SysInfo_Cpu = "İşlemci";
    public const string SysInfo_Gpu = "Ekran kartı";
    public const string SysInfo_Ram = "Bellek";
    public const string SysInfo_Board = "Anakart";
    public const string SysInfo_Os = "İşletim sistemi";
    public const string SysInfo_Monitor = "Monitör";
    public const string SysInfo_Ip = "Yerel IP";
    public const string SysInfo_Link = "Ağ bağlantısı";
    public const string SysInfo_CpuUsage = "İşlemci";
    public const string SysInfo_RamUsage = "RAM";
    public const string SysInfo_GpuUsage = "GPU";
    public const string SysInfo_DiskUsage = "Disk";
    public const string SysInfo_Unknown = "Bilinmiyor";

    public const string Tweak_NetworkShareMenu = "Ağ paylaşım verme";
    public const string Tweak_NetworkShareMenu_Desc = "Açıkken klasörlere sağ tık → “Ağ paylaşımına aç”. SMB paylaşımı oluşturur (Everyone). Kapalıyken menü kalkar.";
    public const string NetworkShare_ContextMenuLabel = "Ağ paylaşımına aç";
    /// <summary>
    /// The Assets\Scripts\Share-Folder.ps1 path is written with escaped backslashes, so the
    /// displayed text contains single backslashes.
    /// </summary>
    public const string NetworkShare_ScriptMissing = "Paylaşım betiği bulunamadı (Assets\\Scripts\\Share-Folder.ps1).";

    public const string Dns_Title = "DNS hızlı değiştir";
    public const string Dns_Desc = "Seçilen önayarı etkin Wi‑Fi ve Ethernet bağdaştırıcılarına uygular.";
    /// <summary>
    /// The four presets follow one pattern: Dns_Auto plus three named providers. Each one is only a
    /// display label, with no address in the text.
    /// </summary>
    public const string Dns_Auto = "Otomatik (DHCP)";
    public const string Dns_Google = "Google DNS";
    public const string Dns_OpenDns = "OpenDNS";
    public const string Dns_Yandex = "Yandex DNS";
    public const string Dns_Apply = "Uygula";
    /// <summary>
    /// The placeholder receives the chosen preset text. For example, string.Format(Dns_Applied,
    /// Dns_Google) gives "DNS uygulandı: Google DNS".
    /// </summary>
    public const string Dns_Applied = "DNS uygulandı: {0}";
    public const string Dns_Failed = "DNS uygulanamadı.";
    /// <summary>
    /// There is one placeholder for the current setting, filled the same way as Dns_Applied. A call
    /// that supplies no argument throws a FormatException.
    /// </summary>
    public const string Dns_Current = "Geçerli: {0}";

    public const string History_Empty = "Henüz kayıt yok.";
    public const string History_Clear = "Geçmişi temizle";
    /// <summary>
    /// History_Ok and History_Fail are result words. History_Fail holds the same text as
    /// Overview_Step_Failed, again as an independent literal.
    /// </summary>
    public const string History_Ok = "Başarılı";
    public const string History_Fail = "Başarısız";

    public const string Diag_EventsTitle = "Olaylar ve minidump";
    public const string Diag_EventsScan = "Olay / dump tara";
    public const string Diag_StressTitle = "Hızlı stres testi";
    public const string Diag_StressRun = "CPU / RAM / GPU stresini çalıştır";
    public const string Diag_Busy = "Taranıyor…";
    public const string Diag_NoCrashes = "Son dönemde kritik çökme kaydı / minidump bulunamadı.";
    public const string Diag_LikelyCause = "Olası neden";
    public const string Diag_Summary = "Özet";
    public const string Diag_StressOk = "Stres testi tamam — belirgin kasma/çökme yok.";
    public const string Diag_StressWarn = "Stres sırasında yüksek yük veya yavaşlama görüldü.";
    /// <summary>
    /// An integer argument prints through its ToString. For example,
    /// string.Format(Diag_MinidumpCount, 3) gives "Minidump: 3", and Diag_EventCount fills its
    /// placeholder the same way.
    /// </summary>
    public const string Diag_MinidumpCount = "Minidump: {0}";
    public const string Diag_EventCount = "Kritik/hata olay: {0}";

    public const string Program_AnyDesk = "AnyDesk";
    public const string Program_AnyDesk_Desc = "Can’ın yerel kiti gömülü (Assets\\Bundled\\AnyDesk). Başka sürüm indirilmez — tek tık kopyala/aç.";
    public const string Program_Error_AnyDeskMissing = "Gömülü AnyDesk bulunamadı (Assets\\Bundled\\AnyDesk\\Anydesk.exe).";
    public const string Program_Alpemix = "Alpemix";
    public const string Program_Alpemix_Desc = "Resmi Alpemix uzaktan masaüstü (alpemix.com). Tek tık indir / çalıştır.";
    public const string Program_Chrome = "Google Chrome";
    public const string Program_Chrome_Desc = "Resmi sessiz kurucu (Enterprise MSI). Kuruluysa uygulamayı açar.";
    public const string Program_WinRar = "WinRAR";
    public const string Program_WinRar_Desc = "Resmi rarlab kurucusu, sessiz kurulum. Kuruluysa uygulamayı açar.";
    public const string Program_HdSentinel = "Hard Disk Sentinel Pro";
    public const string Program_HdSentinel_Desc = "Yerel paket (Downloads\\Hard Disk Sentinel Pro 6.20). Sessiz kurulum; kuruluysa açar.";
    public const string Program_Office = "Microsoft Office";
    public const string Program_Office_Desc = "Opsiyonel yan paket: yerel packages\\Office-Volume veya uzaktan office.zip indirip kurar. Kuruluysa Word açar.";
    public const string Program_Office_KitMissing_Desc = "Yerel packages\\Office-Volume yok — Kur denendiğinde uzaktan indirilir (çevrimdışıysa başarısız olur).";
    public const string Program_Status_KitMissing = "Kit yok";
    /// <summary>
    /// Access_Title and Access_LockedNav hold the same word. Keeping them separate lets the page
    /// heading and the navigation marker differ.
    /// </summary>
    public const string Access_Title = "Kilitli";
    public const string Access_Subtitle = "Programlar, ince ayarlar ve diğer modüller için parola gerekli. Genel Bakış açıktır.";
    public const string Access_PasswordPlaceholder = "Parola";
    public const string Access_Unlock = "Kilidi aç";
    public const string Access_Cancel = "İptal";
    public const string Access_Remember = "Bu bilgisayarda hatırla";
    public const string Access_Wrong = "Parola hatalı.";
    public const string Access_LockedNav = "Kilitli";
    public const string Program_ProcessExplorer = "Process Explorer";
    public const string Program_ProcessExplorer_Desc = "Resmi Sysinternals ZIP (taşınabilir). İndirip LocalAppData’ya kurar; varsa açar.";
    public const string Program_CoreTemp = "Core Temp";
    public const string Program_CoreTemp_Desc = "Resmi ALCPU kurucusu, sessiz kurulum. Kuruluysa açar.";
    public const string Program_Wub = "Windows Update Blocker";
    public const string Program_Wub_Desc = "Yerel Sordum kiti (D:\\Prog\\Wub\\Wub). Çevrimiçi indirme yok; varsa açar.";
    public const string Program_Rufus = "Rufus";
    public const string Program_Rufus_Desc = "Resmi taşınabilir Rufus (GitHub). LocalAppData’ya indirir; varsa açar.";
    public const string Program_Atto = "ATTO Disk Benchmark";
    public const string Program_Atto_Desc = "Resmi ATTO paketi (v5.00.3). İndirip kurucuyu çalıştırır; kuruluysa açar.";
    public const string Program_Afterburner = "MSI Afterburner";
    public const string Program_Afterburner_Desc = "Resmi Guru3D/MSI kurucu ZIP, sessiz kurulum (/S). Kuruluysa açar.";
    public const string Program_NvidiaDriver = "NVIDIA Sürücü";
    public const string Program_NvidiaDriver_Desc = "NVIDIA GPU’yu tespit eder, doğru Game Ready/Studio sürücüyü indirir ve kurar. Sürücü zip’e gömülmez.";
    public const string Program_Nvidia_Status_Detecting = "NVIDIA GPU tespit ediliyor…";
    public const string Program_Nvidia_Status_Detected = "Tespit: {0}";
    public const string Program_Nvidia_Status_Resolving = "Uygun sürücü çözümleniyor…";
    /// <summary>
    /// This format has three placeholders, and all three must be supplied in the order they appear.
    /// Passing only two arguments makes index 2 unresolved, and string.Format throws a
    /// FormatException.
    /// </summary>
    public const string Program_Nvidia_Status_Resolved = "Sürücü {0} ({1}) — {2}";
    public const string Program_Nvidia_Status_LaunchInteractive = "Sessiz kurulum uygun değil; kurucu açılıyor…";
    public const string Program_Nvidia_Status_InstallerLaunched = "Kurucu başlatıldı — kurulumu tamamlayın";
    public const string Program_Nvidia_Error_NoGpu = "NVIDIA GPU bulunamadı (PnP ekran bağdaştırıcıları).";
    public const string Program_FurMark = "FurMark";
    public const string Program_FurMark_Desc = "Resmi Geeks3D FurMark 2 (taşınabilir ZIP). LocalAppData’ya kurar; varsa açar.";
    public const string Program_Occt = "OCCT";
    public const string Program_Occt_Desc = "Resmi OCCT Personal (taşınabilir). LocalAppData’ya indirir; varsa açar. Zip’e gömülmez.";
    public const string Program_TightVnc = "TightVNC";
    public const string Program_TightVnc_Desc = "Resmi TightVNC MSI, sessiz kurulum. Kuruluysa Viewer açar.";
    public const string Program_Spotify = "Spotify";
    public const string Program_Spotify_Desc = "Resmi Spotify Full Setup (x64). İndirip sessiz kurar; varsa açar. Zip’e gömülmez.";
    public const string Program_Edge = "Microsoft Edge";
    public const string Program_Edge_Desc = "Resmi Edge Enterprise MSI (x64), sessiz kurulum. Kuruluysa açar. Zip’e gömülmez.";
    public const string Program_OperaGx = "Opera GX";
    public const string Program_OperaGx_Desc = "Resmi Opera GX kurucusu, sessiz kurulum. Kuruluysa açar. Zip’e gömülmez.";
    public const string Program_Discord = "Discord";
    public const string Program_Discord_Desc = "Resmi Discord Windows kurucusu. İndirip sessiz kurar; varsa açar. Zip’e gömülmez.";

    public const string Program_Status_Installed = "Kurulu";
    public const string Program_Status_NotInstalled = "Kurulu değil";
    public const string Program_Status_Preparing = "Hazırlanıyor…";
    public const string Program_Status_Downloading = "İndiriliyor…";
    /// <summary>
    /// The % sits outside the braces, so it is literal text printed before the number, in Turkish
    /// style. It does not scale the value, as a % inside the format specifier would. The "0"
    /// specifier rounds to a whole number, so the value is expected on a 0 to 100 scale: 42.3 gives
    /// "İndiriliyor… %42", while a fraction like 0.42 gives "%0".
    /// </summary>
    public const string Program_Status_DownloadingPct = "İndiriliyor… %{0:0}";
    public const string Program_Status_Installing = "Kuruluyor…";
    /// <summary>
    /// This follows the same pattern as Program_Status_DownloadingPct: a literal % before the
    /// number and rounding to a whole number. For example, 99.7 gives "Kuruluyor… %100".
    /// </summary>
    public const string Program_Status_InstallingPct = "Kuruluyor… %{0:0}";
    public const string Program_Status_OpeningPage = "Sayfa açılıyor…";
    public const string Program_Status_Done = "Kurulum tamamlandı";
    /// <summary>
    /// This holds only the percentage, with the same rounding. For example, 57.2 gives "%57".
    /// </summary>
    public const string Program_Progress_PercentLabel = "%{0:0}";
    public const string Program_AlreadyInstalled = "Zaten kurulu";
    public const string Program_Button_Install = "Kur";
    /// <summary>
    /// The middle dot and spaces are part of the button text. It differs from
    /// Program_AlreadyInstalled above, which has no action word.
    /// </summary>
    public const string Program_Button_Open = "Zaten kurulu · Aç";
    public const string Program_Button_Busy = "Çalışıyor…";
    public const string Program_Error_Download = "İndirme başarısız oldu. İnternet bağlantınızı kontrol edin.";
    public const string Program_Error_Install = "Kurulum başarısız oldu.";
    /// <summary>
    /// One placeholder, for the exit code. A negative integer prints with the current culture's
    /// negative sign.
    /// </summary>
    public const string Program_Error_InstallExit = "Kurulum çıkış kodu: {0}";
    public const string Program_Error_NotDetected = "Kurulum bitti ama program bulunamadı.";
    /// <summary>
    /// These missing-package messages spell out an expected path with escaped backslashes. The text
    /// only describes the path, and editing it changes no lookup.
    /// </summary>
    public const string Program_Error_HdSentinelPackageMissing = "Yerel kurulum paketi bulunamadı. Beklenen: Downloads\\Hard Disk Sentinel Pro 6.20\\Hard Disk Sentinel Pro 6.20.exe";
    public const string Program_Error_OfficePackageMissing = "Office kurulum kiti bulunamadı. Beklenen: portable klasörde packages\\Office-Volume (opsiyonel yan paket).";
    public const string Program_Error_WubPackageMissing = "WUB kiti bulunamadı. Beklenen: D:\\Prog\\Wub\\Wub\\Wub_x64.exe";
    public const string Program_Error_Admin = "Kurulum için yönetici yetkisi gerekir. Uygulamayı yönetici olarak çalıştırın.";

    public const string Tweak_HideShortcutArrows = "Kısayol oklarını gizle";
    public const string Tweak_HideShortcutArrows_Desc = "Kanıtlanmış Boş Simge.ico → %SystemRoot% + HKLM Shell Icons 29. Yönetici gerekir; Explorer yenilenir.";
    public const string Tweak_ClassicContextMenu = "Klasik sağ tık menüsü";
    public const string Tweak_ClassicContextMenu_Desc = "Windows 11 için klasik bağlam menüsü.";
    public const string Tweak_ShowFileExtensions = "Dosya uzantılarını göster";
    public const string Tweak_ShowHiddenFiles = "Gizli dosyaları göster";
    public const string Tweak_TaskbarAlignLeft = "Görev çubuğunu sola hizala";
    public const string Tweak_TaskbarAlignLeft_Desc = "Yalnızca Windows 11.";
    public const string Tweak_ShowSearchBox = "Arama kutusunu göster";
    public const string Tweak_WidgetButton = "Widget düğmesi";
    public const string Tweak_WidgetButton_Desc = "Görev çubuğundaki Widgetlar düğmesi.";
    public const string Tweak_DesktopIcons = "Sistem masaüstü simgeleri";
    public const string Tweak_DesktopIcons_Desc = "Bu Bilgisayar, Geri Dönüşüm Kutusu, kullanıcı klasörü ve Ağ simgelerini gösterir/gizler. Kısayollar gizlenmez.";
    public const string Tweak_ModernIconPack = "Modern masaüstü ikon paketi";
    public const string Tweak_ModernIconPack_Desc = "Frosted-glass ikonlar: sistem + NVR + HDS/Steam + Office (Word/Excel/PPT/Outlook/Office). Documents\\Icons + Pictures\\Icons; kısayollara uygular.";
    public const string Tweak_TransparencyEffects = "Şeffaflık efektleri";
    public const string Tweak_DisableStartMenuAds = "Başlat menüsü reklamlarını kapat";
    public const string Tweak_DisableStartMenuAds_Desc = "Başlat’taki Iris / önerilen içerik reklamlarını kapatır.";
    public const string Tweak_DisableSettingsAds = "Ayarlar uygulaması reklamlarını kapat";
    public const string Tweak_DisableSettingsAds_Desc = "Ayarlar’daki önerilen içerik ve teklif kartlarını kapatır.";
    public const string Tweak_DisableWindowsTips = "Windows ipuçlarını kapat";
    public const string Tweak_DisableWindowsTips_Desc = "Kullanırken gösterilen ipucu ve öneri bildirimlerini kapatır.";
    public const string Tweak_BlockSilentAppInstall = "Önerilen uygulamaların otomatik kurulumunu engelle";
    public const string Tweak_BlockSilentAppInstall_Desc = "Content Delivery ile sessiz önerilen uygulama kurulumunu engeller.";
    public const string Tweak_DisableExplorerOneDriveAds = "Dosya Gezgini OneDrive reklamlarını kapat";
    public const string Tweak_DisableExplorerOneDriveAds_Desc = "Gezgin’deki senkron sağlayıcı / OneDrive bildirim reklamlarını kapatır.";
    public const string Tweak_DisableAccountNotifications = "Microsoft hesap bildirimlerini kapat";
    public const string Tweak_DisableAccountNotifications_Desc = "Ayarlar ve Başlat’taki Microsoft hesap bildirimlerini kapatır.";
    public const string Tweak_DisableFeedbackRequests = "Windows geri bildirim isteklerini kapat";
    public const string Tweak_DisableFeedbackRequests_Desc = "SIUF geri bildirim sıklığını Hiçbir zaman yapar.";
    public const string Tweak_DisableStartAppSuggestions = "Başlat menüsü uygulama önerilerini kapat";
    public const string Tweak_DisableStartAppSuggestions_Desc = "Başlat’taki uygulama önerileri ve karşılama deneyimi önerilerini kapatır.";
    public const string Tweak_DisableAdvertisingId = "Reklam kimliği kullanımını kapat";
    public const string Tweak_DisableAdvertisingId_Desc = "Uygulamaların reklam kimliği (Advertising ID) kullanmasını kapatır.";

    public const string MonitorHz_Title = "Monitör yenileme hızı (Hz)";
    public const string MonitorHz_Desc = "Geçerli çözünürlükte desteklenen Hz değerlerini listeler ve seçiminizi uygular. Yalnızca kontrol değil — gerçekten değiştirir.";
    /// <summary>
    /// This format takes three arguments in placeholder order. For example,
    /// string.Format(MonitorHz_Current, 1920, 1080, 144) gives "Şu an: 1920×1080 @ 144 Hz". The ×
    /// is the multiplication sign U+00D7, not the letter x.
    /// </summary>
    public const string MonitorHz_Current = "Şu an: {0}×{1} @ {2} Hz";
    public const string MonitorHz_Device = "Ekran: {0}";
    public const string MonitorHz_Apply = "Hz uygula";
    public const string MonitorHz_RefreshList = "Yenile";
    public const string MonitorHz_Applied = "Yenileme hızı {0} Hz olarak ayarlandı.";
    public const string MonitorHz_SelectFirst = "Önce bir Hz değeri seçin.";
    public const string MonitorHz_None = "Desteklenen Hz bulunamadı.";
    /// <summary>
    /// One placeholder precedes the text. For example, 6 gives "6 desteklenen Hz".
    /// </summary>
    public const string MonitorHz_Count = "{0} desteklenen Hz";
    public const string MonitorHz_ReadFailed = "Geçerli ekran modu okunamadı.";
    /// <summary>
    /// MonitorHz_NotSupported takes one argument and MonitorHz_ApplyFailed two: the Hz value first,
    /// then the code in {1}.
    /// </summary>
    public const string MonitorHz_NotSupported = "{0} Hz bu çözünürlükte desteklenmiyor.";
    public const string MonitorHz_ApplyFailed = "{0} Hz uygulanamadı (kod {1}).";

    public const string Pack_SectionTitle = "Kurulum paketleri";
    public const string Pack_Button = "Paketi kur";
    public const string Pack_ButtonBusy = "Kuruluyor…";
    /// <summary>
    /// This takes two arguments. For example, string.Format(Pack_Status, 3, 4) gives "3/4 kurulu".
    /// </summary>
    public const string Pack_Status = "{0}/{1} kurulu";
    /// <summary>
    /// One placeholder, for the failure count. For example, 2 gives "Paket bitti — 2 öğe
    /// başarısız".
    /// </summary>
    public const string Pack_DoneWithErrors = "Paket bitti — {0} öğe başarısız";
    public const string Pack_GamingEssentials = "Gaming Essentials";
    /// <summary>
    /// Each pack description is plain text that lists program names. Editing it changes only what
    /// is displayed, so it has to be kept in step by hand with the program entries that follow.
    /// </summary>
    public const string Pack_GamingEssentials_Desc = "DirectX, Visual C++, .NET, PhysX";
    public const string Pack_BasicWindows = "Basic Windows";
    public const string Pack_BasicWindows_Desc = "Chrome, WinRAR, K-Lite, Everything (hızlı dosya arama)";
    public const string Pack_HardwareTools = "Hardware Tools";
    public const string Pack_HardwareTools_Desc = "CPU-Z, GPU-Z, HWiNFO, Core Temp";
    public const string Pack_DiskTools = "Disk Tools";
    public const string Pack_DiskTools_Desc = "Hard Disk Sentinel, CrystalDiskMark, CrystalDiskInfo, Rufus";
    public const string Pack_SystemAdmin = "System Admin";
    public const string Pack_SystemAdmin_Desc = "Process Explorer, Autoruns";
    public const string Programs_RemoteSection = "Uzaktan erişim";
    public const string Pack_Office = "Office Pack";
    public const string Pack_Office_Desc = "Office, WinRAR";
    public const string Pack_GamingPlatforms = "Gaming Platforms";
    public const string Pack_GamingPlatforms_Desc = "Steam, Epic Games, EA App";
    public const string Pack_Developer = "Developer Pack";
    public const string Pack_Developer_Desc = "Cursor, VS Code, Git";

    public const string Program_DirectX = "DirectX";
    public const string Program_DirectX_Desc = "Microsoft DirectX End-User Runtime (web kurucu).";
    public const string Program_VcRedist = "Visual C++ Redistributable";
    public const string Program_VcRedist_Desc = "VC++ 2015–2022 x64 (aka.ms).";
    public const string Program_DotNet = ".NET Desktop Runtime 8";
    /// <summary>
    /// Each program label and its _Desc twin follow the same naming pattern as the permission
    /// entries.
    /// </summary>
    public const string Program_DotNet_Desc = "Microsoft .NET 8 Windows Desktop Runtime x64.";
    public const string Program_PhysX = "NVIDIA PhysX";
    public const string Program_PhysX_Desc = "NVIDIA PhysX System Software.";
    public const string Program_KLite = "K-Lite Codec Pack";
    public const string Program_KLite_Desc = "K-Lite Basic codec paketi.";
    public const string Program_Everything = "Everything (hızlı dosya arama)";
    public const string Program_Everything_Desc = "voidtools Everything — sistem genelinde hızlı dosya arama.";
    public const string Program_CpuZ = "CPU-Z";
    public const string Program_CpuZ_Desc = "CPUID CPU-Z.";
    public const string Program_GpuZ = "GPU-Z";
    public const string Program_GpuZ_Desc = "TechPowerUp GPU-Z (taşınabilir).";
    public const string Program_HwInfo = "HWiNFO";
    public const string Program_HwInfo_Desc = "HWiNFO sistem bilgisi.";
    public const string Program_CrystalDiskMark = "CrystalDiskMark";
    public const string Program_CrystalDiskMark_Desc = "CrystalDiskMark disk benchmark.";
    public const string Program_CrystalDiskInfo = "CrystalDiskInfo";
    public const string Program_CrystalDiskInfo_Desc = "CrystalDiskInfo S.M.A.R.T.";
    public const string Program_Autoruns = "Autoruns";
    public const string Program_Autoruns_Desc = "Sysinternals Autoruns.";
    public const string Program_RustDesk = "RustDesk";
    public const string Program_RustDesk_Desc = "Resmi RustDesk uzaktan masaüstü (tek tık kur).";
    public const string Program_Steam = "Steam";
    public const string Program_Steam_Desc = "Steam istemcisi.";
    public const string Program_Epic = "Epic Games Launcher";
    public const string Program_Epic_Desc = "Epic Games Launcher.";
    public const string Program_EaApp = "EA App";
    public const string Program_EaApp_Desc = "EA App / EA Desktop.";
    public const string Program_Cursor = "Cursor";
    public const string Program_Cursor_Desc = "Cursor editör.";
    public const string Program_VsCode = "VS Code";
    public const string Program_VsCode_Desc = "Visual Studio Code (kullanıcı kurulumu).";
    public const string Program_Git = "Git";
    public const string Program_Git_Desc = "Git for Windows.";

    public const string Nav_SystemTools = "Sistem Araçları";
    public const string Page_SystemTools_Title = "Sistem araçları";
    /// <summary>
    /// The subtitle names the four tools on the page in order. The *Title and *Scan constants after
    /// it pair up per tool.
    /// </summary>
    public const string Page_SystemTools_Subtitle = "Çalışma zamanı kontrolü, bilinmeyen cihazlar, sürücü envanteri, açılış süresi.";
    public const string Tools_RuntimeTitle = "Runtime Checker";
    public const string Tools_RuntimeScan = "Runtimeleri tara";
    public const string Tools_UnknownTitle = "Bilinmeyen cihazlar";
    public const string Tools_UnknownScan = "Bilinmeyen cihazları tara";
    public const string Tools_UnknownNone = "Sorunlu / bilinmeyen PnP cihazı yok.";
    public const string Tools_DriversTitle = "Sürücü envanteri";
    public const string Tools_DriversScan = "Sürücüleri listele";
    public const string Tools_BootTitle = "Açılış / çalışma süresi";
    public const string Tools_BootRefresh = "Yenile";
    public const string Tools_None = "Kayıt yok.";
    /// <summary>
    /// The argument prints through its own ToString. A TimeSpan, for example, uses its default
    /// constant format, so string.Format(Tools_Uptime, TimeSpan.FromHours(26)) gives "Çalışma
    /// süresi: 1.02:00:00".
    /// </summary>
    public const string Tools_Uptime = "Çalışma süresi: {0}";
    public const string Tools_UptimeUnknown = "Çalışma süresi okunamadı.";
    /// <summary>
    /// A DateTime argument here is formatted by the current culture's general date and time
    /// pattern. The displayed order and separators therefore follow the machine's regional
    /// settings.
    /// </summary>
    public const string Tools_LastBoot = "Son açılış: {0}";
    public const string Tools_LastBootUnknown = "Son açılış zamanı okunamadı.";
    /// <summary>
    /// The pending and not-pending texts are separate messages. Neither one has a placeholder.
    /// </summary>
    public const string Tools_PendingRename = "Bekleyen dosya yeniden adlandırma işlemleri var (yeniden başlatma gerekebilir).";
    public const string Tools_NoPendingRename = "Bekleyen dosya yeniden adlandırma yok.";
    public const string Program_TcpView = "TCPView";
    public const string Program_TcpView_Desc = "Sysinternals TCPView — ağ bağlantıları.";
    public const string Program_Procmon = "Process Monitor";
    public const string Program_Procmon_Desc = "Sysinternals Process Monitor.";
    public const string Program_SevenZip = "7-Zip";
    public const string Program_SevenZip_Desc = "7-Zip arşivleyici.";
    public const string Program_NotepadPlusPlus = "Notepad++";
    public const string Program_NotepadPlusPlus_Desc = "Notepad++ metin editörü.";
    public const string Pack_SystemToolsExtra = "Sysinternals + araçlar";
    public const string Pack_SystemToolsExtra_Desc = "TCPView, Process Monitor, 7-Zip, Notepad++";
    public const string Nav_Health = "Sağlık Kontrolü";
    public const string Page_Health_Title = "Sistem sağlık kontrolü";
    public const string Page_Health_Subtitle = "CCBoot tarzı kontrol listesi — yeşil tamam, turuncu dikkat. Oyun / güvenlik paneli dahil.";
    public const string Health_Run = "Kontrol Et";
    public const string Health_Busy = "Kontrol ediliyor…";
    public const string Health_Ok = "Tamam";
    public const string Health_Attention = "Dikkat";
    public const string Health_Unknown = "Bilinmiyor";
    /// <summary>
    /// This takes three counts in placeholder order. For example, string.Format(Health_Summary, 5,
    /// 2, 1) gives "Özet: 5 tamam · 2 dikkat · 1 bilinmiyor".
    /// </summary>
    public const string Health_Summary = "Özet: {0} tamam · {1} dikkat · {2} bilinmiyor";
    public const string Health_SystemSummary = "Sistem özeti";
    public const string Health_Installed = "Kurulu";
    public const string Health_Missing = "Eksik / bulunamadı";
    public const string Health_UnknownDetail = "Windows bu değeri okuyamadı (bilinmiyor).";
    public const string Health_On = "Açık";
    public const string Health_Off = "Kapalı";
    public const string Health_VcRedist = "Visual C++ Redistributable";
    public const string Health_DotNet = ".NET Desktop Runtime";
    public const string Health_DirectX = "DirectX";
    public const string Health_DirectXOk = "d3d11.dll mevcut";
    public const string Health_GpuDriver = "GPU sürücüsü";
    public const string Health_NicDriver = "Ağ sürücüsü";
    public const string Health_NicLink = "Ağ bağlantı hızı";
    public const string Health_NoLink = "Aktif bağlantı yok";
    public const string Health_MonitorHz = "Monitör yenileme hızı";
    /// <summary>
    /// This takes four arguments: current Hz, maximum Hz, then the two resolution numbers. For
    /// example, string.Format(Health_MonitorHzDetail, 60, 144, 2560, 1440) gives "Şu an 60 Hz (maks
    /// 144 Hz) — 2560×1440".
    /// </summary>
    public const string Health_MonitorHzDetail = "Şu an {0} Hz (maks {1} Hz) — {2}×{3}";
    public const string Health_RebootPending = "Yeniden başlatma bekleniyor";
    public const string Health_RebootYes = "Evet — yeniden başlatma bekleniyor";
    public const string Health_RebootNo = "Hayır";
    public const string Health_License = "Windows lisansı";
    public const string Health_LicenseOk = "Lisanslı";
    /// <summary>
    /// One placeholder, for the status code. The code is printed as given, with no text lookup.
    /// </summary>
    public const string Health_LicenseStatus = "Durum kodu: {0}";
    public const string Health_Updates = "Bekleyen güncellemeler";
    public const string Health_UpdatesMaybe = "İndirme klasöründe içerik var (kontrol edin)";
    public const string Health_UpdatesQuiet = "Belirgin bekleyen indirme yok";
    public const string Health_SystemFiles = "Sistem dosyaları (CBS)";
    public const string Health_NoCbsLog = "CBS günlüğü yok";
    public const string Health_CbsOk = "Son CBS günlüğünde bozulma işareti yok";
    public const string Health_CbsCorruption = "CBS günlüğünde bozulma / onarım uyarısı";
    public const string Health_Vanguard = "Valorant Vanguard (vgc/vgk)";
    public const string Health_VanguardMissing = "Vanguard servisleri yok";
    public const string Health_SecureBoot = "Secure Boot";
    public const string Health_Tpm = "TPM";
    /// <summary>
    /// Health_TpmOk and Health_TpmOff each take one argument in different roles. Both end the
    /// argument inside the text, so a null argument prints as an empty string.
    /// </summary>
    public const string Health_TpmOk = "TPM etkin (sürüm {0})";
    public const string Health_TpmOff = "TPM var ama kapalı/etkin değil ({0})";
    public const string Health_TpmMissing = "TPM bulunamadı";
    public const string Health_Virtualization = "Sanallaştırma (VT-x / SVM)";
    public const string Health_Faceit = "Faceit hazırlığı";
    /// <summary>
    /// This takes three arguments in placeholder order. For example,
    /// string.Format(Health_FaceitDetail, Health_On, Health_On, Health_Off) gives "Secure Boot Açık
    /// · TPM Açık · VT-x/SVM Kapalı".
    /// </summary>
    public const string Health_FaceitDetail = "Secure Boot {0} · TPM {1} · VT-x/SVM {2}";
    public const string Health_Bios = "BIOS ayarı yapılmış mı";
    public const string Program_Button_Uninstall = "Kaldır / Geri al";
    /// <summary>
    /// Program_Button_UninstallBusy and Program_Status_Uninstalling hold the same text as separate
    /// constants. Both end with the U+2026 ellipsis character.
    /// </summary>
    public const string Program_Button_UninstallBusy = "Kaldırılıyor…";
    public const string Program_Status_Uninstalling = "Kaldırılıyor…";
    public const string Program_Status_Uninstalled = "Kaldırıldı";
    public const string Program_Error_Uninstall = "Kaldırma başarısız veya desteklenmiyor.";
    public const string Pack_Button_Uninstall = "Paketi geri al";
    public const string Overview_Button_Undo = "Hazırlığı geri al";
    public const string Overview_Undo_Done = "Hazırlık geri alındı (masaüstü / performans / başlangıç).";
    public const string MonitorHz_Undo = "Önceki Hz’e dön";
    /// <summary>
    /// The hint repeats Dns_Auto's text as its own literal. Renaming Dns_Auto leaves this hint
    /// pointing to the old label.
    /// </summary>
    public const string Dns_UndoHint = "Otomatik (DHCP) önceki DNS’i geri yükler.";
}
