using System;
using BrineTia.Common.Filters;

namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl
{
	/// <summary>
	/// Names the column whose values are asked for; a handler fills Column.Values.
	/// </summary>
	public class FilterColumnEventArgs : EventArgs
	{
		private FilterColumn mColumn;

		public FilterColumnEventArgs(FilterColumn column)
		{
			mColumn = column;
		}

		public FilterColumn Column
		{
			get { return mColumn; }
		}
	}
}
