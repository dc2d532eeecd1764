/*
 * Collision-handling options with explicit, non-consecutive values; each mixed-case member is an
 * alias sharing its upper-case counterpart's value, so for example NotFail equals FAIL, both zero.
 */
namespace MOT.ViewModel.ResourceStatus
{
    public enum CollisionType
    {
        FAIL = 0,
        NOT_CREATE = 6,
        DELETE_EXISTING = 2,
        ADAPT_NEW = 4,
        ADAPT_EXISTING = 3,
        KEEP_COLLISION = 7,
        /// <summary>
        /// Aliases share the number, so converting such a value to text may give either spelling.
        /// </summary>
        NotFail = FAIL,
        NotCreate = NOT_CREATE,
        DeleteExisting = DELETE_EXISTING,
        AdaptNew = ADAPT_NEW,
        AdaptExisting = ADAPT_EXISTING
    }
}
