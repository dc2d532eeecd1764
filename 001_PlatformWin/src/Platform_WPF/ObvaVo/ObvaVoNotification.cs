/*
 * After base parsing, the value of a text node becomes Content; other node kinds leave Content as
 * it was.
 */
using System.Xml.Linq;
using EvviRel.Push.Message;

namespace Platform_WPF.ObvaVo;

public class ObvaVoNotification : ServerNotification
{
    public string Content { get; private set; }

    protected override void ParseNode(XNode node)
    {
        base.ParseNode(node);

        XText text = node as XText;
        if (text == null)
            return;
        
        Content = text.Value;
    }
}
