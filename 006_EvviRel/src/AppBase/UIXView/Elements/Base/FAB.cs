/*
 * A hoverable floating action button with an optional icon, placed bottom right unless another
 * position is given.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace AppBase.UIXView.Elements.Base;

public class FAB : BaseElement
{
    private Icon _icon;
    private FABPosition _position = FABPosition.BottomRight;

    public Icon Icon
    {
        get => _icon;
        set => _icon = value;
    }

    public FABPosition Position
    {
        get => _position;
        set => _position = value;
    }

    public FAB(FABPosition position = FABPosition.BottomRight)
    {
        Position = position;
        Hoverable = true;
    }

    /// <summary>
    /// Chains to the position constructor first, so Hoverable and Position are set before the icon
    /// is built from iconType.
    /// </summary>
    public FAB(IconType iconType, FABPosition position = FABPosition.BottomRight) : this(position)
    {
        Icon = new Icon(iconType);
    }
}
