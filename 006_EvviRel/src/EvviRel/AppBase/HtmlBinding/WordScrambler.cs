using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace EvviRel.AppBase.HtmlBinding
{
	public class WordScrambler
	{
		public string WholeString { get; private set; }

		public WordScrambler ( string str )
		{
			WholeString = str;
			/* find the interval of the first subscript */
			int pos = str.IndexOf( '(' );
			// Zero is skipped along with not found, so a string starting with '(' marks no
			// subscript.
			if ( pos <= 0 )
				return;
			int match = SyntaxResolver.FindFuncCallParenthesesMatch( str, pos );
			this.pairs.Add( new Tuple<int, int>( pos, match ) );
		}
		List<Tuple<int,int>> pairs = new List<Tuple<int, int>>();
		/// <summary>
		/// Positions inside the first call's parentheses, both ends included, are left untouched.
		/// </summary>
		private bool isOutsideSubscripts( int p )
		{
			foreach ( var pair in pairs )
				if ( p >= pair.Item1 && p <= pair.Item2 )
					return false;
			return true;
		}
		public string OnDotToSquareBracketsMatch( Match m )
		{
			if ( !this.isOutsideSubscripts( m.Index ) )
				return m.Groups[ 0 ].Value;
			// A match that captured no member name (SyntaxResolver's plain dot pattern) keeps its
			// dot, which ResolveBindingsCore splits on itself.
			if ( !m.Groups[ 1 ].Success )
				return m.Groups[ 0 ].Value;
			String s = "[\"" + ( m.Groups[ 1 ] ) + "\"";
			// With four groups the second group is kept after the quoted name.
			if ( m.Groups.Count == 4)
				s += m.Groups[ 2 ];
			return s;
		}
	}
}
