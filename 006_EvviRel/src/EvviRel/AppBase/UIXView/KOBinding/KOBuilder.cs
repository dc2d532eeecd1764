/*
 * Creates binding descriptions for UI elements. Each static method returns a new KODataBind
 * holding one main KO item (text, value, css, click, foreach and so on). Many methods may then add
 * a bindmode item, and input-style methods always end with a value-update item. Most builders come
 * in pairs: the generic overload turns a lambda over TRoot into a property path with
 * KOHelpers.NameOf and calls the string overload, which does the building. Several methods build
 * on others (Input on Value, Select on Input plus AddOptions, the Css shortcuts on Css), so
 * changing a base method changes its callers too. No state is kept between calls.
 */
using System;
using System.Linq.Expressions;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using Newtonsoft.Json.Linq;

namespace EvviRel.AppBase.UIXView.KOBinding
{
	public static class KOBuilder
	{

		/// <summary>
		/// Converts the lambda into a property path string with KOHelpers.NameOf and hands it to
		/// the string overload.
		/// </summary>
		public static KODataBind Bindmode<TRoot>(Expression<Func<TRoot, object>> pathExpression,KOBindmodeType mode)
		{
			return Bindmode(KOHelpers.NameOf(pathExpression), mode);
		}

		/// <summary>
		/// Builds a bindmode item keyed by one property and returns it as the only item. Add is
		/// called with true as its third argument, the same flag MenuCommand passes to AddBindmode.
		/// </summary>
		public static KODataBind Bindmode(string property, KOBindmodeType mode)
		{
			var bindmodeItem = new KOBindmode();
			bindmodeItem.Add(property, mode, true);
			return new KODataBind().AddKoItem(bindmodeItem);
		}

		/// <summary>
		/// A bindmode with no property name: the mode goes straight to the KOBindmode constructor.
		/// </summary>
		public static KODataBind Bindmode(KOBindmodeType bindmode)
		{
			return new KODataBind().AddKoItem(new KOBindmode(bindmode));
		}


		public static KODataBind Style<TRoot>(KOStyleProperty property, Expression<Func<TRoot, object>> pathExpression, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			return Style(property, KOHelpers.NameOf(pathExpression), bindmode);
		}

