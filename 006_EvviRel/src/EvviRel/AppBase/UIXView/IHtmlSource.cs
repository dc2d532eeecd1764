/*
 * Generates HTML into a shared StringBuilder, optionally prettified, and returns a string.
 */
using System;
using System.Text;

namespace EvviRel.AppBase.UIXView
{
	public interface IHtmlSource
	{
		String Generate(StringBuilder sb, Boolean prettyfied);
	}
}
