using System;
using System.Windows;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Provides data for the DragOver and DragDrop events of the DragDropManager.
    /// </summary>
    public class DragEventArgs : EventArgs
    {
        public DragEventArgs(object data, double x, double y, FrameworkElement dragElement, FrameworkElement dropElement)
        {
            Data = data;
            X = x;
            Y = y;
            DragElement = dragElement;
            DropElement = dropElement;
        }

        /// <summary>
        /// Gets the dragged data.
        /// </summary>
        public object Data { get; private set; }

        /// <summary>
        /// Gets the pointer position relative to the dragged element.
        /// </summary>
        public double X { get; private set; }

        public double Y { get; private set; }

        /// <summary>
        /// Gets the element being dragged.
        /// </summary>
        public FrameworkElement DragElement { get; private set; }

        /// <summary>
        /// Gets the element under the pointer.
        /// </summary>
        public FrameworkElement DropElement { get; private set; }
    }

    /// <summary>
    /// Provides data for the ItemDragStarting event; a handler sets the dragged Data or cancels the drag.
    /// </summary>
    public class DragCancelEventArgs : EventArgs
    {
        public DragCancelEventArgs(double x, double y, FrameworkElement dragElement, object data)
        {
            X = x;
            Y = y;
            DragElement = dragElement;
            Data = data;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public FrameworkElement DragElement { get; private set; }

        /// <summary>
        /// Gets or sets the data that the drag carries.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the drag should not start.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Provides data for the ItemDragging event; a handler sets the FeedbackContent shown beside the pointer.
    /// </summary>
    public class DragFeedbackEventArgs : EventArgs
    {
        public DragFeedbackEventArgs(object data, double x, double y, FrameworkElement dragElement, FrameworkElement hitElement, MouseEventArgs mouseArgs)
        {
            Data = data;
            X = x;
            Y = y;
            DragElement = dragElement;
            HitElement = hitElement;
            MouseArgs = mouseArgs;
        }

        public object Data { get; private set; }

        public double X { get; private set; }

        public double Y { get; private set; }

        public FrameworkElement DragElement { get; private set; }

        /// <summary>
        /// Gets the registered element under the pointer, or null.
        /// </summary>
        public FrameworkElement HitElement { get; private set; }

        public MouseEventArgs MouseArgs { get; private set; }

        /// <summary>
        /// Gets or sets the content shown in the drag popup.
        /// </summary>
        public object FeedbackContent { get; set; }
    }
}
