namespace LandeBex.ViewModels;

/// <summary>
/// The state of one preparation step.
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
