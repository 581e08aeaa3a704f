/*
 * Declares two insert positions relative to a separator; BeforeSeparator is zero.
 */
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
	public enum InsertType
	{
		BeforeSeparator, AfterSeparator
	}
}
