using Microsoft.Windows.Design.Metadata;
using System;
using System.Xml.Serialization;
using System.Windows.Markup;
using BelveVik.Common.VisualStudio.Design.Infrastructure;
using RalleLio.Silverlight.Controls;
using System.Windows;

namespace BelveVik.Common.VisualStudio.Design.Infrastructure
{
    /// <summary>
    /// Set of structures that represent types and properties of all the 
    /// controls that should be rendered in the Design time environment
    /// </summary>
    public class MyPlatformTypes
    {
        /// <summary>
        /// Base class control members
        /// </summary>
        public class Control
        {
            //Type
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "Control");
            /// <summary>
            /// Identified on the Control type, so the same identifiers serve every control that
            /// inherits these properties.
            /// </summary>
            public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");
            public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId, "BorderThickness");
        }

        /// <summary>
        /// Navigation pane control members
        /// </summary>
        public class NavigationPane : Control
        {
            //Type
            public static readonly TypeIdentifier TypeId = new TypeIdentifier(Constants.STR_BELVEVIKNAVIGATIONPANE);
            /// <summary>
            /// These identifiers resolve by full type name from Constants, so each string must
            /// match the runtime control's namespace and name exactly.
            /// </summary>
            public static readonly TypeIdentifier IndicatorButtonTypeId = new TypeIdentifier(Constants.STR_BELVEVIKINDICATORBUTTON);
            public static readonly TypeIdentifier NavigationPaneItemTypeId = new TypeIdentifier(Constants.STR_BELVEVIKNAVIGATIONPANEITEM);
            /// <summary>
            /// Resolved from STR_BELVEVIKILAYOUT, the LayoutPanel name, not a header type.
            /// </summary>
            public static readonly TypeIdentifier NavLayoutPanelTypeId = new TypeIdentifier(Constants.STR_BELVEVIKILAYOUT);
            public static readonly TypeIdentifier OutlookPaneItemTypeId = new TypeIdentifier(Constants.STR_BELVEVIKOUTLOOKPANEITEM);
            public static readonly TypeIdentifier OutlookPaneStatusTypeId = new TypeIdentifier(Constants.STR_BELVEVIKOUTLOOKPANESTATUS);
            public static readonly TypeIdentifier OutlookPaneHeaderTypeId = new TypeIdentifier(Constants.STR_BELVEVIKOUTLOOKPANEHEADER);
            /// <summary>
            /// NavigationPane derives from Control only to share nested names; the static fields
            /// are not inherited as identifiers for this type.
            /// </summary>
            public static readonly TypeIdentifier OutlookPaneTypeId = new TypeIdentifier(Constants.STR_BELVEVIKOUTLOOKPANE);

        }        
    }
}
