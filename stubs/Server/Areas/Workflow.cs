// Stand-in for the company's server (not part of the sources): the workflow area's synchronize keys
// and commands, over the tables of workflow.sql (and the task tables of tasks.sql): form and report
// templates, the P2C price list, and what the task's status changes, reports, workflow, trip home,
// offers and measurements send.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvveTra.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Template;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Sync.Request.Form;

namespace Server
{
	public static class Workflow
	{
		/// <summary>A form template of the store as the client's MForm: its screens, each with its fields in order.</summary>
		public static MForm Form(Store store, long templateId)
		{
			var template = store.Rows("select * from form_templates where template_id = @templateId", new { templateId }).SingleOrDefault();
			if (template == null)
				return null;
			var fields = store.Rows("select * from form_template_fields where template_id = @templateId order by screen_id, sort_seq", new { templateId });
			return new MForm
			{
				FormTemplateId = templateId,
				VersionId = (long)template["version_id"],
				FinalVersionId = (long)template["version_id"],
				Type = (string)template["form_type"],
				FormName = (string)template["form_name"],
				FormLabel = (string)template["form_label"],
				Description = (string)template["description"],
				Screens = fields.GroupBy(f => (long)f["screen_id"]).Select(screen => (IFormScreen)new MFormScreen((int)screen.Key, (string)screen.First()["screen_title"], "Screen" + screen.Key, null,
					screen.Select(f => (IFormField)new MFormField((int)(long)f["field_id"], (string)f["field_name"], (string)f["label"], (string)f["field_type"], null, null, null, null,
						f["default_value"], null, null, f["max_length"] == null ? (int?)null : (int)(long)f["max_length"], null, (long)f["mandatory"] != 0, false, false, false, false)
					{ SortSeq = (int)(long)f["sort_seq"], Writable = true }).ToList())).ToList()
			};
		}

		/// <summary>
		/// The templates of the asked form types that carry the "Mot template" flag, leaving out
		/// those whose version the client holds; ids that it asks for and the store lacks are
		/// answered as errors.
		/// </summary>
		[Sync("FORM_TEMPLATES")]
		private static MSyncResult FormTemplates(Call call, MSyncRequest request)
		{
			var asked = (MFormTemplatesRequest)request;
			var held = new HashSet<long>((asked.FormVersionIds ?? new List<long?>()).Where(v => v != null).Select(v => v.Value));
			var types = asked.FormTypes ?? new List<string>();
			var ids = (asked.FormTemplateIds ?? new List<long?>()).Where(i => i != null).Select(i => i.Value).ToList();
			var rows = call.Store.Rows("select template_id, version_id, form_type from form_templates where mot_template = 1 order by template_id");
			var templates = rows.Where(r => (types.Contains((string)r["form_type"]) || ids.Contains((long)r["template_id"])) && !held.Contains((long)r["version_id"]))
				.Select(r => new MFormTemplate { Form = Form(call.Store, (long)r["template_id"]) }).ToList();
			return new MFormTemplatesResponse
			{
				FormTemplates = templates,
				FormTemplateErrors = ids.Where(i => !rows.Any(r => (long)r["template_id"] == i)).Select(i => (long?)i).ToList(),
				LastSyncDate = DateTime.Now
			};
		}

		/// <summary>
		/// The P2C price list rows changed since the client's last sync (all of them on the first),
		/// one sync object a row holding the row's element; inactive rows go too, so that the
		/// client drops them.
		/// </summary>
		[Sync("WC-SE-P2CPRICELIST")]
		private static MSyncResult P2CPriceList(Call call, MSyncRequest request)
		{
			var rows = call.Store.Rows("select * from p2c_price_list where @since is null or changed > @since order by id", new { since = request.LastSyncDate });
			return new MSyncResult
			{
				SyncList = rows.Select(r => new MSyncObject
				{
					Id = (int)(long)r["id"],
					Key = "PRICELIST",
					Value = new List<MP2CPriceListElement> { PriceListElement(r) }
				}).ToList(),
				LastSyncDate = DateTime.Now
			};
		}

		private static MP2CPriceListElement PriceListElement(Dictionary<string, object> r)
		{
			return new MP2CPriceListElement
			{
				Id = (int)(long)r["id"],
				Model12NC = (string)r["model12nc"],
				Model = (string)r["model"],
				ProdFamily = (string)r["prod_family"],
				Color = (string)r["color"],
				Dimension = (string)r["dimension"],
				Norm = (string)r["norm"],
				Art = (string)r["art"],
				Price = (string)r["price"],
				InstallPrice = (string)r["install_price"],
				RecyclePrice = (string)r["recycle_price"],
				TwoManPrice = (string)r["two_man_price"],
				BasicDiscount = (string)r["basic_discount"],
				SpecialActionDiscount = (string)r["special_action_discount"],
				SpecialActionText = (string)r["special_action_text"],
				Weight = (string)r["weight"],
				Accessory = (long)r["accessory"] != 0,
				Active = (long)r["active"] != 0
			};
		}
	}
}
