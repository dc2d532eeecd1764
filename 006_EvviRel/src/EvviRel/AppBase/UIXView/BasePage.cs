/*
 * Builds a page's HTML into a shared StringBuilder by rebuilding its whole element tree on each
 * Generate call. Generate clears the body's elements, applies the application's dark-mode setting,
 * and then calls BuildAll. BuildAll resets the title, script list and view-model text, then runs
 * the subclass hooks in a fixed order: title, scripts, footer config, header, optional fixed
 * header, main panel, body content and footer. The finished page then goes to the application's
 * renderer. Scripts collected in JSFilePath are read from embedded resources in preBuild and
 * joined into JSViewModel for the renderer to use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.UIXView
{
    public abstract class BasePage: IHtmlSource
    {
        public virtual string Title { get; set; }
        public virtual string HeaderExt { get; set; }
        public string JSViewModel { get; set; } = "";
        public virtual string JSViewModelClass { get; } = "LOKTemplate.UIX.ViewGenericModel";
        public List<string> JSFilePath = [];
        /// <summary>
        /// Created anew in preBuild on every build, so it is null until then. Build receives it
        /// only after preBuild has added it to the body.
        /// </summary>
        private MainPanel MainPanel { get; set; }
        public FooterConfig FooterConfig { get; set; }
        public Html Html { get; }

        public BasePage()
        {
            this.Html = new Html();
        }

        public abstract string SetPageTitle();
        
        protected void AddJSFilePath(string path)
        {
            this.JSFilePath.Add(path);
        }

        /// <summary>
        /// Pages that name no scripts themselves take the script of their [JSFilesPath] and the
        /// header markup of their [HeaderExt].
        /// </summary>
        public virtual void SetJSFilePath()
        {
            var js = GetType().GetCustomAttribute<JSFilesPathAttribute>();
            if (js != null)
            {
                AddJSFilePath(js.Path);
            }
            var header = GetType().GetCustomAttribute<HeaderExtAttribute>();
            // BuildAll never resets HeaderExt, so a value set by a subclass or by an earlier build
            // is kept and the attribute is ignored.
            if (header != null && HeaderExt == null)
            {
                HeaderExt = header.Html;
            }
        }

        public virtual FooterConfig SetFooterConfig()
        {
            return new FooterConfig();
        }

        protected virtual void preBuild()
        {
            // Paths are loaded in list order and each is appended, so the order in JSFilePath sets
            // the order of the scripts in JSViewModel.
            foreach (string file in this.JSFilePath)
            {
                LoadJSViewModel(this, file);
            }
            this.MainPanel = new MainPanel();
            this.Html.Body.Elements.Add(this.MainPanel);
        }

        protected abstract void BuildHeader();

        /// <summary>
        /// The default clears the reference, so BuildAll adds no fixed header. Overrides receive
        /// the fresh VerticalPanel with the "fit" class and may fill it, replace it or null it.
        /// </summary>
        protected virtual void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            fixedHeader = null;
        }

        protected abstract void Build(MainPanel mainPanel);

        protected virtual void BuildFooter()
        {
            UIXViewUtility.BuildKonomaStandardStatusActionBar(this.FooterConfig, this.Html.Body);
        }

        private VerticalPanel _fixedHeader;

        private void InitFixedHeader()
        {
            _fixedHeader = new VerticalPanel();
            this._fixedHeader.CSS.Add("fit");
        }
        
        protected virtual void BuildAll()
        {
            Logger.info("Building Page with All Section...");
            Logger.info($"Building page sections for {this}.");
            Logger.info("Building Page with All Section...");
            Title = SetPageTitle();
            this.JSViewModel = "";
            // Resetting these keeps scripts from piling up when Generate is called more than once
            // on the same page instance.
            this.JSFilePath.Clear();
            SetJSFilePath();
            FooterConfig = SetFooterConfig();
            // The body's elements follow the call order: whatever BuildHeader adds, then the fixed
            // header, then the main panel, then the footer.
            BuildHeader();
            this.InitFixedHeader();
            BuildMainPanelFixedHeader(ref _fixedHeader);
            if (_fixedHeader != null)
                Html.Body.Elements.Add(_fixedHeader);
            preBuild();
            Build(MainPanel);
            BuildFooter();
        }

        public string Generate(StringBuilder sb, bool prettyfied)
        {
            HtmlPageRenderer renderer = MApplication.PageRenderer;
            // Only the elements are cleared, not the body CSS, which is why DarkMode checks for an
            // existing class before adding it.
            this.Html.Body.Elements.Clear();
            DarkModeHandler();
            BuildAll();
            renderer.RenderPage(sb, this);
            // Returns the builder's full text, including anything it held before this call.
            return sb.ToString();
        }

        protected void DarkModeHandler()
            => this.Html.DarkMode(MApplication.Instance.DarkMode);

        /// <summary>
        /// Searches the assembly of the given type first, then recurses with Extentions.GetBaseType
        /// until that returns null. A resource embedded beside a base page can therefore be found
        /// for derived pages. Returns null if no assembly in the chain has the resource.
        /// </summary>
        private static Stream FindResourceStream(Type type, string resourceName)
        {
            var stream = Assembly.GetAssembly(type).GetManifestResourceStream(resourceName);
            if (stream == null && Extentions.GetBaseType(type) != null)
                return FindResourceStream(Extentions.GetBaseType(type), resourceName);
            return stream;
        }
        
        protected virtual void LoadJSViewModel(BasePage bp, string embeddedResource)
        {
            Stream? strm = FindResourceStream(bp.GetType(), embeddedResource);
            try
            {
                // A missing resource is logged and then thrown, which aborts the build. The
                // finally block still runs, and the null-conditional call handles the null stream.
                if (strm == null)
                {
                    Logger.error("Unable to load file from embedded resource:" + embeddedResource + ". Is the file seleccted as an embedded resource?");
                    throw new Exception("Unable to load file from embedded resource:" + embeddedResource + ". Is the file seleccted as an embedded resource?");
                }
                TextReader tr = new StreamReader(strm);
                // Each script is followed by a newline. For example, files containing "a" and "b"
                // give "a\nb\n".
                this.JSViewModel = JSViewModel + tr.ReadToEnd() + "\n";
            }
            finally
            {
                strm?.Dispose();
            }
        }
    }
}
