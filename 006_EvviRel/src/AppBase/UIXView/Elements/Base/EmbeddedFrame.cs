/*
 * An element holding a source for embedded content. Src stays null when the constructor gets no
 * argument.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace AppBase.UIXView.Elements.Base;

public class EmbeddedFrame : BaseElement
{
    private string _src;
    
    public string Src
    {
        get => _src;
        set => _src = value;
    }

    public EmbeddedFrame(string src = null)
    {
        Src = src;
    }
}
