/*
 * Maps designer type identifiers to the Silverlight control types compiled into this assembly, so
 * registration code working only with names can reach real types. Lookup is a fixed switch over
 * fully qualified names, with no reflection or assembly scanning, and the class keeps no state.
 */
using RalleLio.Silverlight.Controls;
using BelveVik.Common.VisualStudio.Design.Registration;
using Microsoft.Windows.Design.Metadata;
namespace BelveVik.VisualStudio.Design
{
    class SilverlightTypeResolver : RegistrationTypeResolver
    {
        public override System.Type GetPlatformType(TypeIdentifier id)
        {
            // The whole name must match exactly, namespace included, and case matters, so a short
            // name such as "LayoutPanel" falls through to the default.
            switch (id.Name)
            {
                case "RalleLio.Silverlight.Controls.NavigationPane":
                    return typeof(NavigationPane);
                case "RalleLio.Silverlight.Controls.NavigationPaneItem":
                    return typeof(NavigationPaneItem);
                case "RalleLio.Silverlight.Controls.LayoutPanel":
                    return typeof(LayoutPanel);
                case "RalleLio.Silverlight.Controls.PaneIndicatorButton":
                    return typeof(PaneIndicatorButton);
                case "RalleLio.Silverlight.Controls.OutlookPane":
                    return typeof(OutlookPane);
                case "RalleLio.Silverlight.Controls.OutlookPaneItem":
                    return typeof(OutlookPaneItem);
                case "RalleLio.Silverlight.Controls.OutlookPaneHeaderItem":
                    return typeof(OutlookPaneHeaderItem);
                case "RalleLio.Silverlight.Controls.OutlookPaneStatus":
                    return typeof(OutlookPaneStatus);
                     // Any name not listed throws, carrying the rejected name; a new control needs
                     // its own case here or resolving it fails.
                     default:
                    throw new System.ArgumentOutOfRangeException("id.Name", id.Name, "Value not programmed");
            }
        }
    }

}
