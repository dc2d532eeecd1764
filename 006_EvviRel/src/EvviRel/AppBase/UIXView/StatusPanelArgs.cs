/*
 * Carries two parallel sets of public fields, each holding a condition string, an NlsStringUIX
 * label, a property name and a LOUIXPropertyBindTransform. The class has no behaviour or checks.
 */
using AppBase.UIXView.DependecyProperty.Transform;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace EvviRel.AppBase.UIXView;

public class StatusPanelArgs
{
    public string Condition1;
    public NlsStringUIX Label1;
    public string Property1;
    public LOUIXPropertyBindTransform transform1;
    public string Condition2;
    public NlsStringUIX Label2;
    public string Property2;
    public LOUIXPropertyBindTransform transform2;
}
