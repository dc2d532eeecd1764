/*
 * Attribute for methods only, carrying a Name set through its constructor.
 */
using System;

namespace Platform_Win.Controls.WebView {
	[AttributeUsage(AttributeTargets.Method)]
	public class JsMethodAttribute : Attribute {
		public string Name { get; set; }

    public JsMethodAttribute(string name) {
        this.Name = name;
    }
	}
}
