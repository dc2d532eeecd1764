/*
 * Exception carrying a message and, optionally, the inner exception that caused it.
 */
using System;

namespace EvviRel.AppBase.HtmlBinding
{
	public class SyntaxResolveException : Exception
	{
		public SyntaxResolveException( string message ) :
			base( message )
		{
		}

		public SyntaxResolveException( string detailMessage, Exception inner ) :
			base( detailMessage, inner )
		{
		}
	}
}
