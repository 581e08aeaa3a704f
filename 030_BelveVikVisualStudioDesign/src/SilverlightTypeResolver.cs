/*
 * Turns a registration's TypeIdentifier into its concrete control type: GetPlatformType matches
 * the identifier's Name against fixed namespace-qualified names, returns the matching typeof, and
 * throws for any name it does not list.
 */
using System;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Services;
using BelveVik.Common.VisualStudio.Design.Metadata;
using BelveVik.Common.VisualStudio.Design.Registration;
using RalleLio.Utilities;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Utilities;

namespace BelveVik.VisualStudio.Design
{
    class SilverlightTypeResolver : RegistrationTypeResolver
    {

        /// <summary>
        /// Matching is exact and case-sensitive on the full name, so a short name such as
        /// "WrapPanel" misses the "RalleLio.Silverlight.Controls.WrapPanel" case and reaches the
        /// default branch.
        /// </summary>
        public override Type GetPlatformType(TypeIdentifier id)
        {
            switch (id.Name)
            {
                case "RalleLio.Silverlight.Utilities.ExpandableContentControl":
                    return typeof(RalleLio.Silverlight.Utilities.ExpandableContentControl);
// Each string must carry the namespace the type actually lives in: these content controls sit
// under Utilities, while the panels and scrolling parts sit under Controls.
case "RalleLio.Silverlight.Utilities.HeaderedContentControl":
                    return typeof(RalleLio.Silverlight.Utilities.HeaderedContentControl);
case "RalleLio.Silverlight.Utilities.HeaderedItemsControl":
                    return typeof(RalleLio.Silverlight.Utilities.HeaderedItemsControl);
case "RalleLio.Silverlight.Controls.LayoutTransformer":
                    return typeof(RalleLio.Silverlight.Controls.LayoutTransformer);
case "RalleLio.Silverlight.Controls.PanelContentPresenter":
                    return typeof(RalleLio.Silverlight.Controls.PanelContentPresenter);
case "RalleLio.Silverlight.Controls.ScrollablePanel":
                    return typeof(RalleLio.Silverlight.Controls.ScrollablePanel);
case "RalleLio.Silverlight.Controls.ScrollButton":
                    return typeof(RalleLio.Silverlight.Controls.ScrollButton);
case "RalleLio.Silverlight.Controls.ScrollElement":
                    return typeof(RalleLio.Silverlight.Controls.ScrollElement);
case "RalleLio.Silverlight.Controls.Window":
                    return typeof(RalleLio.Silverlight.Controls.Window);
case "RalleLio.Silverlight.Utilities.AnimatedContentControl":
                    return typeof(RalleLio.Silverlight.Utilities.AnimatedContentControl);
case "RalleLio.Silverlight.Controls.WrapPanel":
                    return typeof(RalleLio.Silverlight.Controls.WrapPanel);
case "RalleLio.Silverlight.Controls.vScrollViewerContentPresenter":
                    return typeof(RalleLio.Silverlight.Controls.vScrollViewerContentPresenter);
case "RalleLio.Silverlight.Controls.vScrollViewer":
                    return typeof(RalleLio.Silverlight.Controls.vScrollViewer);
                // Any unlisted name ends here, including one for a newly registered control, so
                // adding a control needs a new case; the exception carries the unmatched name as
                // its value.
                default:
                    throw new ArgumentOutOfRangeException("id.Name", id.Name, "Value not programmed");
            }
        }
    }
}
