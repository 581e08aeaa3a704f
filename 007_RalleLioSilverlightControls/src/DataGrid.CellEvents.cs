using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RalleLio.Utilities;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using RalleLio.Silverlight;
using System.Linq.Expressions;
using System.Windows.Printing;

namespace RalleLio.Silverlight.Controls
{
	public partial class DataGrid : UserControl, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Handlers receive the caller's args instance and may change it to alter how the exported
		/// cell is formatted. The caller reads the result from the same object.
		/// </summary>
		protected internal virtual void OnCellDataExportFormat(CellDataExportEventArgs args)
		{
			if (z != null)
			{
				z(this, args);
			}
		}

		/// <summary>
		/// Fired when the cell value is needed.
		/// </summary>
		public event CellValueNeededEventHandler CellValueNeeded
		{
			// Combining onto a null field creates the delegate. Removing the last handler sets the
			// field back to null, which is why every raise method tests for null first.
			add { ar += value; }
			// Removing a handler that was never added leaves the list unchanged and does not
			// throw.
			remove { ar -= value; }
		}

		/// <summary>
		/// Fired when the cell value is changing.
		/// </summary>
		public event CellValueChangingEventHandler CellValueChanging
		{
			add { at += value; }
			remove { at -= value; }
		}

		/// <summary>
		/// Fired when the cell value is changed.
		/// </summary>
		public event CellEventHandler CellValueChanged
		{
			add { au += value; }
			remove { au -= value; }
		}

		/// <summary>
		/// Fired when the grid cell selection is changing.
		/// </summary>
		public event CellEventHandler CellSelectionChanged
		{
			add { av += value; }
			remove { av -= value; }
		}

		/// <summary>
		/// Raises the CellValueNeeded event.
		/// </summary>
		/// <param name="rowItem">The row item</param>
		/// <param name="colItem">The column item</param>
		/// <param name="CellValue">The out cell value. This value will be set to Cell value property.</param>
		protected internal virtual void OnCellValueNeeded(HierarchyItem rowItem, HierarchyItem colItem, out object CellValue)
		{
			// The out parameter must be assigned on every path; null here means no CellValueNeeded
			// subscriber exists.
			CellValue = null;
			if (ar != null)
			{
				CellValueNeededEventArgs args = new CellValueNeededEventArgs(rowItem, colItem);
				ar(this, args);
				// A handler that leaves CellValue null yields an empty string, so callers see null
				// only when nobody subscribed and "" when a subscriber supplied nothing.
				CellValue = args.CellValue != null ? (object)args.CellValue : (object)"";
			}
		}

		/// <summary>
		/// Raises the CellValueChanging event.
		/// </summary>
		/// <param name="rowItem">The row of cell.</param>
		/// <param name="columnItem">The column of cell.</param>
		/// <param name="newValue">The new valie.</param>
		/// <returns>True if the operation was canceled.</returns>
		protected internal bool OnCellValueChanging(HierarchyItem rowItem, HierarchyItem columnItem, object newValue)
		{
			// Returns true to mean cancelled, which is the reverse of an "allowed" flag. Callers
			// must skip the change on true.
			if (at != null)
			{
				// The GridCell and args are allocated only when at least one handler is attached.
				CellValueChangingEventArgs args = new CellValueChangingEventArgs(new GridCell(rowItem, columnItem, cellsArea), newValue);
				at(this, args);
				// All subscribers share one args object, so the last handler to write Cancel
				// decides the outcome. A later handler can clear a cancel set by an earlier one.
				if (args.Cancel)
				{
					return true;
				}
			}
			// With no subscribers the change is never vetoed.
			return false;
		}

		/// <summary>
		/// Raises the CellValueChanged Event
		/// </summary>
		/// <param name="rowItem">The cell row</param>
		/// <param name="columnItem">The cell column</param>
		protected internal void OnCellValueChanged(HierarchyItem rowItem, HierarchyItem columnItem)
		{
			if (au != null)
			{
				// A new GridCell wraps the row and column items on every raise, so handlers should
				// not rely on getting the same instance twice.
				CellEventArgs args = new CellEventArgs(new GridCell(rowItem, columnItem, cellsArea));
				au(this, args);
			}
		}

		/// <summary>
		/// Raises the CellSelectionChanged Event
		/// </summary>
		/// <param name="rowItem">The cell row</param>
		/// <param name="columnItem">The cell column</param>
		protected internal void OnCellSelectionChanged(HierarchyItem rowItem, HierarchyItem columnItem)
		{
			if (av != null)
			{
				// Raised only after the selection has moved, and it carries no cancel flag. Hosts
				// cannot veto the change here.
				CellEventArgs args = new CellEventArgs(new GridCell(rowItem, columnItem, cellsArea));
				av(this, args);
			}
		}

