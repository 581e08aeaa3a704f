/*
 * Design-time initializer named by the date-time picker's feature attribute; it only runs the base
 * defaults.
 */
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;

namespace Extensions.Common.VisualStudio.Design
{
	internal class ExtensionsControlInitializer : DefaultInitializer
	{
		public override void InitializeDefaults(ModelItem item)
		{
			base.InitializeDefaults(item);
		}
	}
}
