/*
 * A menu command that runs the pre, background and post steps of an MEventHandler and marks that
 * handler persistent in each constructor and in Set. Each instance takes a sequential identifier
 * from a shared static counter, and it can also carry a string Uid and a menu index. Constructors
 * that take a tuple use Item1 as the Uid and Item2 as the display text. When Set is given a
 * non-empty confirm message, it sets the current handler aside and installs a new one whose pre
 * step is OnPress, which shows a confirmation instead of running the steps directly.
 */
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Gui;
using System;
using AppBase.Gui.Command;
#nullable enable
namespace EvviRel.AppBase.Gui
{
    public class MMenuCommand : MCommand, ILoCommand
    {
        /// <summary>
        /// Shared by all instances and read then incremented by the _uniqueIdentifier initializer
        /// once per instance, so the first instance gets 0 and the next gets 1.
        /// </summary>
        private static int last_unique;
        /// <summary>
        /// Assigned only when Set receives a non-empty message, and OnPress shows it in the
        /// confirmation.
        /// </summary>
        private string _confirmMessage;
        /// <summary>
        /// Holds the handler that was current before Set installed the confirming wrapper.
        /// </summary>
        private MEventHandler confirmHandler;
        string uid;

        [Obsolete]
        public MMenuCommand(
            string text,
            object? param = null) : this(text, new MEventHandler(null, null, null), param)
        { }

        private int _uniqueIdentifier = last_unique++;
        /// <summary>
        /// Stays -1 until an index constructor or the MenuIndex setter assigns a value.
        /// </summary>
        private int _menuIdx = -1;

        public bool Visible
        {
            get
            {
                return this.IsVisible;
            }
            set
            {
                if (this.IsVisible != value)
                {
                    this.IsVisible = value;
                }
            }
        }

        public int UniqueIdentifier
        {
            get
            {
                return this._uniqueIdentifier;
            }
        }

        public int MenuIndex
        {
            set
            {
                this._menuIdx = value;
            }
            get
            {
                return this._menuIdx;
            }
        }

        [Obsolete]
        public MMenuCommand(
            string text,
            MEventHandler hnd,
            object? param = null) : base(text, param)
        {
            this.OnEvent = hnd;
            this.OnEvent.Persistent = true;
        }

        [Obsolete]
        public MMenuCommand(
           string text,
           MEventHandler.EventDelegatePre pre,
           MEventHandler.EventDelegateBack background,
           MEventHandler.EventDelegatePost post,
           object? param = null) : this(text, new MEventHandler(pre, background, post), param)
        { }

        [Obsolete]
        public MMenuCommand(
            string text,
            int menuIdx,
            object? param = null) : this(text, param)
        {
            this._menuIdx = menuIdx;
        }

        public MMenuCommand(
            Tuple<string, string> text,
            object? param = null) : base(text.Item2, param)
        {
            // A handler with no steps, so a press has nothing to run until Set supplies steps.
            this.OnEvent = new MEventHandler(null, null, null);
            this.OnEvent.Persistent = true;
            this.Uid = text.Item1;
        }
        public MMenuCommand(
            Tuple<string, string> text,
            MEventHandler hnd,
            object? param = null) : base(text.Item2, param)
        {
            this.OnEvent = hnd;
            this.OnEvent.Persistent = true;
            this.Uid = text.Item1;
        }
        /// <summary>
        /// Preferred where it applies, so a handler method or null given as the second argument
        /// becomes the pre step, not the command parameter.
        /// </summary>
        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        public MMenuCommand(
           Tuple<string, string> text,
           MEventHandler.EventDelegatePre pre,
           MEventHandler.EventDelegateBack background = null,
           MEventHandler.EventDelegatePost post = null,
           object? param = null) : base(text.Item2, param)
        {
            this.OnEvent = new MEventHandler(pre, background, post);
            this.OnEvent.Persistent = true;
            this.Uid = text.Item1;
        }

        public MMenuCommand(
            Tuple<string, string> text,
            int menuIdx,
            object? param = null) : this(text, param)
        {
            // The index is applied after the chained constructor has built the handler and set the
            // Uid.
            this._menuIdx = menuIdx;
        }

        MEventHandler confirmOnEvent {
            get {
            return this.confirmHandler;
          }
            set {
                this.confirmHandler = value;
          }
        }

        public String Uid{
            get {
                return this.uid;
            }
            set
            {
                this.uid = value;
            }
        }


        protected EventResult OnPress(MEvent ev)
        {
            // This is the handler saved by Set, and it is handed to ShowConfirmMessage along with
            // the message.
            var conf = this.confirmOnEvent;
            MApplication.Instance.ShowConfirmMessage(
             MApplication.Translate("Confirm", "Confirm"),
              this._confirmMessage,
              conf);
            // The press itself is always canceled, so the saved steps are not run from here.
            return EventResult.Canceled();
        }

        public void Set(
            MEventHandler.EventDelegatePre? onEventPre,
            MEventHandler.EventDelegateBack? onEventBackground = null,
            MEventHandler.EventDelegatePost? OnEventPost = null)
        {
            // A null message means no confirmation wrapper is installed.
            this.Set(null, onEventPre, onEventBackground, OnEventPost);
        }

        public void Set(
            string confirmMessage,
            MEventHandler.EventDelegatePre? onEventPre,
            MEventHandler.EventDelegateBack? onEventBackground = null,
            MEventHandler.EventDelegatePost? onEventPost = null)
        {
            // The steps go to whichever handler is current. After an earlier confirm message that
            // handler is the wrapper, so a later Set without a message replaces OnPress and the
            // confirmation is no longer shown.
            this.OnEvent.OnEventPre = onEventPre;
            this.OnEvent.OnEventPost = onEventPost;
            this.OnEvent.OnEventBackground = onEventBackground;
            if (!string.IsNullOrEmpty(confirmMessage))
            {
                this._confirmMessage = confirmMessage!;
                // The current handler must be saved before OnEvent is replaced on the next line,
                // or its steps would be lost.
                this.confirmOnEvent = this.OnEvent;
                this.OnEvent = new MEventHandler(this.OnPress, null, null);
            }
            // Runs on both paths, so a new wrapper is marked persistent just like an unchanged
            // handler.
            this.OnEvent.Persistent = true;
        }
    }
}