		/// <summary>
		/// Fired when a key is up and a cell has focus
		/// </summary>
		[Category("Action")]
		public event CellKeyEventHandler CellKeyUp
		{
			add { ab += value; }
			remove { ab -= value; }
		}


		/// <summary>
		/// Fired when a cell editor is being activated
		/// </summary>
		[Category("Action"), Description("Occurs when a cell editor is being activated")]
		public event CellEditorActivateEventHandler CellEditorActivate
		{
			add { ac += value; }
			remove { ac -= value; }
		}

		/// <summary>
		/// Fired when a cell editor has been activated
		/// </summary>
		[Category("Action"), Description("Occurs after the cell editor is activated.")]
		public event CellEventHandler CellEditorActivated
		{
			add { ad += value; }
			remove { ad -= value; }
		}

		/// <summary>
		/// Fired when a cell editor is being deactivated
		/// </summary>
		[Category("Action"), Description("Occurs when a cell editor is being deactivated")]
		public event CellEditorActivateEventHandler CellEditorDeActivate
		{
			add { ae += value; }
			remove { ae -= value; }
		}

		/// <summary>
		/// Fired when a cell editor has been deactivated
		/// </summary>
		[Category("Action"), Description("Occurs after the cell editor is deactivated.")]
		public event CellEventHandler CellEditorDeActivated
		{
			add { af += value; }
			remove { af -= value; }
		}

		/// <summary>
		/// Fired when a cell is validating
		/// </summary>
		[Category("Action"), Description("Occurs when a cell is validating")]
		public event CellCancelEventHandler CellValidating
		{
			add { ag += value; }
			remove { ag -= value; }
		}

		/// <summary>
		/// Fired when a cell is validated
		/// </summary>
		[Category("Action"), Description("Occurs when a cell is validated")]
		public event CellEventHandler CellValidated
		{
			add { ah += value; }
			remove { ah -= value; }
		}

		/// <summary>
		/// Fired when a cell edit is ending
		/// </summary>
		[Category("Action"), Description("Occurs when a cell edit is ending")]
		public event CellCancelEventHandler CellEndEdit
		{
			add { ai += value; }
			remove { ai -= value; }
		}


		/// <summary>
		/// Fired when a cell edit is begining
		/// </summary>
		[Category("Action"), Description("Occurs when a cell edit is begining")]
		public event CellCancelEventHandler CellBeginEdit
		{
			add { aj += value; }
			remove { aj -= value; }
		}

		/// <summary>
		/// Fired when the mouse button is down in a cell bounds
		/// </summary>
		[Category("Action"), Description("Occurs when the mouse button is down in a cell bounds")]
		public event CellMouseButtonEventHandler CellMouseDown
		{
			add { ak += value; }
			remove { ak -= value; }
		}

		/// <summary>
		/// Fired when the mouse button is released
		/// </summary>
		[Category("Action"), Description("Occurs when the mouse button is released")]
		public event CellMouseButtonEventHandler CellMouseUp
		{
			add { al += value; }
			remove { al -= value; }
		}

		/// <summary>
		/// Fired when the mouse button is clicked in cell bounds
		/// </summary>
		[Category("Action"), Description("Occurs when the mouse button is clicked in cell bounds")]
		public event CellMouseButtonEventHandler CellMouseClick
		{
			add { am += value; }
			remove { am -= value; }
		}

		/// <summary>
		/// Fired when the mouse button is double clicked in cell bounds
		/// </summary>
		[Category("Action"), Description("Occurs when the mouse button is double clicked in cell bounds")]
		public event CellMouseButtonEventHandler CellMouseDoubleClick
		{
			add { an += value; }
			remove { an -= value; }
		}

		/// <summary>
		/// Fired when the mouse pointer moves in cell bounds
		/// </summary>
		[Category("Action"), Description("Occurs when a cell edit is ending")]
		public event CellMouseEventHandler CellMouseMove
		{
			add { ao += value; }
			remove { ao -= value; }
		}


		/// <summary>
		/// Fired when the mouse pointer has entered cell bounds
		/// </summary>
		[Category("Action"), Description("Occurs when the mouse pointer has left cell bounds")]
		public event CellEventHandler CellMouseEnter
		{
			add { ap += value; }
			remove { ap -= value; }
		}


		/// <summary>
		/// Fired when the mouse pointer has left cell bounds
		/// </summary>
		[Category("Action"), Description("Occurs when the mouse pointer has left cell bounds")]
		public event CellEventHandler CellMouseLeave
		{
			add { aq += value; }
			remove { aq -= value; }
		}

