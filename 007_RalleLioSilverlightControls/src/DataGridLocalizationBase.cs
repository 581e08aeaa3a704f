using System.Windows;
using System.Windows.Browser;


namespace RalleLio.Silverlight.Controls {
    /// <summary>
    /// Represents an abstract class used by the DataGrid for localization purpose.
    /// </summary>
    public abstract class DataGridLocalizationBase {

        /// <summary>
        /// When overridden shall return the localization string associated with the LocalizationNames property.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <returns>The localized string if such exists.</returns>
        public abstract string GetString(LocalizationNames name);
    }

}
