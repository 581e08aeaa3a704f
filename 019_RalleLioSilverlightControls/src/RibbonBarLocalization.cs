using System;
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Represents the base class for all ribbon localization classes
	/// </summary>
	public abstract class RibbonBarLocalizationBase
	{
		/// <summary>
		/// Returns a string, based on the given parameter
		/// </summary>
		/// <param name="name">Enum value</param>
		/// <returns>String value</returns>
		public abstract string GetString(RibbonLocalizationNames name);
	}
	/// <summary>
	/// Represents default RalleLioRibbonBar localalization class
	/// </summary>
	public class RibbonBarLocalization : RibbonBarLocalizationBase
	{
		/// <summary>
		/// Returns a string, based on the given parameter
		/// </summary>
		/// <param name="name">Enum value</param>
		/// <returns>String value</returns>
		public override string GetString(RibbonLocalizationNames name)
		{
			// Each case maps one menu entry to its default English text; subclasses override
			// GetString to supply other languages.
			switch (name)
			{
				case RibbonLocalizationNames.MinimizeRibbonMenuItem:
					return "Minimize the Ribbon";
				case RibbonLocalizationNames.ShowQuickAccessToolBarAboveRibbonMenuItem:
					return "Show QuickAccessToolBar Above the Ribbon";
				case RibbonLocalizationNames.ShowQuickAccessToolBarBelowRibbonMenuItem:
					return "Show QuickAccessToolBar Below the Ribbon";
				case RibbonLocalizationNames.CustomizeQuickAccessToolBar:
					return "Customize Quick Access Toolbar";
			}
			// Names with no case here return null, so callers must handle a missing text.
			return null;
		}
	}
}
