namespace LandeBex.Services
{
    /// <summary>
    /// Read-only figures for display; every text field defaults to "Bilinmiyor" so an unread field
    /// still shows something.
    /// </summary>
    public sealed class SystemInfoSnapshot
    {
        /// <summary>Paneldeki CPU barı gibi kullanım yüzdesi.</summary>
        public double CpuPercent { get; init; }

        /// <summary>Paneldeki RAM barı (kullanılan %).</summary>
        public double RamPercent { get; init; }

        /// <summary>Paneldeki GPU barı.</summary>
        public double GpuPercent { get; init; }

        /// <summary>Paneldeki depolama barı (sistem sürücüsü %).</summary>
        public double DiskPercent { get; init; }

        /// <summary>İşlemci sütunu.</summary>
        public string Cpu { get; init; } = "Bilinmiyor";

        /// <summary>Ekran kartı sütunu.</summary>
        public string Gpu { get; init; } = "Bilinmiyor";

        /// <summary>RAM özeti (boyut + tür + hız).</summary>
        public string Ram { get; init; } = "Bilinmiyor";

        /// <summary>Anakart sütunu.</summary>
        public string Motherboard { get; init; } = "Bilinmiyor";

        /// <summary>İşletim sistemi satırı.</summary>
        public string Os { get; init; } = "Bilinmiyor";

        /// <summary>Ekran çözünürlüğü / yenileme.</summary>
        public string Monitor { get; init; } = "Bilinmiyor";

        /// <summary>Yerel IPv4 adresi.</summary>
        public string LocalIp { get; init; } = "Bilinmiyor";

        /// <summary>Ağ bağlantısı hızı (ör. 1 Gbps).</summary>
        public string LinkSpeed { get; init; } = "Bilinmiyor";

        /// <summary>Sistem üreticisi ve model bilgisi.</summary>
        public string Oem { get; init; } = "Bilinmiyor";
    }
}
