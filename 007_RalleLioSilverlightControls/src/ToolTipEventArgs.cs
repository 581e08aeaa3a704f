/*
 * Event arguments for a cell's tooltip, identified by its row and column hierarchy items, which
 * cannot change after construction. A handler can fill ToolTipContent and set Handled; these start
 * as null and false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using RalleLio.Silverlight.Utilities;
using RalleLio.Silverlight.Controls;
using System.Windows.Threading;

namespace RalleLio.Silverlight.Controls
{
    public class ToolTipEventArgs : EventArgs
    {
        #region[Fields]

        private object tooltipContent;
        private HierarchyItem rowItem;
        private HierarchyItem columnItem;
        private bool handled;
        #endregion

        #region[Constructor]

        public ToolTipEventArgs(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            this.rowItem = rowItem;
            this.columnItem = columnItem;
        }

        #endregion

        #region[Properties]

        public HierarchyItem RowItem
        {
            get
            {
                return this.rowItem;
            }
        }

        public HierarchyItem ColumnItem
        {
            get
            {
                return this.columnItem;
            }
        }

        /// <summary>
        /// A plain flag that nothing in this class reads; what it does depends on the code that
        /// raises the event and checks it afterwards.
        /// </summary>
        public bool Handled
        {
            get { return this.handled; }
            set { this.handled = value; }
        }
        public object ToolTipContent
        {
            get { return tooltipContent; }
            set
            {
                tooltipContent = value;
            }
        }

        #endregion
    }
}
