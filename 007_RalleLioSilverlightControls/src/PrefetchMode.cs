/*
 * Adds the PrefetchMode enum to the partial DataGrid class; Auto is the zero value, so it is what
 * an unset field of this type holds.
 */
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
    public partial class DataGrid :  INotifyPropertyChanged
    {
        #region[PrefetchMode]

        /// <summary>
        /// enumerates the prefetch modes
        /// </summary>
        [Category("Performance")]
        public enum PrefetchMode
        {
            Auto = 0,
            Enabled = 1,
            Disabled = 2
        }

        #endregion
    }
}
