/*
 * Horizontal values fit under mask 7, vertical under 112: (3|48)&7 gives 3.
 */
namespace EvviRel.AppBase.Utilities
{
    public enum TextAlignFlags
    {
        CenterHorizontal = 1,

        Left = 3,

        Right = 5,

        HorizontalGravityMask = 7,

        CenterVertical = 16,

        Top = 48,

        Bottom = 80,

        VerticalGravityMask = 112,
    }
}
