/*
 * Wraps one form screen as a bindable view model that holds the screen's plain fields and tables,
 * keeps a merged, sorted FieldRows list for simple and grid layouts, and forwards several
 * properties to the underlying IFormScreen. The constructor attaches every field and table to this
 * screen, hooks table and row collection changes so new table rows get their init script, and
 * subscribes to field property changes. Once InitializeJavaScriptEngine has created the form
 * context, field value changes and button clicks run the field's OnChange script. Submit, Abort
 * and Reset pass through to the fields and tables, and field Validated changes roll up into the
 * screen's Validated flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Form;
using MOT.Extensions;
using MOT.ViewModel.Forms.Script;
using Jint;
using System.Collections.Specialized;
using Newtonsoft.Json;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Forms.Components
{
	public partial class UIScreen : BindableBase
	{
		/// <summary>
		/// Holds the plain fields; tables are kept apart in _Tables and only merged with these in
		/// FieldRows.
		/// </summary>
		private ObservableRangeCollection<UIFieldBase> _Fields;
		private readonly ObservableRangeCollection<UITable> _Tables;

		private int _id;

		/// <summary>
		/// Rebuilt by UpdateFieldRow only for SIMPLE or GRID layouts; for any other layout it stays
		/// empty.
		/// </summary>
		public List<UIFieldBase> FieldRows { get; private set; }

		protected FormContext formContext;

		public readonly int? FormId;
		public readonly long VersionId;

		[JsonIgnore]
		public readonly UIForm UIForm;

		protected IFormScreen Screen;

		public ObservableRangeCollection<UIFieldBase> Fields
		{
			get { return _Fields; }
			set { _Fields = value; } //Needed for JsonSerialization.
		}

		public ObservableRangeCollection<UITable> Tables { get { return _Tables; } }

		private string _name;
		private string _title;
		private string _description;

		/// <summary>
		/// Only serialize this field when not in GridLayout
		/// This is to avoid overwriting this field when it is updated in the UI.
		/// </summary>
		/// <returns>False if screen has GridLayout</returns>
		public virtual bool ShouldSerializeFields()
		{
			return !MLApplication.MLInstance.FormManager.AllowGridLayout;
		}

		public virtual bool ShouldSerializeFieldRows()
		{
			return true;
		}

		public int Id
		{
			get { return _id; }
			set { this.SetProperty(ref _id, value); }
		}
		public string Name
		{
			get { return _name; }
			set { this.SetProperty(ref _name, value); }
		}

		public string Title
		{
			get
			{
				// Takes a localized title from the form when one matches and otherwise falls back
				// to the stored _title.
				if (UIForm?.FormCtx?.Form != null)
				{
					if (UIForm?.FormCtx?.FormNLSLanguage != null && UIForm.FormCtx.Form.Localizations != null)
					{
						// The key joins language, country and screen name with underscores, e.g.
						// language "de", country "CH" and screen "Main" give "de_CH_Main".
						if (UIForm.FormCtx.Form.Localizations.TryGetValue(string.Join("_",UIForm.FormCtx.FormNLSLanguage, MApplication.Instance.Nls.Country, this.Screen.Name), out MFormLocalization loc))
						{
							return loc.Translation;
						}
					}
				}

				return _title;
			}
			set { this.SetProperty(ref _title, value); }
		}

		private bool _Collapsed;
		public bool Collapsed
		{
			get { return _Collapsed; }
			set
			{
				// Unlike the other setters this raises PropertyChanged even when the value is
				// unchanged.
				_Collapsed = value;
				base.OnPropertyChanged(nameof(Collapsed));
			}
		}

		public string Description
		{
			get { return _description; }
			set { this.SetProperty(ref _description, value); }
		}

		public bool Hidden
		{
			get { return Screen.Hidden; }
			set
			{
				// The value lives on the IFormScreen, so the getter and IsEmptyOrAllHiddenFields
				// read the same state.
				Screen.Hidden = value;
				OnPropertyChanged(nameof(Hidden));
				// Raised on the UI thread so that weak-event listeners can re-evaluate visibility
				// after the change.
				MApplication.Instance.ExecuteInUI(() =>
				{
					SmartWeakEventUIHandler.Instance.NotifyAll(true);
				});
			}
		}

		public bool Empty
		{
			get
			{
				return IsEmptyOrAllHiddenFields();
			}
		}

		private bool _validated = true;
		public bool Validated
		{
			get { return _validated; }
			set { this.SetProperty(ref _validated, value); }
		}

		public bool SimpleLayout
		{
			get { return Screen.LayoutType == "SIMPLE"; }
		}

		public bool GridLayout
		{
			get { return Screen.LayoutType == "GRID";	}
		}

		public string GridTemplateColumns
		{
			get { return Screen.GridTemplateColumns; }
			set
			{
				Screen.GridTemplateColumns = value;
				OnPropertyChanged(nameof(GridTemplateColumns));
			}
		}

		public UIScreen(UIForm uiForm, int? formId, long versionId, IFormScreen screen, IEnumerable<UIFieldBase> fields = null, IEnumerable<UITable> tables = null)
		{
			UIForm = uiForm;
			FormId = formId;
			VersionId = versionId;
			Screen = screen;
			Log.Logger.info("\t Form screen: " + screen.Title);
			// A null fields argument yields an empty collection, so the later loops need no null
			// checks.
			_Fields = new ObservableRangeCollection<UIFieldBase>(fields.OrEmptyIfNull());
			_Tables = new ObservableRangeCollection<UITable>(tables ?? Enumerable.Empty<UITable>());
			FieldRows = new List<UIFieldBase>();

			// Fields and tables must point back to this screen before FieldRows is built and
			// before scripts run against them.
			foreach (var f in _Fields)
			{
				f.Screen = this;
			}

			foreach (var t in _Tables)
			{
				t.Screen = this;
			}

			// Adding or removing tables rebuilds FieldRows through the same handler used for
			// fields.
			_Tables.CollectionChanged += Fields_CollectionChanged;
			foreach (var t in _Tables)
			{
				// Only tables present at construction get their Rows hooked; tables added later
				// are not hooked here.
				t.Rows.CollectionChanged += TableRows_CollectionChanged;
			}

			this.Name = screen.Name;
			this.Title = screen.Title;
			this.Id = screen.Id;
			// A null ExpanderOpen counts as open, so the screen starts expanded.
			Collapsed = !(screen.ExpanderOpen ?? true);

			this.UpdateFieldRow();

			// Subscribed after UpdateFieldRow, so the initial build raises no script or validation
			// work.
			foreach (var f in this._Fields)
				f.PropertyChanged += this.OnUiFieldPropertyChanged;
		}


		~UIScreen()
		{
			Dispose(false);
		}


		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (_Fields != null)
			{
				_Fields.CollectionChanged -= Fields_CollectionChanged;
			}

			if (_Tables != null)
			{
				_Tables.CollectionChanged -= Fields_CollectionChanged;
			}

			foreach (var table in _Tables.OrEmptyIfNull())
			{
				table.Rows.CollectionChanged -= TableRows_CollectionChanged;
			}
		}

		private void Fields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Runs before the new-item check, so removals and resets also refresh FieldRows.
			UpdateFieldRow();

			if (e.NewItems == null)
			{
				return;
			}

			foreach (var newItem in e.NewItems)
			{
				var tableRow = newItem as UITableRow;
				if (tableRow == null)
				{
					continue;
				}

				//Initialze tables and their rows with their respective scripts.
				if (tableRow.JustAdded)
				{
					var mTable = tableRow.UITable.Field as MFormTable;
					var script = mTable?.OnNewRowInitScript;

					if (!string.IsNullOrEmpty(script))
					{
						tableRow.UITable.Form.FormCtx.js.ExecuteTableNewRowInitScript(tableRow.UITable, tableRow, script, isolate: true);
						// JustAdded is cleared only when a script actually ran, so a row without a
						// script keeps its flag.
						tableRow.JustAdded = false;
					}
				}
			}
		}

		private void TableRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems == null)
			{
				return;
			}

			foreach (object newItem in e.NewItems)
			{
				var tableRow = newItem as UITableRow;
				if (tableRow == null)
				{
					continue;
				}

				//Initialze tables and their rows with their respective scripts.
				var mTable = tableRow.UITable.Field as MFormTable;
				var script = mTable?.OnNewRowInitScript;

				if (!string.IsNullOrEmpty(script))
				{
					// Unlike Fields_CollectionChanged, every new row runs the script here,
					// whatever its JustAdded flag.
					tableRow.UITable.Form.FormCtx.js.ExecuteTableNewRowInitScript(tableRow.UITable, tableRow, script, isolate: true);
				}
			}
		}

		private void UpdateFieldRow()
		{
			// For other layout types FieldRows is left untouched, yet the change notification
			// below is still raised.
			if (SimpleLayout || GridLayout)
			{ 
				FieldRows.Clear();

				List<UIFieldBase> tmpFields = new List<UIFieldBase>();
				tmpFields.AddRange(_Fields.ToList());
				tmpFields.AddRange(_Tables.ToList());

				foreach (var tmpField in tmpFields)
				{
					tmpField.Screen = this; //Set the screen here to enable update whenever Hid'den' changes.
				}
				// OrderBy is stable, so on equal SortSeq a field stays ahead of a table.
				FieldRows.AddRange(tmpFields.OrEmptyIfNull().OrderBy(o => o.SortSeq).ToList());
			}
			OnPropertyChanged(nameof(FieldRows));
		}

		public void Validate()
		{
			foreach (var f in _Fields)
			{
				// Hidden fields never fail the screen, and tables are not checked here at all.
				if (f.Hidden == false && f.Validated == false)
				{
					Validated = false;
					return;
				}
			}
			Validated = true;
		}

		public bool SubmitFields()
		{
			// The non-short-circuit | makes tables submit even when fields already returned true.
			return SubmitFormFields() | SubmiTables();
		}

		protected bool SubmitFormFields()
		{
			var dirty = _Fields.Where(f => f.Dirty).ToArray();
			if (!dirty.Any())
				return false;

			foreach (var f in dirty)
				f.Submit();

			return true;
		}

		protected bool SubmiTables()
		{
			if (_Tables == null)
				return false;

			//Get all tables that has at least 1 rows which "Dirty".
			if (_Tables.FirstOrDefault(t => t.Rows.OrEmptyIfNull().FirstOrDefault(r => r.Dirty) != null) == null)
				return false;

			// Set for any table, but the loop keeps going so every table is still submitted.
			bool? ColumnsUniqueFailed = false;
			foreach (var t in _Tables)
			{
				// Once any row is dirty, every table is submitted, including those without dirty
				// rows.
				t.Submit();

				if (t.ColumnsUniqueFailed != null
					&& t.ColumnsUniqueFailed.Any())
				{
					ColumnsUniqueFailed = true;
				}
			}

			// A uniqueness failure in any table makes the result false even though all tables were
			// submitted.
			if (ColumnsUniqueFailed == true)
				return false;

			return true;
		}

		public void Abort()
		{
			foreach (var f in _Fields.Where(f => f.Dirty).ToArray())
				f.Abort();
		}

		public void Reset()
		{
			if (_Fields != null)
			{
				foreach (var f in _Fields)
					f.Reset();
			}

			if (_Tables != null)
			{
				foreach (var t in _Tables)
					t.Reset();
			}

			// Called after the resets so that FieldRows reflects the restored fields and tables.
			UpdateFieldRow();
		}

		public void InitializeJavaScriptEngine(Engine engine)
		{
			formContext = FormContext.New(null);
		}
		private void OnUiFieldPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// OnChange scripts run only after InitializeJavaScriptEngine has set formContext;
			// before that, value changes are ignored.
			if (formContext != null && propertyChangedEventArgs.PropertyName == "Value")
			{
				var uiField = sender as UIFieldBase;

				var script = uiField?.GetScript("OnChange");
				if (script != null)
				{
					formContext.js.ExecuteFieldBaseScript(uiField.Field, script, uiField.Value, new FieldJsAdapter(uiField), true);
				}
			}

			if(propertyChangedEventArgs.PropertyName == "Validated")
			{
				// Any field's Validated change re-evaluates the whole screen, not just that field.
				Validate();
			}
		}

		/// <summary>
		/// Open an URL. An URL starting with "I:" is shown in an internal web view,
		/// any other URL is opened in the browser.
		/// </summary>
		/// <param name="url"></param>
		public void OpenUrl(string url)
		{
			//Check if internal
			if (url.StartsWith("I:"))
			{
				XScreen wwwWebBrowser = MApplication.Instance.Platform.CreatePureWebViewScreen(url);
				XApplication.Instance.NavigateTo(wwwWebBrowser, EvviRel.AppBase.Gui.NavigationType.Back);
			}
			else
			{
				MApplication.Instance.Platform.OpenUrlInBrowser(url);
			}
		}

		public void ButtonClicked(string fieldName)
		{
			// SingleOrDefault throws if two fields share the name; a missing name just returns.
			var btn = _Fields?.SingleOrDefault(f => f.Field.FieldName == fieldName);
			if (btn == null)
			{
				return;
			}

			var script = btn?.GetScript("OnChange");
			if (string.IsNullOrEmpty(script))
				return;

			// Needs formContext from InitializeJavaScriptEngine, since it is used here without a
			// null check.
			formContext.js.ExecuteFieldBaseScript(btn.Field, script, btn.Value, new FieldJsAdapter(btn), true);
		}

		public bool IsEmptyOrAllHiddenFields()
		{
			// Delegates to the IFormScreen, so the result does not depend on this view model's
			// _Fields or _Tables.
			return Screen.ScreenIsEmptyOrAllHiddenFields();
		}

		public void SetVisible(bool visible)
		{
			// Goes through the Hidden setter, so the screen state and UI notifications are updated
			// the same way.
			Hidden = !visible;
		}
	}
}
