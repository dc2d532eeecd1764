/*
 * Turns the platform's callback-style confirm dialog into a task: two event handlers complete one
 * shared TaskCompletionSource, OK with true and Cancel with false, and the caller awaits the
 * returned task. The task stays pending until one of the handlers runs, and this code never
 * completes it with null.
 */
using EvviRel.AppBase;
using System.Threading.Tasks;

namespace MOT.Utils
{
    internal class Messages
    {
        /// <summary>
        /// Confirm message Service
        /// true if OK is pressed, false if Cancel is pressed
        /// </summary>
        public static Task<bool?> ShowConfirmMessage(string title, string message, object additional = null)
        {
            // Completed by whichever of the two handlers the dialog invokes.
            TaskCompletionSource<bool?> completer = new TaskCompletionSource<bool?>();

            MEventHandler handler = new MEventHandler()
            {
                OnEventBackground = (ev, r) =>
                {
                    completer.SetResult(true);
                    return EventResult.Canceled();
                }
            };

            MEventHandler cancelHandler = new MEventHandler()
            {
                OnEventBackground = (ev, r) =>
                {
                    completer.SetResult(false);
                    return EventResult.Canceled();
                }
            };

            MApplication.Instance.ShowConfirmMessage(title, message, handler, cancelHandler, additional);
            return completer.Task;
        }
    }
}
