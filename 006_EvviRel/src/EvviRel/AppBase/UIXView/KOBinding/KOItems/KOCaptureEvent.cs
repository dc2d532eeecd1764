/*
 * Renders a captureEvent binding that pairs the event type, written as its enum member name in
 * single quotes, with an async arrow handler evaluating the stored expression.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOCaptureEvent : KOItem
{
    private CaptureEventType _eventType;
    public CaptureEventType EventType { get => _eventType; set => _eventType = value; }

    public KOCaptureEvent(CaptureEventType eventType, string property)
    {
        this.Value = property;
        this.EventType = eventType;
    }
    protected override string? _getKey()
    {
        return "captureEvent";
    }

    public override string? Renderer()
    {
        // Value is inserted unescaped inside the arrow function, so it must already be a valid
        // script expression.
        return $"{{ {Key}: {{ captureEventType: {EventTypeToString(EventType)}, handler: (async () => {Value}) }} }}";
    }

    private string EventTypeToString(CaptureEventType eventType)
    {
        return "'" + eventType.ToString() + "'";
    }
}
