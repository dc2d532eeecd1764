/*
 * Holds the page document model. Html owns a single Body, which keeps a list of CSS classes and
 * the graphic elements a page builds. Html also owns a CustomTemplate that writes an empty line
 * followed by a line holding a single quote. Html.DarkMode toggles one fixed class string on the
 * body and can be called repeatedly without duplicating it. HtmlPageHeadRenderer defines what a
 * head renderer must implement, and JSResource writes one embedded script into a builder as an
 * IHtmlSource.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView
{
    public class Body
    {
        public List<string> CSS { get; } = new();
        
        public List<IGraphicElement> Elements { get; } = new();

        /// <summary>
        /// Returns the builder unchanged so the call can sit in a chain.
        /// </summary>
        public StringBuilder Customize(StringBuilder sb)
        {
            return sb;
        }
    }

    public class CustomTemplate
    {
        public StringBuilder ScreenHeaderT(StringBuilder sb)
        {
            sb.AppendLine("");
            return sb;
        }

        public StringBuilder CustomTemplateExt(StringBuilder sb)
        {
            return sb;
        }
        /// <summary>
        /// Writes ScreenHeaderT's output (a blank line) and then a line holding one single quote.
        /// </summary>
        public StringBuilder Generate(StringBuilder sb)
        {
            ScreenHeaderT(sb);
            sb.AppendLine("'");
            return sb;
        }
    }
    
    public class Html
    {
        /// <summary>
        /// Set once in the constructor behind a private setter, so one Body lasts for the Html's
        /// lifetime. BasePage clears its Elements instead of replacing it.
        /// </summary>
        private Body b;
        private CustomTemplate _customTemplate = new CustomTemplate();

        public CustomTemplate CustomTemplate => _customTemplate;
        
        public Body Body
        {
            get => this.b;
            private set => this.b = value;
        }

        public Html()
        {
            this.Body = new Body();
        }
        /// <summary>
        /// The whole class string is compared as one entry. true adds it only if absent and false
        /// removes it only if present, so calling DarkMode(true) twice leaves a single entry.
        /// </summary>
        public void DarkMode(bool adding = true)
        {
            var existingClass =
                this.Body.CSS.FirstOrDefault(cls => cls == "dark bg-white/5 dark:bg-inherit");
            if (adding && existingClass == null)
                this.Body.CSS.Add("dark bg-white/5 dark:bg-inherit");
            else if (!adding && existingClass != null)
                this.Body.CSS.Remove(existingClass);
        }
    }

    public abstract class HtmlPageHeadRenderer
    {
        /// <summary>
        /// Public entry point. GenerateHeaderBlock is the protected step that subclasses supply.
        /// </summary>
        public abstract void Generate(StringBuilder sb, BasePage page);
        
        protected abstract void GenerateHeaderBlock(StringBuilder sb, BasePage page);
    }

    public class JSResource: IHtmlSource
    {
        private string _resource;
        
        public JSResource(string resource)
        {
            this._resource = resource;
        }

        public string Generate(StringBuilder sb, bool prettyfied)
        {
            // Only the executing assembly is searched, unlike page view models. A missing resource
            // leaves the stream null, and the StreamReader constructor then throws. The script is
            // appended to the shared builder, whose text is returned, as BasePage does.
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(_resource);
            try
            {
                return sb.Append(new StreamReader(stream).ReadToEnd()).ToString();
            }
            finally
            {
                stream?.Dispose();
            }
        }
    }
}
