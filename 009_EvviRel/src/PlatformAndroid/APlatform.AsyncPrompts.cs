/*
 * Async prompts for the Android platform: picking a file, listing bonded Bluetooth devices, and
 * asking the user a question in an alert dialog. Each method starts work on the Android side and
 * returns a task for the caller to await. The file picker resolves through a result listener
 * registered with MainActivity. The dialog resolves through button listeners built from
 * DialogClickListener.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content.PM;
using EvviRel.AppBase;
using EvviRel.AppBase.IO;
using EvviRel.AppBase.Log;
using EvviRel.PlatformAndroid;
using Android.Webkit;
using Application = Android.App.Application;

namespace EvviRel.PlatformAndroid
{
    public partial class APlatform: IPlatform
    {
        public async Task<PlatformFile> AskForFileAsync()
        {
            FileChooserActivityResultHandler handler = new FileChooserActivityResultHandler();

            // The listener is registered before the chooser starts, so it is in place when the
            // activity result comes back.
            MainActivity.Instance.RegisterActivityResultListener(handler);
            handler.StartActivity(false);

            return await handler.WaitResult();
        }

        public async Task<string[]> GetBondedPairedDevices()
        {
            if (await EnsureBluetoothPermission())
            {
                // Devices are ordered by bond state, and each becomes "State: Address  (Name)",
                // e.g. "Bonded: 00:11:22:33:44:55  (Headset)".
                return BluetoothAdapter.DefaultAdapter.BondedDevices.OrderBy(x => x.BondState).Select(x => $"{x.BondState}: {x.Address}  ({x.Name})").ToArray();
            }
            else
            {
                // Without Bluetooth permission the caller gets an empty array, not null.
                return Enumerable.Empty<string>().ToArray();
            }            
        }

        public async Task<MessageResult> AskPermission(string title, string message, params MessageButton[] buttons)
        {
            MessageDialogHelper helper = new MessageDialogHelper();
            helper.result = new TaskCompletionSource<MessageResult>();
            helper.builder = new AlertDialog.Builder(MainActivity.Context)
                                         .SetTitle(title)
                                         .SetMessage(message);
            // Each requested button maps to a translated label and a helper completion. mbYes and
            // mbOk set the positive button, and mbCancel and mbNo set the negative one. The
            // builder keeps one button of each kind, so a later mbOk replaces an earlier mbYes.
            for (int i=0;i<buttons.Length;i++)
            {
                MessageButton button = buttons[i];
                switch (button)
                {
                    case MessageButton.mbYes:
                        helper.builder = helper.builder.SetPositiveButton(MApplication.Translate("Mine.YES2", "Mine.YES2"), (Android.Content.IDialogInterfaceOnClickListener) new DialogClickListener(helper.CompleteNeutral, MApplication.Translate("Mine.YES2", "Mine.YES2")));
                        break;
                    case MessageButton.mbOk:
                        helper.builder = helper.builder.SetPositiveButton(MApplication.Translate("Mine.RETRY2", "Mine.RETRY2"), (Android.Content.IDialogInterfaceOnClickListener) new DialogClickListener(helper.CompleteDismissed, MApplication.Translate("Mine.RETRY2", "Mine.RETRY2")));
                        break;
                    case MessageButton.mbCancel:
                        helper.builder = helper.builder.SetNegativeButton(MApplication.Translate("Mine.CANCEL2", "Mine.CANCEL2"), (Android.Content.IDialogInterfaceOnClickListener) new DialogClickListener(helper.CompleteDismissed, MApplication.Translate("Mine.CANCEL2", "Mine.CANCEL2")));
                        break;
                    case MessageButton.mbNo:
                        helper.builder = helper.builder.SetNegativeButton(MApplication.Translate("Mine.NO2", "Mine.NO2"), (Android.Content.IDialogInterfaceOnClickListener) new DialogClickListener(helper.CompleteNo, MApplication.Translate("Mine.NO2", "Mine.NO2")));
                        break;
                }
            }
            // With no buttons, a single neutral button labelled YES2 is added. Its handler only
            // returns EventResult.OK(true) through the platform event handler and does not
            // complete helper.result.
            if (buttons == null || buttons.Length == 0)
            {
                MEventHandler.EventDelegatePre action = delegate
                {
                    return EventResult.OK(true);
                };
                MEventHandler handler = new MEventHandler(action, null, null);
                helper.builder = helper.builder.SetNeutralButton(MApplication.Translate("Mine.YES2", "Mine.YES2"), (Android.Content.IDialogInterfaceOnClickListener) new DialogClickListener(handler, null, MApplication.Translate("Mine.YES2", "Mine.YES2")));
            }
            Logger.info("【发起问询】【" + message);
            // The dialog is shown through the application's postponed UI execution. This method
            // never sets helper.result itself, so the awaited task finishes only when that source
            // is completed elsewhere.
            MApplication.Instance.PostponeExecuteInUI(helper.ShowBuilder, null);
            return await helper.result.Task;
        }

        
    }
}
