/*
 * Holds the namespace-qualified type names that MyPlatformTypes.Utilities wraps in TypeIdentifier
 * values for the designer's type resolver.
 */
namespace BelveVik.Common.VisualStudio.Design.Infrastructure
{
    /// <summary>
    /// Because these are const, their strings are copied into referencing assemblies at compile
    /// time, so a changed value reaches those assemblies only after they are rebuilt.
    /// </summary>
    public static class Constants
    {
        public const string ScrollablePanel = "RalleLio.Silverlight.Controls.ScrollablePanel";
        public const string LayoutTransformer = "RalleLio.Silverlight.Controls.LayoutTransformer";
        public const string ScrollButton = "RalleLio.Silverlight.Controls.ScrollButton";
        public const string ScrollElement = "RalleLio.Silverlight.Controls.ScrollElement";
        public const string PanelContentPresenter = "RalleLio.Silverlight.Controls.PanelContentPresenter";
        public const string ExpandableContentControl = "RalleLio.Silverlight.Utilities.ExpandableContentControl";
        public const string HeaderedContentControl = "RalleLio.Silverlight.Utilities.HeaderedContentControl";
        public const string HeaderedItemsControl = "RalleLio.Silverlight.Utilities.HeaderedItemsControl";
        /// <summary>
        /// The constant's name differs from the type it names: the string identifies the Window
        /// type.
        /// </summary>
        public const string TrialForm = "RalleLio.Silverlight.Controls.Window";
        public const string AnimatedContentControl = "RalleLio.Silverlight.Utilities.AnimatedContentControl";
        /// <summary>
        /// This constant likewise names the vScrollViewer type, not a type called
        /// ScrollViewerControl.
        /// </summary>
        public const string ScrollViewerControl = "RalleLio.Silverlight.Controls.vScrollViewer";
        public const string WrapPanelControl = "RalleLio.Silverlight.Controls.WrapPanel";
        public const string vScrollViewerContentPresenterControl = "RalleLio.Silverlight.Controls.vScrollViewerContentPresenter";
    }
}
