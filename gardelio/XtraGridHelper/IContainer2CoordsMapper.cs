using System.Collections;
using System.Collections.Generic;

namespace gardelio.XtraGridHelper
{
	/// <summary>
	/// A container a grid shows cell by cell: rows by columns.
	/// </summary>
	public interface IContainer2CoordsMapper
	{
		int RecordCount { get; }
		int ColumnCount { get; }
		object GetData(int row, int col);
		void SetData(object value, int row, int col);
		string GetColumnName(int col);
	}

	/// <summary>
	/// A bindable list over the items of a collection, read when it is created.
	/// </summary>
	public class VirtualListDynamic : List<object>
	{
		public VirtualListDynamic(IEnumerable items)
		{
			// The items are added once, here. Items later added to or removed from the source
			// don't show.
			foreach (object item in items)
			{
				Add(item);
			}
		}
	}
}
