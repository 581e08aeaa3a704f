/*
 * Turns full type names from design-time metadata into the control types this assembly compiles
 * against, by overriding the resolver's platform-type lookup. A switch matches each known name
 * exactly to one `typeof`. Any name not listed throws instead of returning null.
 */
using System;
using Microsoft.Windows.Design.Metadata;
using RibbonBar.Common.VisualStudio.Design;
using RalleLio.Silverlight.Controls;

namespace RibbonBar.VisualStudio.Design
{
    internal class SilverlightTypeResolver : RegistrationTypeResolver
    {
        public override Type GetPlatformType(
            TypeIdentifier id)
        {
            // Only `id.Name` is consulted, so two identifiers with equal names resolve to the same
            // type whatever else they carry.
            switch (id.Name)
            {
                // String switch cases compare ordinally and case-sensitively, so a name differing
                // only in case falls through to the exception.
                case "RalleLio.Silverlight.Controls.RibbonContextualTabGroup":
                    return typeof (RibbonContextualTabGroup);
                case "RalleLio.Silverlight.Controls.KeyTip":
                    return typeof (KeyTip);
                case "RalleLio.Silverlight.Controls.QuickAccessToolbar":
                    return typeof (QuickAccessToolbar);
                case "RalleLio.Silverlight.Controls.RibbonBar":
                    // Fully qualified because, inside this namespace, a bare `RibbonBar` binds to
                    // the `RibbonBar` namespace rather than the control class.
                    return typeof (RalleLio.Silverlight.Controls.RibbonBar);
                case "RalleLio.Silverlight.Controls.RibbonButtonGroup":
                    return typeof (RibbonButtonGroup);
                case "RalleLio.Silverlight.Controls.RibbonContextualGroupsContainer":
                    return typeof (RibbonContextualGroupsContainer);
                case "RalleLio.Silverlight.Controls.RibbonGallery":
                    return typeof (RibbonGallery);
                case "RalleLio.Silverlight.Controls.RibbonGalleryGroup":
                    return typeof (RibbonGalleryGroup);
                case "RalleLio.Silverlight.Controls.RibbonGalleryItem":
                    return typeof (RibbonGalleryItem);
                case "RalleLio.Silverlight.Controls.RibbonGroup":
                    return typeof (RibbonGroup);
                case "RalleLio.Silverlight.Controls.RibbonTabItem":
                    return typeof (RibbonTabItem);
                case "RalleLio.Silverlight.Controls.RibbonTabsLayoutPanel":
                    return typeof (RibbonTabsLayoutPanel);
                case "RalleLio.Silverlight.Controls.RibbonTitleBar":
                    return typeof (RibbonTitleBar);
                case "RalleLio.Silverlight.Controls.ScreenTip":
                    return typeof (ScreenTip);
                case "RalleLio.Silverlight.Controls.BackstageApplicationMenu":
                    return typeof (BackstageApplicationMenu);
                case "RalleLio.Silverlight.Controls.KeyTipService":
                    return typeof (KeyTipService);
                default:
                    // A control added to the library needs its own case here, or lookup fails with
                    // the unmatched name as the actual value.
                    throw new ArgumentOutOfRangeException(
                        "id.Name",
                        id.Name,
                        "Value not programmed");
            }
        }
    }
}
