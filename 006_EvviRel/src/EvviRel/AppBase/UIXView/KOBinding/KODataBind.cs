/*
 * Collects binding items keyed by name and renders them as one HTML data-bind attribute. Callers
 * chain the Add methods, each of which returns this same instance. Single-value helpers store a
 * new item under its key. The style, css, class, attr, event and bindmode helpers instead find one
 * shared container item by key and add entries to it. Renderer and Render join the items' text
 * with commas inside data-bind="...", and return an empty string when nothing is left to render.
 */
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace EvviRel.AppBase.UIXView.KOBinding;


public class KODataBind
{
	private const string DataBindString = "data-bind";


	/// <summary>
	/// Keyed by each item's own Key, so the binding holds at most one item per key.
	/// </summary>
	public Dictionary<string, KOItem> Items { get; set; } = new Dictionary<string, KOItem>();

	public override string ToString()
	{
		return this.Renderer();
	}

	public virtual KODataBind AddKoItem(KOItem item)
	{
		// An existing key is overwritten rather than passed to Dictionary.Add, which would throw
		// on a duplicate. A second AddText therefore replaces the first text binding.
		if (this.Items.ContainsKey(item.Key))
		{
			this.Items[item.Key] = item;
		}
		else
		{
			this.Items.Add(item.Key, item);
		}
		return this;
	}

	public virtual KOItem GetKOItem(string key)
	{
		KOItem koitem;
		// TryGetValue leaves koitem null when the key is absent, so callers get null instead of an
		// exception.
		this.Items.TryGetValue(key, out koitem);
		return koitem;
	}

	public string Renderer()
	{
		string result;
		if (!this.Items.Any<KeyValuePair<string, KOItem>>())
		{
			result = "";
		}
		else
		{
			// string.Join calls ToString on each item. For example, items whose text is "a" and
			// "b" give data-bind="a, b".
			result = "data-bind=\"" + string.Join(", ", this.Items.Values) + "\"";
		}
		return result;
	}

	public string Render(Func<KOItem, bool> filter)
	{
		string result;
		if (!this.Items.Any<KeyValuePair<string, KOItem>>())
		{
			result = "";
		}
		else
		{
			// Where is lazy, so the filter runs once for the emptiness check and again during the
			// join.
			IEnumerable<KOItem> valuesFiltred = this.Items.Values.Where(filter);
			// When the filter rejects every item, an empty string is returned rather than an empty
			// data-bind="" attribute.
			if (valuesFiltred.IsNullOrEmpty())
			{
				result = "";
			}
			else
			{
				result = "data-bind=\"" + string.Join(", ", valuesFiltred) + "\"";
			}
		}
		return result;
	}

	public KODataBind AddValue(string property, KOBindmodeType bindmode = KOBindmodeType.twoway, KOValueUpdateType valueUpdate = KOValueUpdateType.input)
	{
		this.AddKoItem(new KOValue(property));
		// Passing none adds only the value and valueUpdate items, with no bindmode item.
		if (bindmode != KOBindmodeType.none)
		{
			this.AddKoItem(new KOBindmode(bindmode));
		}
		this.AddKoItem(new KOValueUpdate(valueUpdate));
		return this;
	}

	public KODataBind AddInput(string property, KOBindmodeType bindmode = KOBindmodeType.twoway, KOValueUpdateType valueUpdate = KOValueUpdateType.input)
	{
		return this.AddValue(property, bindmode, valueUpdate);
	}

	public KODataBind AddText(string property)
	{
		this.AddKoItem(new KOText(property));
		return this;
	}

	public KODataBind AddText<TRoot>(Expression<Func<TRoot, object>> pathExpression)
	{
		return this.AddText(KOHelpers.NameOf<TRoot>(pathExpression));
	}

	public KODataBind AddStyle(KOStyleProperty property, string value)
	{
		// Reusing the item found under "style" lets repeated AddStyle calls gather their entries
		// in one style binding. A new item is created only when none exists or the stored one is
		// not a KOStyle.
		KOStyle kostyle = this.GetKOItem("style") as KOStyle;
		if (kostyle == null)
		{
			kostyle = new KOStyle();
			this.AddKoItem(kostyle);
		}
		kostyle.Add(property, value);
		return this;
	}

	public KODataBind AddCSS(string cssClassName, string value)
	{
		KOCss kocss = this.GetKOItem("css") as KOCss;
		if (kocss == null)
		{
			kocss = new KOCss();
			this.AddKoItem(kocss);
		}
		kocss.Add(cssClassName, value);
		return this;
	}

	public KODataBind AddCssCritical(string condition)
	{
		// Maps the critical element state to its CSS class name and toggles that class by the
		// given condition.
		return this.AddCSS(ElementState.CSS(ElementStatesEnum.critical), condition);
	}

