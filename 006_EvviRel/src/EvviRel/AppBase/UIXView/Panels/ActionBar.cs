/*
 * Panel that Footer adds as its action bar, given a button style.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Panels
{
    public class ActionBar : Panel
    {
        public ActionBar(ButtonStyle buttonStyle = ButtonStyle.Secondary)
        {
        }
    }
}
