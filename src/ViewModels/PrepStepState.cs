namespace LandeBex.ViewModels;

/// <summary>
/// Estado de un paso de la preparación: Pendiente / En curso / Listo /
/// Error / Saltado.
/// </summary>
public enum PrepStepState
{
    /// <summary>
    /// Idle is the zero value, so a newly created step starts Idle.
    /// </summary>
    Idle,
    Running,
    Succeeded,
    Failed,
    Skipped
}
