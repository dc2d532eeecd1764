/*
 * Result of a version comparison: same version, update needed, downgrade required, or undefined.
 */
namespace MOT.Managers
{
    public enum CheckVersionResult
    {
        SameVersion,
        NeededUpdate,
        RequiredDowngrade,
        Undefined
    }
}
