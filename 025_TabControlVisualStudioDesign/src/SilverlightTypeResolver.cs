/*
 * Maps a type identifier's full name to the matching Silverlight control type by overriding a
 * RegistrationTypeResolver member; RegisterMetadata passes this resolver to the attribute table
 * builder.
 */
using System;
using Microsoft.Windows.Design.Metadata;
using TabControl.Common.VisualStudio.Design;
using RalleLio.Silverlight.Controls;

namespace TabControl.VisualStudio.Design
{
    internal class SilverlightTypeResolver : RegistrationTypeResolver
    {
        public override Type GetPlatformType(TypeIdentifier id)
        {
            // Matching is exact and case-sensitive on the full name:
            // "RalleLio.Silverlight.Controls.TabItem" returns typeof(TabItem), while "TabItem"
            // alone falls to default.
            switch (id.Name)
            {
                case "RalleLio.Silverlight.Controls.TabControl": return typeof(RalleLio.Silverlight.Controls.TabControl);
                case "RalleLio.Silverlight.Controls.TabItem": return typeof(RalleLio.Silverlight.Controls.TabItem);
                case "RalleLio.Silverlight.Controls.TabItemBase": return typeof(RalleLio.Silverlight.Controls.TabItemBase);
                case "RalleLio.Silverlight.Controls.AnimatedPanelContentPresenter": return typeof(AnimatedPanelContentPresenter);
                case "RalleLio.Silverlight.Controls.AnimatedScrollElement": return typeof(AnimatedScrollElement);
                case "RalleLio.Silverlight.Controls.AnimatedScrollViewer": return typeof(AnimatedScrollViewer);
                case "RalleLio.Silverlight.Controls.TabPositionElement": return typeof(TabPositionElement);

                default:
                    // Any name not listed throws instead of returning null, so each new control
                    // type needs its own case here.
                    throw new ArgumentOutOfRangeException("id.Name", id.Name, "Value not programmed");
            }
        }
    }
}