	public KODataBind AddClass(string value)
	{
		KOClass koclass = this.GetKOItem("class") as KOClass;
		if (koclass == null)
		{
			koclass = new KOClass();
			this.AddKoItem(koclass);
		}
		koclass.Add(value);
		return this;
	}

	public KODataBind AddAttr(string property, string value)
	{
		KOAttr koattr = this.GetKOItem("attr") as KOAttr;
		if (koattr == null)
		{
			koattr = new KOAttr();
			this.AddKoItem(koattr);
		}
		koattr.Add(property, value);
		return this;
	}

	public KODataBind AddEvent(KOEventType property, string value)
	{
		KOEvent koevent = this.GetKOItem("event") as KOEvent;
		if (koevent == null)
		{
			koevent = new KOEvent();
			this.AddKoItem(koevent);
		}
		koevent.Add(property, value);
		return this;
	}

	public KODataBind AddVisible(string property)
	{
		this.AddKoItem(new KOVisible(property));
		return this;
	}

	public KODataBind AddHidden(string property)
	{
		this.AddKoItem(new KOHidden(property));
		return this;
	}

	public KODataBind AddHidden<TRoot>(Expression<Func<TRoot, object>> pathExpression)
	{
		this.AddHidden(KOHelpers.NameOf<TRoot>(pathExpression));
		return this;
	}

	public KODataBind AddBindmode<TRoot>(Expression<Func<TRoot, object>> pathExpression, KOBindmodeType mode = KOBindmodeType.twoway, bool valueAsUI = true)
	{
		return this.AddBindmode(KOHelpers.NameOf<TRoot>(pathExpression), mode, valueAsUI);
	}

	/// <summary>
	/// Unlike AddValue, which adds a new KOBindmode item for the mode, this adds per-property
	/// entries to the shared item found under "bindmode".
	/// </summary>
	public KODataBind AddBindmode(string property, KOBindmodeType mode, bool valueAsUI = true)
	{
		KOBindmode kobindmode = this.GetKOItem("bindmode") as KOBindmode;
		if (kobindmode == null)
		{
			kobindmode = new KOBindmode();
			this.AddKoItem(kobindmode);
		}
		kobindmode.Add(property, mode, valueAsUI);
		return this;
	}

	public KODataBind AddStopBubble(bool value = true)
	{
		this.AddKoItem(new KOStopBubble(value));
		return this;
	}

	public KODataBind AddCaptureEvent(CaptureEventType ev, string property)
	{
		this.AddKoItem(new KOCaptureEvent(ev, property));
		return this;
	}

	public KODataBind AddMarkingClick(string property)
	{
		this.AddKoItem(new KOMarkingClick(property));
		return this;
	}

	public KODataBind AddCommand(string property, string onPreClick = null, string onPostClick = null)
	{
		// Pre- and post-click handlers stay null unless they are supplied.
		this.AddKoItem(new KOCommand(property)
		{
			OnMenuCommandClickedPre = onPreClick,
			OnMenuCommandClickedPost = onPostClick
		});
		return this;
	}

	public KODataBind AddCommand<TRoot>(Expression<Func<TRoot, object>> pathExpression, string onPreClick = null, string onPostClick = null)
	{
		return this.AddCommand(KOHelpers.NameOf<TRoot>(pathExpression), onPreClick, onPostClick);
	}

	public KODataBind AddClick(string property)
	{
		this.AddKoItem(new KOClick(property));
		return this;
	}

	public KODataBind AddClickFunction(string property)
	{
		this.AddKoItem(new KOclickFunction(property));
		return this;
	}

	public KODataBind AddReadOnly(string condition)
	{
		// Read-only is expressed as a css class toggled by the condition, not as an attribute.
		return this.AddCSS("readonly", condition);
	}

	public KODataBind AddDisable(string condition)
	{
		return this.AddCSS(KODisable.DisableClass, condition);
	}

	public KODataBind AddDisable<TRoot>(Expression<Func<TRoot, object>> pathExpression)
	{
		// This uses KoUnwrap, not NameOf as the other lambda overloads do, to turn the path into
		// the condition string.
		return this.AddDisable(KOHelpers.KoUnwrap<TRoot>(pathExpression));
	}

	public KODataBind AddChecked(string property, KOBindmodeType bindmode = KOBindmodeType.none)
	{
		this.AddKoItem(new KOChecked(property));
		// Checked and Options default to no bindmode, while AddValue defaults to twoway.
		if (bindmode != KOBindmodeType.none)
		{
			this.AddKoItem(new KOBindmode(bindmode));
		}
		return this;
	}

	public KODataBind AddOptions(string optionsProperty, string optionsValue, string optionsText, string optionsCaption = null, KOBindmodeType bindmode = KOBindmodeType.none)
	{
		this.AddKoItem(new KOOptions(optionsProperty, optionsValue, optionsText, optionsCaption));
		if (bindmode != KOBindmodeType.none)
		{
			this.AddKoItem(new KOBindmode(bindmode));
		}
		return this;
	}

}
