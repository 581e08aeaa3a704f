/*
 * Defines platform-neutral identifiers the designer uses to name controls and properties. Control
 * holds the base type identifier and the two border property identifiers that the tree view
 * initializer sets. TreeView adds identifiers built from fully qualified type-name constants,
 * which the attribute table builder passes to its resolver.
 */
using Microsoft.Windows.Design.Metadata;

namespace TreeView.Common.VisualStudio.Design
{
    public class MyPlatformTypes
    {
        #region Control

        public class Control
        {
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "Control");

            public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");            
            public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId, "BorderThickness");
        }

        /// <summary>
        /// Because TreeView derives from Control, the border identifiers can also be reached
        /// through the TreeView name.
        /// </summary>
        public class TreeView : Control
        {
            public static readonly TypeIdentifier TreeViewTypeId = new TypeIdentifier(Constants.STR_BELVEVIKTREEVIEW);
            public static readonly TypeIdentifier TreeViewItemTypeId = new TypeIdentifier(Constants.STR_BELVEVIKTREEVIEWITEM);
            public static readonly TypeIdentifier IndicatorButtonTypeId = new TypeIdentifier(Constants.STR_BELVEVIKIndicatorButton);
            
        }

        #endregion

        
    }

    public static class Constants
    {
        /// <summary>
        /// Each string is a namespace-qualified type name, used only to build the TypeIdentifier
        /// fields above.
        /// </summary>
        public const string STR_BELVEVIKTREEVIEW = "RalleLio.Silverlight.Controls.TreeView";
        public const string STR_BELVEVIKTREEVIEWITEM = "RalleLio.Silverlight.Controls.TreeViewItem";
        public const string STR_BELVEVIKIndicatorButton = "RalleLio.Silverlight.Controls.IndicatorButton";
    }
}
