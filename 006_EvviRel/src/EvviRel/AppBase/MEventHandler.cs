/*
 * Bundles up to three stage delegates for one event, along with flags and a GUI command source.
 * The delegate signatures chain the stages: the background stage receives the pre stage's result,
 * and the post stage receives the background stage's result. Each constructor overload fills some
 * of the stages and leaves the others null.
 */
namespace EvviRel.AppBase
{
    public class MEventHandler
    {
        public string EventType { get; set; }

        /// <summary>
        /// A shared instance with only a pre stage, which steps back to the previous screen through
        /// XApplication and reports Ok with no value.
        /// </summary>
        public static MEventHandler BackEventHandler { get; } = new MEventHandler(ev =>
        {
            EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen();
            return EventResult.OK(null);
        }, null, null);

        public object EventTypeArgs { get; set; }

        /// <summary>
        /// Ignores the event and always returns Ok with a null value.
        /// </summary>
        public static EventResult DefaultPre(MEvent ev)
        {
            return EventResult.OK(null);
        }

        public delegate EventResult EventDelegatePre(MEvent ev);

        public EventDelegatePre OnEventPre { get; set; }

        public delegate EventResult EventDelegateBack(MEvent ev, EventResult preResult);

        public EventDelegateBack OnEventBackground { get; set; }

        public delegate void EventDelegatePost(MEvent ev, EventResult backResult);

        public EventDelegatePost OnEventPost { get; set; }

        public bool Cancellable { get; set; }

        public EvviRel.AppBase.Gui.Command.MCommand GUISource { get; set; }
        /// <summary>
        /// A public field rather than a property, and unlike the bool properties it starts as true.
        /// </summary>
        public bool ShowActivityScreen = true;


        public bool Persistent { get; set; }

        public MEventHandler()
        {
        }

        public MEventHandler(EventDelegatePre pre, EventDelegateBack background, EventDelegatePost post)
        {
            OnEventPre = pre;
            OnEventBackground = background;
            OnEventPost = post;
        }

        public MEventHandler(EventDelegatePre pre)
            : this(pre, null, null)
        {

        }

        public MEventHandler(EventDelegateBack background)
            : this(null, background, null)
        {
        }

        public MEventHandler(EventDelegatePre pre, EventDelegateBack background)
            : this(pre, background, null)
        {
        }

        public MEventHandler(EventDelegateBack background, EventDelegatePost post)
            : this(null, background, post)
        {
        }

        /// <summary>
        /// True only when no stage is set, as happens after the parameterless constructor.
        /// </summary>
        public bool Empty
        {
            get { return OnEventPre == null && OnEventBackground == null && OnEventPost == null; }
        }

        /// <summary>
        /// A comparison delegate supplied by the caller; it has no default and stays null unless
        /// assigned.
        /// </summary>
        public System.Func<MEventHandler, bool> IsEqual { get; set; }
    }
}
