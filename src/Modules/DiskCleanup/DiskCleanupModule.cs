/*
 * Describes the disk cleanup category and keeps the cleanup and history services passed to its
 * constructor, exposed only inside the assembly. Its navigation and page text are constants. Its
 * tweak and program-action lists are fixed empty arrays, so it offers nothing to toggle or install
 * directly.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DiskCleanup;

public sealed class DiskCleanupModule : ICategoryModule
{
    public DiskCleanupModule(DiskCleanupService cleanup, OperationHistoryService history)
    {
        Cleanup = cleanup;
        History = history;
    }

    internal DiskCleanupService Cleanup { get; }

    internal OperationHistoryService History { get; }

    public string Id => "disk-cleanup";

    public string NavTitle => "Disk Temizliği";

    public string NavIconGlyph => "\uE74D";

    public string PageTitle => "Disk Temizliği";

    public string PageSubtitle => "Güvenli önbellek ve geçici dosya temizliği. Program / belge / başlangıç dokunulmaz.";

    public bool IsImplemented => true;

    public string? ComingSoonLabel => null;

    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();

    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
