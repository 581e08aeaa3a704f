/*
 * Event arguments that pair a row's hierarchy item with the element showing its details; private
 * setters fix both values at construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace RalleLio.Silverlight.Controls
{
    public class RowDetailsEventArgs : EventArgs
	{
		public RowDetailsEventArgs(HierarchyItem rowItem, FrameworkElement rowDetailsElement)
		{
            this.RowItem = rowItem;
            this.RowDetailsElement = rowDetailsElement;
		}

        public FrameworkElement RowDetailsElement
        {
            get;
            private set;
        }

        public HierarchyItem RowItem
        {
            get;
            private set;
        }
	}
}
