/*
 * Edits the scanner prefix and suffix kept in preferences and offers test actions for a save
 * dialog, a single scan and a continuous scan. The constructor loads both values through the
 * property setters, so each loaded value is also written straight back to preferences. Each test
 * command runs its handler as an OnEventPre delegate that returns EventResult.Canceled, and scan
 * callbacks move their display work to the UI thread through PostponeExecuteInUI.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Notifications;
using static EvviRel.AppBase.Utils.Extentions;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using System;
using System.Collections.Generic;
using System.Text;

namespace MOT.ViewModel.InventoryCounting
{
  /// <summary>
  /// Settings screen for scanner prefix and suffix; each change is written to preferences at once.
  /// </summary>
  public class BarcodeScannerConfig : XViewModel
  {
  /// <summary>
  /// The setters and constructor use the same literal key strings rather than these constants, so
  /// changing a constant alone does not change the stored key.
  /// </summary>
  public const string BARCODESCANNER_SUFFIX = "BARCODESCANNER_SUFFIX";
  public const string BARCODESCANNER_PREFIX = "BARCODESCANNER_PREFIX";
  private string _scanPrefix;
  private string _scanSuffix;

  /// <summary>
  /// Test commands for the file dialog, a single scan and a continuous scan.
  /// </summary>
  protected MMenuCommand miTryFileChooser = new MMenuCommand(MApplication.GuiTranslate("FileChooser", "Try FileChooser"), (object) null);
  protected MMenuCommand miTryBarCode = new MMenuCommand(MApplication.GuiTranslate("TryBarCodeSingle", "Try Barcode"), (object) null);
  protected MMenuCommand miTryBarCodeContinuos = new MMenuCommand(MApplication.GuiTranslate("TryBarCodeContinuos", "Try Continuos Barcode"), (object) null);

  public string ScanPrefix
   {
     get
     {
       return this._scanPrefix;
     }
     set
     {
       // The property name passed is empty, unlike ScanSuffix.
       this.SetProperty<string>(ref this._scanPrefix, value, "");
       // The store runs unconditionally after SetProperty, so every assignment writes to
       // preferences, even one that leaves the value unchanged.
       MLApplication.MLInstance.Preferences.StoreValue("BARCODESCANNER_PREFIX", this.ScanPrefix);
     }
   }

   public string ScanSuffix
   {
     get
     {
       return this._scanSuffix;
     }
     set
     {
       this.SetProperty<string>(ref this._scanSuffix, value, "ScanSuffix");
       MLApplication.MLInstance.Preferences.StoreValue("BARCODESCANNER_SUFFIX", this.ScanSuffix);
     }
   }

   public List<MLOVEntry> PredefinedSuffix { get; set; }

   public BarcodeScannerConfig()
   {
      this.ScanPrefix = MLApplication.MLInstance.Preferences.GetStoredValue("BARCODESCANNER_PREFIX", "");
      // Suffix defaults to "#" when nothing is stored; BarcodeService reads the same keys and
      // defaults.
      this.ScanSuffix = MLApplication.MLInstance.Preferences.GetStoredValue("BARCODESCANNER_SUFFIX", "#");
      // The list starts empty and nothing in this class fills it.
      this.PredefinedSuffix = new List<MLOVEntry>();
      this.miTryBarCodeContinuos.OnEvent.OnEventPre = new MEventHandler.EventDelegatePre(this.barcode);
      this.miTryBarCode.OnEvent.OnEventPre = new MEventHandler.EventDelegatePre(this.barcodesingle);
      this.miTryFileChooser.OnEvent.OnEventPre = new MEventHandler.EventDelegatePre(this.fileChooser);
   }

   private EventResult fileChooser(MEvent ev)
   {
      MApplication.Instance.Platform.SaveFileDialog("Test dialog", "pippo.txt", "Prova di salvataggio".GetBytes());
      return EventResult.Canceled();
   }

   private EventResult barcodesingle(MEvent ev)
   {
      // The current prefix and suffix are passed to the platform scanner; the callback gets the
      // scan text and shows it with PostponeExecuteInUI.
      MApplication.Instance.Platform.ScanBarcode(new Action<string>(scan => MApplication.Instance.PostponeExecuteInUI(() =>
      {
          MApplication.Instance.WebViewPlayAudio("/sound/scan.wav");
          // The suffix is appended for display only when the scan does not already contain it.
          MApplication.Instance.WebViewShowAlert("Info", "SCANNER:" + (scan.IndexOf(this.ScanSuffix) < 0 ? scan + this.ScanSuffix : scan), 2000);
      }, null)), this.ScanPrefix, this.ScanSuffix);
      return EventResult.Canceled();
   }

   private EventResult barcode(MEvent ev)
   {
      // The feedback message shows the raw scan, while the log line below uses the suffix-appended
      // form.
      MApplication.Instance.Platform.ContinuousBarcodeScan(new Action<string, IBarCodeFeedback>((scan, feedback) => MApplication.Instance.PostponeExecuteInUI(() =>
      {
          // With suffix "#", scan "4711" logs "SCANNER:4711#". An empty suffix gives IndexOf 0, so
          // nothing is appended.
          Logger.info("SCANNER:" + (scan.IndexOf(this.ScanSuffix) < 0 ? scan + this.ScanSuffix : scan));
          feedback.PlayFound();
          feedback.ShowMessage("Read: " + scan);
      }, null)), 2000, this.ScanPrefix, this.ScanSuffix);
      return EventResult.Canceled();
   }

    /// <summary>
    /// Nothing is added here, so the three test commands are not put on any screen menu by this
    /// method.
    /// </summary>
    public override void AssignMenuCommands(XScreen xcs)
    {
    }
  }
}
