using System;

namespace EvviRel.AppBase.UIXView
{
    /// <summary>
    /// Marks a class as the view of a page; Html names the page file when it has one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HtmlViewAttribute : Attribute
    {
        public string Html { get; set; }
    }

    /// <summary>
    /// Path of a page view (namespace path and class name).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewAttribute : Attribute
    {
        public string Path { get; set; }
    }

    /// <summary>
    /// Markup a page adds to its header (BasePage.HeaderExt when the page sets none itself).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HeaderExtAttribute : Attribute
    {
        public HeaderExtAttribute(string html)
        {
            Html = html;
        }

        public string Html { get; }
    }

    /// <summary>
    /// Script file of a page (BasePage.SetJSFilePath when the page names none itself).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class JSFilesPathAttribute : Attribute
    {
        public JSFilesPathAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    /// <summary>
    /// The view model class a page view binds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewModelAttribute : Attribute
    {
        public Type Type { get; set; }
    }

    /// <summary>
    /// Marks a member that the page's knockout bindings read from the view model baseVM.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class KOBindableAttribute : Attribute
    {
        public Type baseVM { get; set; }
    }
}

namespace EvviRel.AppBase
{
    /// <summary>
    /// Script module a view model's page depends on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class JSDependencyAttribute : Attribute
    {
        public JSDependencyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Script modules of the base view model that a view model's page imports.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BaseVMTypeScriptImportsAttribute : Attribute
    {
        public BaseVMTypeScriptImportsAttribute(string[] imports)
        {
            Imports = imports;
        }

        public string[] Imports { get; }
    }
}
