/*
 * Maps design-time type identifiers to concrete Silverlight control types by exact full-name
 * match, so that the shared table builder can resolve types for this platform. Seven names are
 * recognized, and any other name throws.
 */
using System;
using DataGrid.Common.VisualStudio.Design;

namespace DataGrid.VisualStudio.Design
{
	/// <summary>
	/// RegistrationtypeResolver for Silverlight
	/// </summary>
	class SilverlightTypeResolver : RegistrationTypeResolver
	{
		/// <summary>
		/// Gets platform type
		/// </summary>
		public override Type GetPlatformType(Microsoft.Windows.Design.Metadata.TypeIdentifier id)
		{
			// Matching compares the identifier's full name string case-sensitively, so any further
			// control type that needs resolving must get its own case here.
			switch (id.Name)
			{
				case "RalleLio.Silverlight.Controls.DataGrid":
					return typeof(RalleLio.Silverlight.Controls.DataGrid);
                case "RalleLio.Silverlight.Controls.GridCellElement":
                    return typeof(RalleLio.Silverlight.Controls.GridCellElement);
                case "RalleLio.Silverlight.Controls.RowGroupHeaderElement":
                    return typeof(RalleLio.Silverlight.Controls.RowGroupHeaderElement);
                case "RalleLio.Silverlight.Controls.HierarchyItemElement":
                    return typeof(RalleLio.Silverlight.Controls.HierarchyItemElement);
                case "RalleLio.Silverlight.Controls.DataGridGroupsHeader":
                    return typeof(RalleLio.Silverlight.Controls.DataGridGroupsHeader);
                case "RalleLio.Silverlight.Controls.DataGridGroupsHeaderItem":
                    return typeof(RalleLio.Silverlight.Controls.DataGridGroupsHeaderItem);
                case "RalleLio.Silverlight.Controls.DataGridPivotDesign":
                    return typeof(RalleLio.Silverlight.Controls.DataGridPivotDesign);
				// Unknown names raise ArgumentOutOfRangeException with the name as the actual
				// value, rather than returning null.
				default:
					throw new ArgumentOutOfRangeException("id.Name",id.Name,"Value not programmed");
			}
		}
	}
}
