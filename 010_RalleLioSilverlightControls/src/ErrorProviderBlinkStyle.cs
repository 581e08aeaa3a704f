/*
 * Declares three blink choices for an error icon; BlinkIfDifferentError is the zero default.
 */
using System.Windows;
namespace RalleLio.Silverlight.Controls
{
	public enum ErrorProviderBlinkStyle
	{
		BlinkIfDifferentError,
		AlwaysBlink,
		NeverBlink
	}
}
