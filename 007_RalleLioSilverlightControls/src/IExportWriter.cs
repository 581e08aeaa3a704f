using System.Windows;
using System.IO;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a specific provider for exporting the DataGrid's content
    /// </summary>
    public interface IExportWriter
    {
        /// <summary>
        /// Initializes the provider's resources
        /// </summary>
        bool Create(Stream stream);

        /// <summary>
        /// Closes the provider's resources
        /// </summary>
        void Close();

        /// <summary>
        /// Causes the provider's to begin a new row
        /// </summary>
        void BeginRow();

        /// <summary>
        /// Causes the provider's to end an active row
        /// </summary>
        void EndRow();

        /// <summary>
        /// Causes the provider's to add a new column in the active row
        /// </summary>
        /// <param name="text">The text content of the column</param>
        void AddColumn(string text);

        /// <summary>
        /// Causes the provider's to add a new column in the active row
        /// </summary>
        /// <param name="value">The deserializable content of the column</param>
        void AddColumn(object value);

    }
}
