/*
 * Defines an attribute, usable only on methods, that attaches one string name given to its
 * constructor.
 */
using System;
using Android.Webkit;
using NLog;

using Android.Views;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Android.Graphics;
using Java.Lang;
using Android.Net;
using Android.Provider;
using Newtonsoft.Json;
using System.Net.Http;
using Android.Widget;
using Android.Text;
using AndroidX.Core.View;

namespace EvviRel.PlatformAndroid.Controls
{
    /// <summary>
    /// AllowMultiple keeps its default of false, so a method can carry this attribute only once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class JsMethodAttribute : Attribute
    {
        private string name;

        public string Name { get=>name; set=>name=value; }
        /// <summary>
        /// The name is stored as given, without checks for null or empty values.
        /// </summary>
        public JsMethodAttribute(string name) {
            this.Name = name;
        }
    }

}
