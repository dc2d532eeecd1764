/*
 * A table element holding the head and body given to its constructor, with ShowRowsAsCards
 * starting false.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Panels
{
	public class Table : BaseElement
	{
		public bool ShowRowsAsCards = false;
		public TableHead Head;
		public TableBody Body;

		public Table(TableHead head, TableBody body)
		{
			this.Head = head;
			this.Body = body;
		}
	}
}
