/*
 * Health status values with implicit numbering, so default(HealthStatus) is Ok.
 */
namespace LandeBex.Services;

public enum HealthStatus { Ok, Attention, Unknown }
