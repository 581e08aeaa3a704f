/*
 * Maps a type identifier to a Silverlight control type. The identifier's full name selects one of
 * three control types, and any other name, null included, throws instead of returning a type.
 */
using Microsoft.Windows.Design.Metadata;
using Menu.Common.VisualStudio.Design;
using System;
using RalleLio.Silverlight.Controls;

namespace Menu.VisualStudio.Design
{
    internal class SilverlightTypeResolver : RegistrationTypeResolver
    {
        public override Type GetPlatformType(TypeIdentifier id)
        {
            string name;
            if ((name = id.Name) != null)
            {
                switch (name)
                {
                    // Matching is exact and case-sensitive on the full namespace-qualified name.
                    case "RalleLio.Silverlight.Controls.Menu":
                        return typeof(RalleLio.Silverlight.Controls.Menu);
                    case "RalleLio.Silverlight.Controls.ContextMenu":
                        return typeof(RalleLio.Silverlight.Controls.ContextMenu);
                    case "RalleLio.Silverlight.Controls.MenuItem":
                        return typeof(RalleLio.Silverlight.Controls.MenuItem);
                }
            }
            // Reached for a null name or an unlisted one such as
            // "RalleLio.Silverlight.Controls.Button", so an unknown type never resolves to null.
            throw new ArgumentOutOfRangeException("id.Name", id.Name, "Value not programmed");
        }
    }
}
