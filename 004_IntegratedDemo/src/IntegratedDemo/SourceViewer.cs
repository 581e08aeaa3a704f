namespace IntegratedDemo
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Browser;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Represents a SourceViewer object.
    /// </summary>
    [ContentProperty("Files")]
    public class SourceViewer : Control
    {
        /// <summary>
        /// This is created once in the constructor, and the reference never changes.
        /// </summary>
        private Collection<SourceFile> _files;

        /// <summary>
        /// Gets a collection that represents all source files,
        /// that will be shown by this instance of <see cref="SourceViewer"/>.
        /// </summary>
        public Collection<SourceFile> Files
        {
            // There is no setter. Markup fills this through ContentProperty by adding files to the
            // existing collection.
            get
            {
                return _files;
            }
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="SourceViewer" /> class.
        ///</summary>
        public SourceViewer()
        {
            _files = new Collection<SourceFile>();
            // The viewer registers itself with MainPage only after it is loaded, not when it is
            // constructed.
            this.Loaded += delegate
            {
                MainPage.SetSourceViewer(this);
            };
        }
    }
}
