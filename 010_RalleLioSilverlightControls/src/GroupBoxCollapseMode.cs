/*
 * Declares three group box collapse targets; CollapseToPrimaryHeader is the zero default.
 */
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
	public enum GroupBoxCollapseMode
	{
		CollapseToPrimaryHeader, 
		CollapseToSecondaryHeader, 
		CollapseToBothHeaders
	}
}