		/// <summary>
		/// Raises the CellKeyDown Event
		/// </summary>
		/// <param name="args">The event args</param>
		protected virtual void OnCellKeyDown(CellKeyEventArgs args)
		{
			// Raising with no subscribers does nothing.
			if (aa != null)
			{
				aa(this, args);
			}
		}

		/// <summary>
		/// Raises the CellKeyUp Event
		/// </summary>
		/// <param name="args">The event args</param>
		protected virtual void OnCellKeyUp(CellKeyEventArgs args)
		{
			if (ab != null)
			{
				ab(this, args);
			}
		}

		/// <summary>
		/// Raises the CellMouseClick Event
		/// </summary>
		/// <param name="args">The event args</param>
		protected virtual void OnCellMouseClick(CellMouseButtonEventArgs args)
		{
			if (am != null)
			{
				am(this, args);
			}
		}

		/// <summary>
		/// Raises the CellMouseDoubleClick Event
		/// </summary>
		/// <param name="args">The event args</param>
		protected virtual void OnCellMouseDoubleClick(CellMouseButtonEventArgs args)
		{
			if (an != null)
			{
				an(this, args);
			}
		}

		/// <summary>
		/// Raises the CellValidating Event
		/// </summary>
		/// <param name="args">The event args</param>
		protected virtual void OnCellValidating(CellCancelEventArgs args)
		{
			// CellCancelEventArgs is passed through unchanged, so a handler's Cancel flag is
			// visible to the caller once this returns.
			if (ag != null)
			{
				ag(this, args);
			}
		}

		/// <summary>
		/// Raises the CellValidated Event
		/// </summary>
		/// <param name="args">The event args</param>
		protected virtual void OnCellValidated(CellEventArgs args)
		{
			if (ah != null)
			{
				ah(this, args);
			}
		}

		/// <summary>
		/// Raises the CellDataAggregation event
		/// </summary>
		/// <param name="args">The event args.</param>
		protected virtual void OnCellDataAggregation(CellDataAggregationEventArgs args)
		{
			// Aggregation handlers write into the shared args, so the value the caller reads
			// reflects whichever handler ran last.
			if (w != null)
			{
				w(this, args);
			}
		}

		/// <summary>
		/// Handlers may set Cancel on the passed args. This method does not read it, so a cancel
		/// takes effect only where the caller inspects args after the call.
		/// </summary>
		protected virtual void OnCellBeginEdit(CellCancelEventArgs args)
		{
			if (aj != null)
			{
				aj(this, args);
			}
		}

		/// <summary>
		/// As with begin edit, any Cancel set by a handler is left on args for the caller to act
		/// on.
		/// </summary>
		protected virtual void OnCellEndEdit(CellCancelEventArgs args)
		{
			if (ai != null)
			{
				ai(this, args);
			}
		}


		protected virtual void OnCellMouseEnter(CellEventArgs args)
		{
			if (ap != null)
			{
				ap(this, args);
			}
		}

		protected virtual void OnCellMouseLeave(CellEventArgs args)
		{
			if (aq != null)
			{
				aq(this, args);
			}
		}

		protected virtual void OnCellMouseDown(CellMouseButtonEventArgs args)
		{
			if (ak != null)
			{
				ak(this, args);
			}
		}

		protected virtual void OnCellMouseUp(CellMouseButtonEventArgs args)
		{
			if (al != null)
			{
				al(this, args);
			}
		}

		protected virtual void OnCellMouseMove(CellMouseEventArgs args)
		{
			if (ao != null)
			{
				ao(this, args);
			}
		}


		/// <summary>
		/// Fires when a hierarchy item is expanded/collapsed
		/// </summary>
		public event HierarchyItemEventHandler HierarchyItemExpanded
		{
			// One event covers both expanding and collapsing, so handlers must check the item's
			// state to tell which occurred.
			add { aw += value; }
			remove { aw -= value; }
		}

		/// <summary>
		/// Fires when a hierarchy item is clicked
		/// </summary>
		public event HierarchyItemMouseButtonEventHandler HierarchyItemMouseClick
		{
			add { ax += value; }
			remove { ax -= value; }
		}


		/// <summary>
		/// Fires when the mouse button is pressed on a hierarchy item
		/// </summary>
		public event HierarchyItemMouseButtonEventHandler HierarchyItemMouseDown
		{
			add { ay += value; }
			remove { ay -= value; }
		}


		/// <summary>
		/// Fires when the mouse button is released on a hierarchy item
		/// </summary>
		public event HierarchyItemMouseButtonEventHandler HierarchyItemMouseUp
		{
			add { az += value; }
			remove { az -= value; }
		}
	}
}
