using System.Linq;
using LordaTia;
using MOT.Storage;
using Xunit;
using static Tests.WelveVik.Driver;

namespace Tests.WelveVik
{
	// The jobs of the task's status changes, reports, workflow, trip home, offer and measurement, on
	// the Windows program against the server stand-in (WelveVikProgram).
	[Collection(WelveVikProgram.Collection)]
	public class WorkflowJobsTests
	{
		private readonly WelveVikProgram program;

		public WorkflowJobsTests(WelveVikProgram program)
		{
			this.program = program;
		}

		// The sync after login brings the form templates that carry the "Mot template" flag
		// (FORM_TEMPLATES, with their screens and fields) and the active rows of the P2C price list
		// (WC-SE-P2CPRICELIST) into the program's local store.
		[Fact]
		public void LoginSyncBringsFormTemplatesAndPriceList()
		{
			Assert.Equal(new[]
			{
				"template 7002: SAFETY_CHECK, version 1, fields EarthTested InsulationTested Remarks",
				"template 7003: CUSTOMER_FEEDBACK, version 1, fields Satisfied Comment",
				"template 7001: missing",
				"price list: 8101 8102 8103 8104 8105",
				"families: Dishwasher, Dryer, Washing machine",
			}, program.Run(GetType(), nameof(TemplatesAndPriceList)));
		}

		private static void TemplatesAndPriceList()
		{
			LoggedIn();
			WaitFor(() => FormTemplateStorage.Instance.Find(7003) != null && LordaTiaApplication.LordaTiaInstance.P2CPriceListManager.GetP2CPriceList().Any(), 60);
			foreach (var id in new long[] { 7002, 7003, 7001 })
			{
				var form = FormTemplateStorage.Instance.Find(id)?.Form;
				Fact("template " + id + ": " + (form == null ? "missing"
					: form.FormName + ", version " + form.VersionId + ", fields " + string.Join(" ", form.Fields().Select(f => f.FieldName))));
			}
			var manager = LordaTiaApplication.LordaTiaInstance.P2CPriceListManager;
			Fact("price list: " + string.Join(" ", manager.GetP2CPriceList().Select(e => e.Id).OrderBy(i => i)));
			Fact("families: " + string.Join(", ", manager.GetP2CProductFamilyList().Select(e => e.Text).OrderBy(t => t)));
		}
	}
}
