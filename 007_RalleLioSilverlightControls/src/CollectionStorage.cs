using System.Collections.Generic;

namespace RalleLio.Silverlight.Controls
{
	/*
	 * Internal class that is used to store data for the grid
	 */
	internal class CollectionStorage
	{
		public bool isSorted;

		public bool isFiltered;

		/// <summary>
		/// Both sync flags start true, while isSorted and isFiltered start false.
		/// </summary>
		public bool isSortOrderInSync = true;

		public bool isFilteringInSync = true;

		public List<HierarchyItem> items = new List<HierarchyItem>();

		public List<HierarchyItem> itemsRendered = new List<HierarchyItem>();
	}
}
