/*
 * Shared view model for Mobiscroll dialogs. The three On...Event methods each receive a string
 * value, forward it to OnEventCallBack and then signal OnDismissDialogCallBack, except cancel,
 * which only signals dismissal. Each of them closes the dialog in its finally block, so the dialog
 * closes whatever the callbacks do.
 */
namespace EvviRel.AppBase.ViewModel
{
    using System;
    using System.Linq;
    using System.Globalization;
    using EvviRel.AppBase.Communication;
    using EvviRel.AppBase.Gui.Command;
    using EvviRel.AppBase.HtmlBinding;
    using EvviRel.AppBase.X;
    using EvviRel.AppBase.Log;
    using Newtonsoft.Json;

    /// <summary>
    /// CSharp-Class shared by all Mobiscroll dialogs to maximize the reusability of the Html-Files.
    /// </summary>
    public class LoMobiscrollDialog : XViewModel, IXDialogMenuCommandProvider
    {
        public const string Html = "loMobiscroll/src/MobiscrollDialog.html";

        public Action<object> OnEventCallBack { get; set; }

        public Action OnDismissDialogCallBack { get; set; }

        public object SelectedObject { get; set; }

        /// <summary>
        /// Set only in the constructor and read-only afterwards, together with the initial
        /// SelectedObject taken from the bind.
        /// </summary>
        public string Parameters { get; }

        public LoMobiscrollDialog(PropertyBind bind, string parameters)
        {
            SelectedObject = bind.Value;
            Parameters = parameters;
        }

        /// <summary>
        /// Forwards the raw value, then signals dismissal. If either callback throws, the value is
        /// retried as a d.hh:mm duration and sent as total minutes. For example, "1.02:30" gives
        /// 1440 + 120 + 30 = "1590".
        /// </summary>
        public void OnSetEvent(string value)
        {
            try
            {
                OnEventCallBack?.Invoke(value);
                OnDismissDialogCallBack?.Invoke();
            }
            catch (Exception e)
            {
                Logger.error(e);
                try
                {
                    if (TimeSpan.TryParseExact(value, @"d\.hh\:mm", CultureInfo.InvariantCulture, out var span))
                        OnEventCallBack?.Invoke(span.TotalMinutes.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception e2)
                {
                    Logger.error(e2);
                }
            }
            finally
            {
                XApplication.Instance.CloseDialog(this, false);
            }
        }

        /// <summary>
        /// Cancel skips OnEventCallBack and only signals dismissal.
        /// </summary>
        public void OnCancelEvent(string value)
        {
            try
            {
                OnDismissDialogCallBack?.Invoke();
            }
            catch (Exception e)
            {
                Logger.error(e);
            }
            finally
            {
                XApplication.Instance.CloseDialog(this, false);
            }
        }

        /// <summary>
        /// Forwards the value like a set, but any exception from the callbacks is discarded, with
        /// no logging and no retry.
        /// </summary>
        public void OnClearEvent(string value)
        {
            try
            {
                OnEventCallBack?.Invoke(value);
                OnDismissDialogCallBack?.Invoke();
            }
            catch (Exception)
            {
            }
            finally
            {
                XApplication.Instance.CloseDialog(this, false);
            }
        }

        public void AssignMenuCommands(XDialog xcs)
        {
        }
    }
}
