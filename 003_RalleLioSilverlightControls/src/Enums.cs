using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using RalleLio.Utilities;
namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Specifies the way the user can expand items in the TreeView
	/// </summary>
	public enum ExpandType
	{
		/// <summary>
		/// Expand/Colapse items by single click
		/// </summary>
		SingleClick,
		/// <summary>
		/// Expand/Colapse items by double click
		/// </summary>
		DoubleClick
	}
	/// <summary>
	/// Specifies the incremental search way
	/// </summary>
    public enum IncrementalSearchMode
    {
		/// <summary>
		/// Show all items in the tree.
		/// </summary>
        ShowAllItems,
		/// <summary>
		/// Show only the filtered items.
		/// </summary>
        ShowOnlyFilteredItems
    }
	/// <summary>
	/// Specifies the type of items in tree view
	/// </summary>
	public enum ListItemType
	{
		/// <summary>
		/// No check
		/// </summary>
		None,
		/// <summary>
		/// Check style
		/// </summary>
		CheckBox,
		/// <summary>
		/// Radiobutton style
		/// </summary>
		RadioButton
	}
	/// <summary>
	/// Specifies the kind of action performed
	/// </summary>
	public enum TreeViewAction
	{
		/// <summary>
		/// No action
		/// </summary>
		None,
		/// <summary>
		/// Node expanded
		/// </summary>
		Expanded,
		/// <summary>
		/// Node collapsed
		/// </summary>
		Collapsed,
		/// <summary>
		/// Node edited
		/// </summary>
		Edit
	}
	
}
