/*
 * Builds the identifiers the designer uses to find types and properties. Control names the XAML
 * presentation Control type and its two border properties. Utilities turns each Constants type
 * name into a TypeIdentifier. UtilitieslInitializer sets values through the property identifiers,
 * and the attribute table builder passes the type identifiers to its resolver.
 */
using Microsoft.Windows.Design.Metadata;

namespace BelveVik.Common.VisualStudio.Design.Infrastructure
{
    public class MyPlatformTypes
    {
        public class Control
        {
            /// <summary>
            /// The type is identified by XAML namespace URI plus local name rather than by a CLR
            /// type name.
            /// </summary>
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "Control");

            public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");
            public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId, "BorderThickness");
        }

        /// <summary>
        /// Inheriting from Control makes the border property identifiers reachable through
        /// Utilities as well; its own TypeId hides Control.TypeId.
        /// </summary>
        public class Utilities : Control
        {
            /// <summary>
            /// This points at the same ScrollablePanel name as ScrollablePanelTypeId, and it is the
            /// identifier the attribute table builder pairs with UtilitieslInitializer.
            /// </summary>
            public static readonly TypeIdentifier TypeId = new TypeIdentifier(Constants.ScrollablePanel);

            public static readonly TypeIdentifier ScrollablePanelTypeId = new TypeIdentifier(Constants.ScrollablePanel);
            public static readonly TypeIdentifier LayoutTransformerTypeId = new TypeIdentifier(Constants.LayoutTransformer);
            public static readonly TypeIdentifier ScrollButtonTypeId = new TypeIdentifier(Constants.ScrollButton);
            public static readonly TypeIdentifier ScrollElementTypeId = new TypeIdentifier(Constants.ScrollElement);
            public static readonly TypeIdentifier PanelContentPresenterTypeId = new TypeIdentifier(Constants.PanelContentPresenter);
            public static readonly TypeIdentifier ExpandableContentControlTypeId = new TypeIdentifier(Constants.ExpandableContentControl);
            public static readonly TypeIdentifier HeaderedContentControlTypeId = new TypeIdentifier(Constants.HeaderedContentControl);
            public static readonly TypeIdentifier HeaderedItemsControlTypeId = new TypeIdentifier(Constants.HeaderedItemsControl);
            public static readonly TypeIdentifier TrialFormTypeId = new TypeIdentifier(Constants.TrialForm);            
            public static readonly TypeIdentifier AnimatedContentControlId = new TypeIdentifier(Constants.AnimatedContentControl);
            public static readonly TypeIdentifier WrapPanelId = new TypeIdentifier(Constants.WrapPanelControl);
            public static readonly TypeIdentifier vScrollViewerId = new TypeIdentifier(Constants.ScrollViewerControl);
            public static readonly TypeIdentifier vScrollViewerContentPresenterId = new TypeIdentifier(Constants.vScrollViewerContentPresenterControl);
        }        
    }
}
