/*
 * Dialog that lists the entries of a list of values, filters them by text and returns the chosen
 * code through Callback. Setting Filter refills List from the full original list by
 * case-insensitive substring match on Text, capped at 300 entries. OnSelected invokes the callback
 * and closes the dialog; Cancel closes it without invoking the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;

namespace MOT.ViewModel.Forms.Components.Utils {
	public class LovSearchDialog : XViewModel, IXDialogMenuCommandProvider {
		private readonly List<MLOVEntry> _originLov;
		private const int _maxElementInList = 300;
		private string _filter;

		public string Html => @"forms/LovSearch.html";
		public List<MLOVEntry> List { get; }
		public bool ShowCode { get; set; }
		public Action<string> Callback { get; }

		public string Filter {
			get => _filter;
			set {
				_filter = value;
				SetProperty(ref _filter, value);
				FilteringList();
			}
		}

		public string Title { get; set; }

		public LovSearchDialog(List<MLOVEntry> lov, Action<string> callback, string label = null) : base() {
			_originLov = lov;
			// Only the first 300 entries show until a filter is set; filtered results are capped
			// as well, but the search covers the whole original list.
			List = new List<MLOVEntry>(lov.Take(_maxElementInList));
			Callback = callback;
			MiCancel.Set(CancelPre);
			Title = MApplication.Translate("LovSearchDialog.Title", "Select Entry");
			if (!label.IsNullOrEmpty()) {
				Title += $" - {label}";
			}
		}

		/// <summary>
		/// Field initializers run before the constructor body, so MiCancel already exists when the
		/// constructor calls Set on it.
		/// </summary>
		private MMenuCommand MiCancel = new MMenuCommand(MApplication.GuiTranslate("Forms.Components.Utils.LovSearchDialog.Cancel", "Cancel"));

		EventResult CancelPre(MEvent ev) {
			XApplication.Instance.CloseDialog(this, false);
			return null;
		}

		private void FilteringList() {
			// The same List instance is cleared and refilled, and a change of List is then raised.
			// For example, the filter "ab" keeps entries whose text contains AB in any case, such
			// as Cable.
			List.Clear();
			if(Filter.IsNullOrEmpty()) {
				List.AddRange(_originLov.Take(_maxElementInList));
			}else {
				List.AddRange(_originLov.Where(l => l.Text.ToUpperInvariant().IndexOf(Filter.ToUpperInvariant()) >= 0).Take(_maxElementInList));
			}
			OnPropertyChanged(nameof(List));
		}

		public void OnSelected(string code) {
			// A null or empty code is logged and ignored, and the dialog stays open.
			if (code.IsNullOrEmpty()) {
				Logger.error($"{this}.OnSelected null code");
				return;
			}
			Logger.info($"{this}.OnSelected code: {code}");
			Callback?.Invoke(code);
			XApplication.Instance.CloseDialog(this, false);

		}

		public void AssignMenuCommands(XDialog xcs) {
			xcs.AddMenuElement(MiCancel);
		}
	}
}