		/// <summary>
		/// value is the path or expression bound to the style property. A bindmode item is appended
		/// only when the mode is not none, a pattern most builders below repeat.
		/// </summary>
		public static KODataBind Style(KOStyleProperty property, string value, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			var ret = new KODataBind().AddKoItem(new KOStyle(property, value));
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));
			return ret;
		}

		/// <summary>
		/// The three state shortcuts take the class name from ElementState.CSS for a fixed state
		/// and never add a bindmode.
		/// </summary>
		public static KODataBind CssCritical(string condition)
		{
			return Css(ElementState.CSS(ElementStatesEnum.critical), condition, KOBindmodeType.none);
		}

		public static KODataBind CssWarning(string condition)
		{
			return Css(ElementState.CSS(ElementStatesEnum.warning), condition, KOBindmodeType.none);
		}

		public static KODataBind CssSuccess(string condition)
		{
			return Css(ElementState.CSS(ElementStatesEnum.success), condition, KOBindmodeType.none);
		}

		/// <summary>
		/// The class named className is tied to condition, which is passed through unchanged.
		/// </summary>
		public static KODataBind Css(string className, string condition, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			var ret = new KODataBind().AddKoItem(new KOCss(className,condition));
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));
			return ret;
		}


		/// <summary>
		/// Attributes go through KODataBind.AddAttr rather than a KO item object, though a bindmode
		/// item is still added the usual way.
		/// </summary>
		public static KODataBind Attr(string property, string value, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			var ret = new KODataBind().AddAttr(property, value);
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));
			return ret;
		}


		public static KODataBind Html(string property, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			var ret = new KODataBind();
			var koitem = new KOHtml(property);
			ret.AddKoItem(koitem);
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));

			return ret;
		}
		public static KODataBind Html<TRoot>(Expression<Func<TRoot, object>> pathExpression, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			return Html(KOHelpers.NameOf(pathExpression), bindmode);
		}


		/// <summary>
		/// With fillIfEmpty true, "&amp;nbsp;" becomes the default text, so an empty value still
		/// renders a non-breaking space. With false, null is passed, which means no default.
		/// </summary>
		public static KODataBind Text<TRoot>(Expression<Func<TRoot, object>> pathExpression, bool fillIfEmpty, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			return Text(KOHelpers.NameOf(pathExpression), bindmode, fillIfEmpty ? "&nbsp;" : null);
		}
		public static KODataBind Text<TRoot>(Expression<Func<TRoot, object>> pathExpression, string defaultValue = null, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			return Text(KOHelpers.NameOf(pathExpression), bindmode, defaultValue);
		}
		/// <summary>
		/// The argument order here is bindmode then defaultValue, the reverse of the generic
		/// overloads, so positional calls must follow it.
		/// </summary>
		public static KODataBind Text(string property, KOBindmodeType bindmode = KOBindmodeType.none, string defaultValue= null)
		{

			// Any non-null default, including an empty string, wraps the property with
			// KOHelpers.FillIfEmptyTxt. Only null skips the wrapping.
			if (defaultValue != null) { 
				var p = KOHelpers.FillIfEmptyTxt(property, defaultValue);
				// If the wrapper yields null, an empty path is bound instead of null.
				if (p == null) p = "";
				// Both arguments are given, so overload resolution picks the two-parameter Text
				// below over this one with its omitted optional argument. The call therefore does
				// not recurse.
				return Text(p, bindmode);
			}
			return Text(property, bindmode);
		}






		/// <summary>
		/// The base text builder: a KOText item, then a bindmode item only when the mode is not
		/// none.
		/// </summary>
		public static KODataBind Text(string property, KOBindmodeType bindmode)
		{
			var ret = new KODataBind();
			var koitem = new KOText(property);
			ret.AddKoItem(koitem);
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));

			return  ret;
		}


		/// <summary>
		/// Value defaults to two-way binding with input updates, unlike most builders here, which
		/// default to none.
		/// </summary>
		public static KODataBind Value<TRoot>(Expression<Func<TRoot, object>> pathExpression, KOBindmodeType bindmode = KOBindmodeType.twoway, KOValueUpdateType valueUpdate = KOValueUpdateType.input)
		{
			return Value(KOHelpers.NameOf(pathExpression), bindmode, valueUpdate);
		}
		public static KODataBind Value(string property, KOBindmodeType bindmode = KOBindmodeType.twoway, KOValueUpdateType valueUpdate = KOValueUpdateType.input)
		{
			var ret = new KODataBind();
			var koitem = new KOValue(property);
			ret.AddKoItem(koitem);
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));
			// The value-update item is added every time, even when the bindmode is none. The item
			// order is value, bindmode, value update.
			ret.AddKoItem(new KOValueUpdate(valueUpdate));
			return ret;
		}


		public static KODataBind CopyText(string property)
		{
			var ret = new KODataBind();
			var koitem = new KOCopyText(property);
			ret.AddKoItem(koitem);
			return ret;
		}


		public static KODataBind TextInput(string property, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			var ret = new KODataBind();
			var koitem = new KOTextInput(property);
			ret.AddKoItem(koitem);
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));

			return ret;
		}



		public static KODataBind TextInput<TRoot>(Expression<Func<TRoot, object>> pathExpression, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			return TextInput(KOHelpers.NameOf(pathExpression), bindmode);
		}


		/// <summary>
		/// CheckedValue defaults to bindmode none and adds no value-update item, unlike Checked
		/// below.
		/// </summary>
		public static KODataBind CheckedValue(string property, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			var ret = new KODataBind();
			var koitem = new KOCheckedValue(property);
			ret.AddKoItem(koitem);
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));

			return ret;
		}

		public static KODataBind CheckedValue<TRoot>(Expression<Func<TRoot, object>> pathExpression, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			return CheckedValue(KOHelpers.NameOf(pathExpression), bindmode);
		}



		/// <summary>
		/// Has the same shape as Value: a checked item, an optional bindmode, then a value-update
		/// item that is always added.
		/// </summary>
		public static KODataBind Checked(string property, KOBindmodeType bindmode = KOBindmodeType.twoway, KOValueUpdateType valueUpdate = KOValueUpdateType.input)
		{
			var ret = new KODataBind();
			var koitem = new KOChecked(property);
			ret.AddKoItem(koitem);
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));
			ret.AddKoItem(new KOValueUpdate(valueUpdate));
			return ret;
		}

		public static KODataBind Checked<TRoot>(Expression<Func<TRoot, object>> pathExpression, KOBindmodeType bindmode = KOBindmodeType.twoway, KOValueUpdateType valueUpdate = KOValueUpdateType.input)
		{
			return Checked(KOHelpers.NameOf(pathExpression), bindmode, valueUpdate);
		}

		/// <summary>
		/// The event type and handler property go into one item, with no bindmode.
		/// </summary>
		public static KODataBind CaptureEvent(CaptureEventType ev, string property)
		{
			return new KODataBind() .AddKoItem(new KOCaptureEvent(ev, property));
		}

		public static KODataBind CopyText<TRoot>(Expression<Func<TRoot, object>> pathExpression)
		{
			return CopyText(KOHelpers.NameOf(pathExpression));
		}
		/// <summary>
		/// The selected property gets a two-way Input binding with input updates. The bindmode
		/// parameter goes only to AddOptions, not to that value binding.
		/// </summary>
		public static KODataBind Select(string selectedProperty, string optionsProperty, string optionsValue = null, string optionsText = null, string optionsCaption = null,
										KOBindmodeType bindmode = KOBindmodeType.none)
		{
			return Input(selectedProperty).AddOptions(optionsProperty, optionsValue, optionsText, optionsCaption, bindmode);
		}
		/// <summary>
		/// Fixes the option value and text fields to "VALUE" and "LABEL" and passes no caption.
		/// </summary>
		public static KODataBind LOVSelect<TRoot>(Expression<Func<TRoot, object>> selectedExpression, Expression<Func<TRoot, object>> optionsExpression)
		{
			return Select(KOHelpers.NameOf(selectedExpression), KOHelpers.NameOf(optionsExpression),"VALUE", "LABEL", null);
		}

		/// <summary>
		/// code and text become optionsValue and optionsText. The caption stays null and the
		/// options bindmode stays none.
		/// </summary>
		public static KODataBind Select<TRoot>(Expression<Func<TRoot, object>> selectedExpression, Expression<Func<TRoot, object>> optionsExpression, string code = null,string text = null )
		{
			return Select(KOHelpers.NameOf(selectedExpression), KOHelpers.NameOf(optionsExpression), code, text);
		}

		/// <summary>
		/// The option value and text fields are named by lambdas over the list item type TLOVItem,
		/// and the options always get a two-way bindmode.
		/// </summary>
		public static KODataBind Select<TRoot,TLOVItem>(	Expression<Func<TRoot, object>> selectedExpression, 
														Expression<Func<TRoot, object>> lovExpression,
														Expression<Func<TLOVItem, object>> optionsValueExpression,
														Expression<Func<TLOVItem, object>> optionsTextExpression,
														string optionCaption = null
														)
		{
			return Input(KOHelpers.NameOf(selectedExpression))
				.AddOptions(KOHelpers.NameOf(lovExpression),
							KOHelpers.NameOf(optionsValueExpression),
							KOHelpers.NameOf(optionsTextExpression),
							optionCaption,
							KOBindmodeType.twoway);
		}



		/// <summary>
		/// Input is a plain alias for Value, with the same defaults.
		/// </summary>
		public static KODataBind Input<TRoot>(Expression<Func<TRoot, object>> pathExpression, KOBindmodeType bindmode = KOBindmodeType.twoway, KOValueUpdateType valueUpdate = KOValueUpdateType.input)
		{
			return Value(KOHelpers.NameOf(pathExpression), bindmode, valueUpdate);
		}
		public static KODataBind Input(string property, KOBindmodeType bindmode = KOBindmodeType.twoway, KOValueUpdateType valueUpdate = KOValueUpdateType.input)
		{
			return Value(property, bindmode, valueUpdate);
		}


		/// <summary>
		/// This generic overload defaults bindmode to none, while the string overload defaults to
		/// twoway. A call without a bindmode therefore gets a bindmode item only through the string
		/// form.
		/// </summary>
		public static KODataBind LoMobiscroll<TRoot>(Expression<Func<TRoot, object>> pathExpression, MobiscollConfig config, KOBindmodeType bindmode = KOBindmodeType.none, KOValueUpdateType valueUpdate = KOValueUpdateType.input )
		{
			return LoMobiscroll(KOHelpers.NameOf(pathExpression), config, bindmode, valueUpdate);
		}

		public static KODataBind LoMobiscroll(string property, MobiscollConfig config, KOBindmodeType bindmode = KOBindmodeType.twoway, KOValueUpdateType valueUpdate = KOValueUpdateType.input )
		{
			var ret = new KODataBind();
			var item = new KOLoMobiscroll(property, config);
			ret.AddKoItem(item);
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));
			// As with Value, the value-update item is added even when no bindmode item is.
			ret.AddKoItem(new KOValueUpdate(valueUpdate));
			return ret;
		}





		public static KODataBind Click(string property)
		{
			return new KODataBind()
				.AddKoItem(new KOClick(property));
		}
		public static KODataBind Click<TRoot>(Expression<Func<TRoot, object>> pathExpression)
		{
			return Click(KOHelpers.NameOf(pathExpression));
		}
		/// <summary>
		/// Disable and ReadOnly use dedicated KODataBind methods instead of KO item objects.
		/// </summary>
		public static KODataBind Disable(string property)
		{
			return new KODataBind()
				.AddDisable(property);
		}

		public static KODataBind ReadOnly(string property)
		{
			return new KODataBind()
				.AddReadOnly(property);
		}
		public static KODataBind ClickFunction(string property)
		{
			return new KODataBind()
				.AddKoItem(new KOclickFunction(property));
		}


		public static KODataBind MarkingClick(string property)
		{
			return new KODataBind()
				.AddKoItem(new KOMarkingClick(property));
		}
		public static KODataBind MarkingClick<TRoot>(Expression<Func<TRoot, object>> pathExpression)
		{
			return MarkingClick(KOHelpers.NameOf(pathExpression));
		}


		public static KODataBind ArmedMarkingClick(string property)
		{
			return new KODataBind()
				.AddKoItem(new KOArmedMarkingClick(property));
		}

		public static KODataBind MarkingCommand<TRoot>(Expression<Func<TRoot, object>> pathExpression)
		{
			return MarkingCommand(KOHelpers.NameOf(pathExpression));
		}

		public static KODataBind MarkingCommand(string property)
		{

			return new KODataBind()
				.AddKoItem(new KOMarkingCommand(property));
		}

		public static KODataBind MarkingMenu(string property)
		{

			return new KODataBind()
				.AddKoItem(new KOMarkingMenuCommand(property));
		}


		public static KODataBind MarkingMenu<TRoot>(Expression<Func<TRoot, object>> pathExpression)
		{
			return MarkingMenu(KOHelpers.NameOf(pathExpression));
		}

		/// <summary>
		/// Starts from a Command binding, adds an "active" class tied to KOHelpers.Data("isOpen"),
		/// then adds two-way bindmodes for "act" and "category".
		/// </summary>
		public static KODataBind MenuCommand(string property, string onPreClick = null, string onPostClick = null)
		{
			var dbind = Command(property, onPreClick, onPostClick);
			dbind.AddKoItem(new KOCss("active", KOHelpers.Data("isOpen")));
			dbind.AddBindmode("act", KOBindmodeType.twoway, true)
				.AddBindmode("category", KOBindmodeType.twoway, true);

			return dbind;
		}

		public static KODataBind Command(string property, string onPreClick = null, string onPostClick = null)
		{


			// The pre- and post-click values are set through the initializer. When they are
			// omitted, null is assigned to them.
			return new KODataBind()
				.AddKoItem(new KOCommand(property)
				{
					OnMenuCommandClickedPre = onPreClick,
					OnMenuCommandClickedPost = onPostClick
				});
		}
		/// <summary>
		/// The generic Command passes no pre- or post-click values.
		/// </summary>
		public static KODataBind Command<TRoot>(Expression<Func<TRoot, object>> pathExpression)
		{
			return Command(KOHelpers.NameOf(pathExpression));
		}
		public static KODataBind ArmedCommand(string property)
		{
			return new KODataBind()
				.AddKoItem(new KOArmedCommand(property));
		}

		public static KODataBind Visible(string property)
		{
			return new KODataBind()
				.AddKoItem(new KOVisible(property));
		}

		/// <summary>
		/// Unlike most generic overloads, Visible and Hidden build the path with KOHelpers.KoUnwrap
		/// rather than NameOf.
		/// </summary>
		public static KODataBind Visible<TRoot>(Expression<Func<TRoot, object>> pathExpression)
		{
			return new KODataBind()
				.AddKoItem(new KOVisible(KOHelpers.KoUnwrap(pathExpression)));
		}

		/// <summary>
		/// Passes bindmode none, so the generic With never adds a bindmode item.
		/// </summary>
		public static KODataBind With<TRoot>(Expression<Func<TRoot, object>> pathExpression)
		{
			return With(KOHelpers.NameOf(pathExpression), KOBindmodeType.none);
		}
		public static KODataBind Hidden(string property)
		{
			return new KODataBind()
				.AddKoItem(new KOHidden(property));
		}

		public static KODataBind Hidden<TRoot>(Expression<Func<TRoot, object>> pathExpression)
		{
			return new KODataBind()
				.AddKoItem(new KOHidden(KOHelpers.KoUnwrap(pathExpression)));
		}

		public static KODataBind With(string property, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			var ret = new KODataBind();
			ret.AddKoItem(new KOWith(property));
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));

			return ret;
		}


		/// <summary>
		/// Binds the collection at property for repetition, with the usual optional bindmode.
		/// </summary>
		public static KODataBind Foreach(string property, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			var ret = new KODataBind();
			ret.AddKoItem(new KOForeach(property));
			if (bindmode != KOBindmodeType.none) ret.AddKoItem(new KOBindmode(bindmode));

			return ret;
		}


		public static KODataBind Foreach<TRoot>(Expression<Func<TRoot, object>> pathExpression, KOBindmodeType bindmode = KOBindmodeType.none)
		{
			return Foreach(KOHelpers.NameOf(pathExpression), bindmode);
		}

		/// <summary>
		/// suffix and search go to KOBarcode unchanged, and no bindmode is added.
		/// </summary>
		public static KODataBind Barcode(string property, string suffix, string search)
		{
			var ret = new KODataBind();
			ret.AddKoItem(new KOBarcode(property, suffix, search));
			return ret;
		}

	}
}
