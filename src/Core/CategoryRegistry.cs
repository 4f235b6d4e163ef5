/*
 * Keeps the supplied category modules in their given order and serves them as a read-only list or
 * by id.
 */
namespace LandeBex.Core;

public sealed class CategoryRegistry
{
    private readonly List<ICategoryModule> _modules = [];

    public CategoryRegistry(IEnumerable<ICategoryModule> modules)
    {
        foreach (var module in modules)
        {
            _modules.Add(module);
        }
    }

    public IReadOnlyList<ICategoryModule> GetAll() => _modules.AsReadOnly();

    /// <summary>
    /// Id matching ignores case and takes the first match; the result is null when no module has
    /// that id.
    /// </summary>
    public ICategoryModule? GetById(string id) =>
        _modules.FirstOrDefault(m => string.Equals(m.Id, id, StringComparison.OrdinalIgnoreCase));
}
