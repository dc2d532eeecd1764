using System.Text;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Renderers.uix;
using MOT.ViewModel.Forms;
using MOT.ViewModel.Report.FormReport;
using Xunit;

namespace Tests.MOT
{
    public class FormPageTests
    {
        // The form page (FormView) binds the screens of its view model's form and each screen's
        // field rows; a table row gets the table layout, any other row the template of its field
        // type alone: a Text field edits its Value, locked while ReadOnly, when the form can be
        // edited and shows it as text when the form is read only; unknown types get the fallback.
        [Fact]
        public void FormPageDrawsEachFieldRowWithTheTemplateOfItsType()
        {
            var renderer = new UIXHtmlPageRenderer();
            renderer.Builder();
            renderer.RegisterElements();
            var sb = new StringBuilder();
            renderer.Render(UIXFormTemplate.Build(KOHelpers.NameOf<UIFormModel>(x => x.Form), new PValue("false"), new PValue("false")), sb);
            string html = sb.ToString();

            int screens = html.IndexOf("data-bind=\"foreach:Form.Screens\"");
            int rows = html.IndexOf("data-bind=\"foreach:FieldRows\"");
            int table = html.IndexOf("<!-- ko if: ko.unwrap(IsTable) -->");
            int field = html.IndexOf("<!-- ko if: !(ko.unwrap(IsTable)) -->");
            Assert.True(0 <= screens && screens < rows && rows < table && table < field, html);

            const string typeCheck = ".includes($data.FieldType()) -->";
            int text = html.IndexOf("<!-- ko if: ['Text']" + typeCheck, field);
            int next = html.IndexOf(typeCheck, text + typeCheck.Length);
            Assert.True(text > field && next > text, html);
            string textField = html.Substring(text, next - text);
            int editable = textField.IndexOf("<!-- ko if: !(ko.unwrap(FormReadOnly)) -->");
            int input = textField.IndexOf("<input ");
            int readOnly = textField.IndexOf("<!-- ko if: FormReadOnly -->");
            Assert.True(0 <= editable && editable < input && input < readOnly, textField);
            string inputTag = textField.Substring(input, textField.IndexOf('\n', input) - input);
            Assert.Contains("Value,", inputTag);
            Assert.Contains("'koDisable': ko.unwrap(ReadOnly)", inputTag);

            Assert.Contains("<!-- ko if: !['Title','TitleArea','Label','Text','Textbox','Combobox',", html.Substring(field));
        }
    }
}
