/*
 * Registered by the table builder for the InputBase type; it applies only the designer's base
 * defaults and sets no property values of its own.
 */
using Microsoft.Windows.Design.Model;
using System.Windows.Markup;

namespace BelveVik.Common.VisualStudio.Design.Controls
{
    public class EditorsInitializer : DefaultInitializer
    {
        public EditorsInitializer()
        {
        }

        public override void InitializeDefaults(Microsoft.Windows.Design.Model.ModelItem item)
        {
            base.InitializeDefaults(item);
        }
    }
}
