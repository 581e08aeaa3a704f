/*
 * Turns mouse clicks, double clicks, button releases and editor keys into grid behaviour: value
 * sorting from header clicks, cell and header events, in-place cell editing, and selection of
 * header ranges or cell rectangles. Only one editor is open at a time; its element and cell are
 * kept in activeEditor. ShowEditor opens it and HideEditor closes it, and every click, double
 * click or Enter/Escape key goes through HideEditor first. UpdateSelection builds the selection
 * from selectStartPosition to currentPosition. It reads and writes the shared range fields, and
 * these are only valid between BeginSelectionUpdate and EndSelectionUpdate. The keyboard anchor
 * cells it sets are later read by keyboard selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace RalleLio.Silverlight.Controls
{
    public partial class DataGrid : UserControl, INotifyPropertyChanged, IDisposable
    {


        // #INTERACTIONS --------------------------------------------------------

        #region #INTERACTIONS

        #region MOUSE

        #region FUNCTIONS

        private void HandleMouseClick(MouseButtonEventArgs e, MouseButton changedButton)
        {
            // if a context menu is opened close it
            if (contextMenu.Visibility == Visibility.Visible)
            {
                // A click anywhere first dismisses an open context menu, before the click is
                // handled in any other way.
                contextMenu.Close();
            }


            // if an editor is active check and activate or deactivate it
            if (activeEditor.Editor != null)
            {
                // Outputs of the cells hit test; null items and -1 indices mean no cell has been
                // found yet.
                HierarchyItem colItem = null;
                HierarchyItem rowItem = null;
                int colLeafIndex = -1;
                int rowLeafIndex = -1;

                // determine what cell is at the mouse position
                cellsArea.HitTest(currentPosition, ref colItem, ref rowItem, ref colLeafIndex, ref rowLeafIndex);

                // if the cell is the activeEditor cell then update the selection
                if (activeEditor.Cell.RowItem == rowItem && activeEditor.Cell.ColumnItem == colItem)
                {
                    // A click inside the cell being edited keeps the editor open and only
                    // recomputes the selection. Processing then carries on below, so a left click
                    // runs UpdateSelection a second time at the end.
                    UpdateSelection();
                }
                else
                {
                    // hide the editor
                    if (!HideEditor(EditorActivationFlags.MOUSE_CLICK, null, true)) return;
                }
            }


            // detects if the mouse position is in areas where there are visual items with hierarchy 
            bool isHierarchyButtonClick = false;
            // Returns the header item under the pointer, or null when the point is not over either
            // hierarchy. The flag is set when the click hit the item's expand/collapse button.
            HierarchyItem item = HitTest(currentPosition, ref isHierarchyButtonClick);



            // if the mouse position is in hierarchy item area 
            if (item != null)
            {
                // raise event
                OnHierarchyItemMouseClick(item, e, changedButton);

                // A header click sorts only while the left button is still down, not on the expand
                // button, in Automatic sort mode, and on an item with no summary items. Repeated
                // clicks cycle: first ascending, second descending, third removes the value sort.
                if (isMouseLeftButtonDown && !isHierarchyButtonClick && item.SortMode == GridItemSortMode.Automatic && item.SummaryItems.Count == 0)
                {
                    // The cursor is saved and Wait is shown while the sort runs; the saved cursor
                    // is put back after the branch.
                    Cursor cursor = Cursor;
                    Cursor = System.Windows.Input.Cursors.Wait;

                    // A columns-hierarchy item is checked against sortColumnItem and
                    // rowsSortingByValIsDESC. A rows-hierarchy item uses sortRowItem and
                    // columnsSortingByValIsDESC.
                    if (item.IsColumnsHierarchyItem)
                    {
                        // Clicking an item other than the one currently sorted always starts with
                        // the non-descending sort (false).
                        if (sortColumnItem != item)
                        {
                            this.SortByValueInternal(item, false);
                        }
                        else
                        {
                            // Example: click column A gives A ascending, click A again gives
                            // descending, and a third click removes the sort on A.
                            if (!rowsSortingByValIsDESC)
                            {
                                this.SortByValueInternal(item, true);
                            }
                            else
                            {
                                this.RemoveValueSort(item);
                            }
                        }
                    }
                    else
                    {
                        // Same three-step cycle for row header items, using the row sort state.
                        if (sortRowItem != item)
                        {
                            this.SortByValueInternal(item, false);
                        }
                        else
                        {
                            if (!columnsSortingByValIsDESC)
                            {
                                this.SortByValueInternal(item, true);
                            }
                            else
                            {
                                this.RemoveValueSort(item);
                            }
                        }
                    }
                    // Restores the cursor saved before sorting.
                    Cursor = cursor;
                }
            }
            else
            {
                // No header under the pointer, so look for a cell. A miss returns at once, without
                // touching the selection.
                HierarchyItem colItem = null;
                HierarchyItem rowItem = null;
                int colLeafIndex = -1;
                int rowLeafIndex = -1;

                // determine what cell is at the mouse position
                if (!cellsArea.HitTest(currentPosition, ref colItem, ref rowItem, ref colLeafIndex, ref rowLeafIndex)) return;
                // raise event
                OnCellMouseClick(new CellMouseButtonEventArgs(new GridCell(rowItem, colItem, this.CellsArea), e, changedButton));
            }


            // update the selection 
            if (changedButton == MouseButton.Left)
            {
                // Only the left button changes the selection; right and middle clicks raise their
                // events but leave the selection as it was.
                UpdateSelection();
            }
        }

        /// <summary>
        /// An open editor must close first with the MOUSE_DBLCLICK trigger. If its deactivation
        /// flags do not allow that, or a handler cancels, the whole double click is ignored.
        /// </summary>
        private void HandleMouseDoubleClick(MouseButtonEventArgs e, MouseButton changedButton)
        {
            // if the activeEditor is present hide it
            if (activeEditor.Editor != null)
            {
                if (!HideEditor(EditorActivationFlags.MOUSE_DBLCLICK, null, true)) return;
            }

            // if the mouse position is in hierarchy item area raise the MouseDoubleClick and change 
            // the expanded state for the item if its associated hierarchy is DoubleClickExpandCollapseEnabled
            bool isHierarchyButtonClick = false;
            // Same header hit test as a single click; the button flag is not used here.
            HierarchyItem item = HitTest(currentPosition, ref isHierarchyButtonClick);
            if (item != null)
            {
                // The header double-click event is raised before the item is expanded or
                // collapsed.
                OnHierarchyItemMouseDoubleClick(item, e, changedButton);
                // The expanded state is toggled only for items that allow double-click
                // expand/collapse.
                if (item.DoubleClickExpandCollapseEnabled)
                {
                    item.Expanded = !item.Expanded;
                }
                // The item is selected in its own hierarchy whether or not it was toggled, and
                // Refresh redraws the changed layout.
                item.Hierarchy.SelectItem(item);
                this.Refresh();
            }
            else
            {
                // detects if there is a cell under cursor
                HierarchyItem colItem = null;
                // Outputs of the cells hit test, starting as 'not found'.
                HierarchyItem rowItem = null;
                int colLeafIndex = -1;
                int rowLeafIndex = -1;

                // A double click outside both headers and cells returns here, which also skips
                // RefreshMouseCursor.
                if (!cellsArea.HitTest(currentPosition, ref colItem, ref rowItem, ref colLeafIndex, ref rowLeafIndex)) return;
                // The cell event is raised before ShowEditor, which still applies its own lock,
                // template and activation-flag checks. A double click on a cell that cannot be
                // edited therefore still raises the event.
                OnCellMouseDoubleClick(new CellMouseButtonEventArgs(new GridCell(rowItem, colItem, this.CellsArea), e, changedButton));

                // show the editor
                ShowEditor(rowItem, colItem, EditorActivationFlags.MOUSE_DBLCLICK);
            }


            // Recomputes the mouse cursor after the header toggle or editor activation.
            RefreshMouseCursor();
        }

        #region LOOKUP EDITOR PROPERTIES / METHODS / EVENTS

        /// <summary>
        /// Shows the editor associated with the specified grid cell. 
        /// </summary>
        /// <param name="cell">Represents the grid cell for which the editor should be made visible.</param>
        public void ShowEditor(GridCell cell)
        {
            // A null cell is ignored.
            if (cell == null) return;
            ShowEditor(cell.RowItem, cell.ColumnItem);
        }

        /// <summary>
        /// Shows the editor associated with the grid cell specified by its row and column grid items. 
        /// </summary>
        /// <param name="rowItem">Represents the grid hierarchy item from the row hierarchy whose coordinates identifies the row part of the grid cell.</param>
        /// <param name="colItem">Represents the grid hierarchy item from the column hierarchy whose coordinates identifies the column part of the grid cell.</param>
        public void ShowEditor(HierarchyItem rowItem, HierarchyItem colItem)
        {
            // Both coordinates are needed to resolve the cell. A cell without an edit template is
            // rejected early, before the PROGRAMMATIC activation is attempted.
            if (rowItem == null || colItem == null) return;
            // The edit template is looked up per row/column pair; the private overload fetches it
            // again.
            DataTemplate template = this.CellsArea.GetCellEditTemplate(rowItem, colItem);

            if (template == null) return;
            // Programmatic opening still needs PROGRAMMATIC among the cell's activation flags, or
            // nothing happens.
            ShowEditor(rowItem, colItem, EditorActivationFlags.PROGRAMMATIC, null);
        }


        #endregion



        /// <summary>
        /// Convenience overload for mouse triggers, which have no key arguments.
        /// </summary>
        private void ShowEditor(HierarchyItem rowItem, HierarchyItem colItem, EditorActivationFlags activationFlag)
        {
            // Passes null key arguments, so the cancellable args carry no key.
            ShowEditor(rowItem, colItem, activationFlag, null);
        }

        /// <summary>
        /// Opens the editor for one cell. Checks run in this order: locked cell, editor already
        /// open, missing template, then trigger not allowed. The cancellable handlers run next, and
        /// only then is the template loaded and bound.
        /// </summary>
        private void ShowEditor(HierarchyItem rowItem, HierarchyItem colItem, EditorActivationFlags activationFlag, KeyEventArgs keyArgs)
        {
            // exit if the cell is locked or an editor is already active
            if (this.CellsArea.IsLockedCell(rowItem, colItem)) return;
            // Only one editor can be open. A call made while one is open does nothing, so callers
            // must hide the current editor first.
            if (activeEditor.Editor != null) return;

            // Without an edit template there is nothing to load, so the cell is not editable.
            DataTemplate template = this.CellsArea.GetCellEditTemplate(rowItem, colItem);
            if (template == null) return;

            // check if the required editor flags are valid , else exit
            EditorActivationFlags flagsAct = this.CellsArea.GetCellEditorActivationFlags(rowItem, colItem);
            // Bitwise test of the trigger against the cell's allowed triggers. Example:
            // MOUSE_DBLCLICK passed, but the cell only allows PROGRAMMATIC, gives 0, so nothing
            // happens.
            if ((flagsAct & activationFlag) == 0) return;




            // The GridCell is only built when at least one of the three handler fields is set;
            // otherwise it stays null.
            GridCell gridCellToEdit = null;
            // These are the three fields used below for the cancellable activation call, the
            // begin-edit call and the post-activation call.
            if (ac != null || aj != null || ad != null)
            {
                gridCellToEdit = new GridCell(rowItem, colItem, this.CellsArea);
            }


            // rise event CellEditorActivate
            if (ac != null)
            {
                // The args carry the cell, the trigger and any key arguments that caused the
                // activation.
                EditorActivationCancelEventArgs args = new EditorActivationCancelEventArgs(gridCellToEdit,
                   activationFlag, keyArgs);
                // The handler runs before anything changes, so a cancel leaves the grid exactly as
                // it was.
                ac(this, args);
                // Cancelled: no template is loaded and no editor is recorded.
                if (args.Cancel) return;
            }


            // rise event CellBeginEdit
            if (aj != null)
            {
                // A cancel from begin-edit also stops activation before any element is created.
                CellCancelEventArgs e = new CellCancelEventArgs(gridCellToEdit);
                // OnCellBeginEdit is only called when aj is set.
                this.OnCellBeginEdit(e);
                // Cancelled at begin-edit; nothing has been changed yet.
                if (e.Cancel) return;
            }


            // Cleared so that EnsureEditorFocus below tries to focus the new editor;
            // Editor_GotFocus sets it back to true.
            this.isActiveEditorFocused = false;

            // load the content template 
            FrameworkElement element = null;
            // A template that fails to load leaves element null. No editor becomes active, but the
            // cell is still refreshed and ad is still raised.
            try { element = template.LoadContent() as FrameworkElement; }
            catch (Exception) { }

            // if the template contains an element activate it as the editor
            if (element != null)
            {
                // init Editor/Column/Row and bind editor to data context 
                object context = cellsArea.GetCellDataContext(rowItem, colItem);
                // A null data context leaves the loaded element's DataContext untouched.
                if (context != null)
                {
                    // The editor's bindings resolve against the cell's data context, which is how
                    // values reach the editor and are later pushed back.
                    element.DataContext = context;
                }


                // From here activeEditor.Editor is non-null, which the other methods treat as 'an
                // editor is open'.
                this.activeEditor.Editor = element;
                // The row and column are stored so that HideEditor can find the cell's flags and
                // values after the mouse has moved away.
                this.activeEditor.RowItem = rowItem;
                this.activeEditor.ColumnItem = colItem;

                // Releases any mouse capture held by the grid canvas, so mouse input is no longer
                // routed to the canvas while the editor is in use.
                gridCanvas.ReleaseMouseCapture();
                // Handlers attached here are removed by UnWireEditorEvents on both close paths of
                // HideEditor.
                WireEditorEvents();

                // The edited cell is remembered as a hash of its column and row items, in that
                // order.
                cellsArea.lastEditCellHash = DataGrid.ComputeHash(colItem, rowItem);
            }

            // refresh
            cellsArea.RefreshCell(colItem, rowItem);



            // rise event CellEditorActivated
            if (ad != null)
            {
                // Raised after the refresh, with the GridCell built earlier.
                ad(this, new CellEventArgs(gridCellToEdit));
            }



            // focus the editor only if active editor and is control
            EnsureEditorFocus();
        }

        /// <summary>
        /// Focuses the editor only if it is a Control that does not already have focus. It calls
        /// Focus once now and once again through the dispatcher, after the current work such as the
        /// cell refresh has run.
        /// </summary>
        private void EnsureEditorFocus()
        {
            // Non-Control editors cannot take keyboard focus this way and are skipped.
            if (activeEditor.Editor != null && activeEditor.Editor is Control && !isActiveEditorFocused)
            {
                ((Control)activeEditor.Editor).Focus();
                // The delegate reads activeEditor.Editor when it runs, not when it is queued.
                this.Dispatcher.BeginInvoke(delegate
                {
                    ((Control)activeEditor.Editor).Focus();
                });
            }
        }

        /// <summary>
        /// Attaches focus tracking and key handling to the open editor; UnWireEditorEvents must
        /// remove the same set.
        /// </summary>
        private void WireEditorEvents()
        {
            // Guards the casts below; with no open editor nothing is attached.
            if (activeEditor.Editor != null)
            {
                ((UIElement)activeEditor.Editor).GotFocus += new RoutedEventHandler(Editor_GotFocus);
                ((UIElement)activeEditor.Editor).LostFocus += new RoutedEventHandler(Editor_LostFocus);
                ((UIElement)activeEditor.Editor).KeyDown += new KeyEventHandler(Editor_KeyDown);

                // Editors implementing IEditorBase also report keys through EditorKeyPressed, and
                // those keys are handled like KeyDown.
                IEditorBase editorBase = activeEditor.Editor as IEditorBase;
                if (editorBase != null)
                {
                    // Same Escape/Enter handling as Editor_KeyDown.
                    editorBase.EditorKeyPressed += new EventHandler<KeyEventArgs>(editor_EditorKeyPressed);
                }
            }
        }

        /// <summary>
        /// Detaches the handlers added by WireEditorEvents. New delegate instances still remove the
        /// earlier ones, because delegate equality compares target and method.
        /// </summary>
        private void UnWireEditorEvents()
        {
            // With no editor open there is nothing to detach.
            if (activeEditor.Editor != null)
            {
                ((UIElement)activeEditor.Editor).GotFocus -= new RoutedEventHandler(Editor_GotFocus);
                ((UIElement)activeEditor.Editor).LostFocus -= new RoutedEventHandler(Editor_LostFocus);
                ((UIElement)activeEditor.Editor).KeyDown -= new KeyEventHandler(Editor_KeyDown);

                // Mirrors the IEditorBase subscription in WireEditorEvents.
                IEditorBase editorBase = activeEditor.Editor as IEditorBase;
                if (editorBase != null)
                {
                    // Removes the EditorKeyPressed handler added in WireEditorEvents.
                    editorBase.EditorKeyPressed -= new EventHandler<KeyEventArgs>(editor_EditorKeyPressed);
                }
            }
        }

        /// <summary>
        /// Escape cancels the edit and Enter commits it. Any other key is left to the editor.
        /// </summary>
        private void editor_EditorKeyPressed(object sender, KeyEventArgs e)
        {
            // The edited cell is captured before CloseEditor, so it can be selected again once the
            // editor is gone.
            if (e.Key == Key.Escape)
            {
                // Cell captured here so it can be re-selected after the editor closes.
                GridCell selCell = this.CellsArea.EditCell;
                // If HideEditor refuses, the editor stays open, but the key is still marked
                // handled and the cell is still selected.
                CloseEditor(true);
                // Marked handled so the key is not processed further as grid navigation.
                e.Handled = true;
                // Re-selects the captured cell after the editor has closed.
                this.CellsArea.SelectCell(selCell);
                // Redraws so the re-selected cell and the closed editor are shown.
                this.Refresh();
            }
            else if (e.Key == Key.Enter)
            {
                // Enter branch: same capture of the edited cell before committing.
                GridCell selCell = this.CellsArea.EditCell;
                // Enter commits the changes instead of cancelling them.
                CloseEditor(false);
                // Enter is marked handled like Escape.
                e.Handled = true;
                // Re-selects the captured cell after committing.
                this.CellsArea.SelectCell(selCell);
                // Redraws after the commit.
                this.Refresh();
            }
        }

        /// <summary>
        /// Same Escape/Enter handling as editor_EditorKeyPressed, for the standard KeyDown event of
        /// the editor element.
        /// </summary>
        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels the edit.
            if (e.Key == Key.Escape)
            {
                // The edited cell is captured before closing.
                GridCell selCell = this.CellsArea.EditCell;
                // Escape passes true, so the edit is cancelled.
                CloseEditor(true);
                // Escape is marked handled.
                e.Handled = true;
                // Re-selects the captured cell.
                this.CellsArea.SelectCell(selCell);
                // Redraws after cancelling.
                this.Refresh();
            }
            else if (e.Key == Key.Enter)
            {
                // Enter captures the cell the same way.
                GridCell selCell = this.CellsArea.EditCell;
                // Enter passes false, so the edit is committed.
                CloseEditor(false);
                // Enter is marked handled.
                e.Handled = true;
                // Re-selects the captured cell.
                this.CellsArea.SelectCell(selCell);
                // Redraws after committing.
                this.Refresh();
            }
        }

        private void Editor_GotFocus(object sender, RoutedEventArgs e)
        {
            // Records focus, so EnsureEditorFocus does not refocus an editor that already has it.
            this.isActiveEditorFocused = true;
        }
        private void Editor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus lets a later EnsureEditorFocus call focus the editor again.
            this.isActiveEditorFocused = false;
        }

        /// <summary>
        ///  Closes the active editor. If CancelChanges is false then the changes are commited else the changes are canceled.
        /// </summary>
        /// <param name="CancelChanges">Specifies if the changes should be commited or canceled .</param>
        public void CloseEditor(bool CancelChanges)
        {
            // if an editor is active check and activate or deactivate it
            if (activeEditor.Editor != null && activeEditor.Editor != null)
            {
                // CancelChanges is inverted into HideEditor's commit flag, using the PROGRAMMATIC
                // trigger. HideEditor's result is discarded, so a refused close is silent.
                HideEditor(EditorActivationFlags.PROGRAMMATIC, null, !CancelChanges);
            }
        }

        /// <summary>
        /// Returns true only when the editor was actually closed. It returns false with the editor
        /// still open when there is no editor, the trigger is not allowed, or a handler or
        /// validation cancels.
        /// </summary>
        private bool HideEditor(EditorActivationFlags deactivationFlag, KeyEventArgs keyArgs, bool commitChanges)
        {

            // Nothing is open, so nothing can be closed; callers treat false as 'stop'.
            if (activeEditor.Editor == null) return false;
            // Stays true unless the cell's deactivation flags include MOUSE_MOVE. In that case the
            // left-button-down state, and the canvas capture on the commit path, are not released
            // on close.
            bool moveMouseRelease = true;

            EditorActivationFlags flagsDAct = cellsArea.GetCellEditorDeActivationFlags(
                                        activeEditor.RowItem, activeEditor.ColumnItem);

            // The whole MOUSE_MOVE bit must be present to keep the mouse state.
            if ((flagsDAct & EditorActivationFlags.MOUSE_MOVE) == EditorActivationFlags.MOUSE_MOVE)
            {
                moveMouseRelease = false; ;
            }


            // Every bit of the trigger must be allowed. Example: MOUSE_CLICK against flags of
            // MOUSE_DBLCLICK|PROGRAMMATIC fails, so the click leaves the editor open.
            if ((flagsDAct & deactivationFlag) != deactivationFlag)
            {
                return false;
            }

            // RISE EVENT CellEditorDeActivate
            if (ae != null)
            {
                // The args carry the current cell, the trigger and any key arguments.
                EditorActivationCancelEventArgs args = new EditorActivationCancelEventArgs(activeEditor.Cell,
                       deactivationFlag, keyArgs);
                // The handler can veto closing.
                ae(this, args);
                // Vetoed: the editor stays open and nothing has been changed.
                if (args.Cancel) return false;
            }

            // The current cell value is read before anything else, so cancelled or failed paths
            // can write it back.
            object oldValue = this.CellsArea.GetCellValue(activeEditor.RowItem, activeEditor.ColumnItem);

            // EDITING WILL NOT BE COMMITED 
            #region EDITING WILL NOT BE COMMITED
            if (!commitChanges)
            {

                // RISE EVENT CellEndEdit 

                GridCell cellToCommit = new GridCell(activeEditor.RowItem, activeEditor.ColumnItem, this.CellsArea);
                // The end-edit args use the cell being cancelled.
                CellCancelEventArgs e = new CellCancelEventArgs(cellToCommit);
                // On the cancel path, end-edit is the only event raised before the editor closes.
                OnCellEndEdit(e);
                // End-edit handlers can keep the editor open even when changes are being
                // discarded.
                if (e.Cancel) return false;


                // close the editor cancel the editing here
                // but first make sure that Edit Value is the same as the orginial value
                try { this.CellsArea.SetCellValue(activeEditor.RowItem, activeEditor.ColumnItem, oldValue); }
                catch (Exception) { }
                // Handlers are removed while activeEditor.Editor is still set, because
                // UnWireEditorEvents reads it.
                UnWireEditorEvents();
                // The editor is closing, so it no longer counts as focused.
                isActiveEditorFocused = false;



                // In automatic mode, each bound property of the editor is re-bound with its own
                // ParentBinding. This creates a fresh binding expression that reads from the
                // source, replacing any value not yet pushed.
                if (!this.IsManualEditUpdateModeEnabled)
                {
                    // Kept in a local because activeEditor is cleared below.
                    FrameworkElement cEditor = activeEditor.Editor;
                    // update bindings to avoid binding override
                    foreach (DependencyProperty p in GetDependencyProperties(cEditor))
                    {
                        // A property without a binding is skipped.
                        BindingExpression bi = cEditor.GetBindingExpression(p);
                        if (bi != null)
                        {
                            // The template's binding is re-applied as it is.
                            Binding templateBinding = bi.ParentBinding;
                            // SetBinding with the same Binding replaces the expression, so the
                            // source value is read again.
                            cEditor.SetBinding(p, templateBinding);
                        }
                    }
                    // Caches are cleared so the cell is drawn again from its data, not from a
                    // cached element.
                    cellsArea.ClearElementsAndCellsCache();

                    // The cell is selected after closing unless the column's deactivation flags
                    // contain MOUSE_MOVE.
                    if ((cellToCommit.ColumnItem.CellEditorDeActivationFlags & EditorActivationFlags.MOUSE_MOVE) != EditorActivationFlags.MOUSE_MOVE)
                    {
                        // Selects the cell whose edit was cancelled.
                        cellsArea.SelectCell(cellToCommit);
                    }
                }
                // Setting Editor to null marks the grid as having no open editor, which the guards
                // in ShowEditor and HideEditor rely on.
                activeEditor.Editor = null;
                // The edited cell's column is cleared along with the editor.
                activeEditor.ColumnItem = null;
                // The edited cell's row is cleared as well.
                activeEditor.RowItem = null;


                // moveMouseRelease was decided from the deactivation flags above.
                if (moveMouseRelease)
                {
                    // Clears the left-button-down state so the release does not continue as a drag
                    // selection.
                    isMouseLeftButtonDown = false;
                }

                // Redraws the cell without its editor.
                this.Refresh();



                // Cancelled and closed.
                return true;
            }
            #endregion

            // EDITING WILL BE COMMITED 
            #region EDITING WILL BE COMMITED

            // rise event CellValidating
            GridCell cellToCommitV = new GridCell(activeEditor.RowItem, activeEditor.ColumnItem, this.CellsArea);
            // One args instance serves both the validating call and the end-edit call below.
            CellCancelEventArgs ev = new CellCancelEventArgs(cellToCommitV);
            // Validation handlers can reject the edited value.
            this.OnCellValidating(ev);
            // Validation rejected the value.
            if (ev.Cancel)
            {
                // Rejected: the old value is written back and the editor stays open. A failing
                // SetCellValue is ignored.
                try { this.CellsArea.SetCellValue(activeEditor.RowItem, activeEditor.ColumnItem, oldValue); }
                catch (Exception) { }
                // Redraws with the restored value.
                this.InternalRefresh();
                // Rejected, so the editor stays open.
                return false;
            }

            // rise event CellValidated
            CellEventArgs evv = new CellEventArgs(cellToCommitV);
            // Validated cannot be cancelled; it only reports success.
            this.OnCellValidated(evv);

            // rise event CellEndEdit
            this.OnCellEndEdit(ev);
            // The shared args had Cancel false to get here, so a cancel now comes from the
            // end-edit handlers.
            if (ev.Cancel)
            {
                // End-edit cancelled: the old value is written back. A failing SetCellValue is
                // ignored.
                try { this.CellsArea.SetCellValue(activeEditor.RowItem, activeEditor.ColumnItem, oldValue); }
                catch (Exception) { }
                // release it and refresh
                if (moveMouseRelease)
                {
                    // Mouse capture and button state are released only when MOUSE_MOVE is not
                    // among the deactivation flags.
                    gridCanvas.ReleaseMouseCapture();
                    // Clears the left-button-down state as on the other close paths.
                    isMouseLeftButtonDown = false;
                }
                // Redraws with the restored value.
                this.Refresh();
                // Cancelled at end-edit; the editor stays open.
                return false;
            }


            // do the data binding manually
            if (!this.IsManualEditUpdateModeEnabled)
            {
                // The cell's data source kind decides how much cache is cleared before the values
                // are pushed.
                GridCellDataSource dSource = cellsArea.GetCellDataSource(cellToCommitV.RowItem, cellToCommitV.ColumnItem);
                // NotSet or Static sources clear only this cell's cache; any other source clears
                // the whole cells cache.
                if (dSource == GridCellDataSource.NotSet || dSource == GridCellDataSource.Static)
                {
                    // Static or unset source: only this cell's cache is cleared.
                    cellsArea.ClearCachedCell(cellToCommitV.RowItem, cellToCommitV.ColumnItem);
                }
                else
                {
                    // Any other source kind clears every cached cell.
                    cellsArea.ClearCellsCache();
                }

                // Kept in a local because activeEditor is cleared further down.
                FrameworkElement editor = activeEditor.Editor;
                // Every bound property returned by GetDependencyProperties is pushed to its
                // source, which is how the edit is written to the data.
                foreach (DependencyProperty p in GetDependencyProperties(editor))
                {
                    // A property without a binding is skipped.
                    BindingExpression bi = editor.GetBindingExpression(p);
                    if (bi != null)
                    {
                        // Writes the editor's current target value back to the bound source.
                        bi.UpdateSource();
                    }
                }
                // Caches are cleared again after the push, so the cells draw the updated data.
                cellsArea.ClearElementsAndCellsCache();


                // Selects the committed cell unless the column's deactivation flags include
                // MOUSE_MOVE.
                if ((cellToCommitV.ColumnItem.CellEditorDeActivationFlags & EditorActivationFlags.MOUSE_MOVE) != EditorActivationFlags.MOUSE_MOVE)
                {
                    // Selects the committed cell.
                    cellsArea.SelectCell(cellToCommitV);
                }
            }


            // Handlers are removed while activeEditor.Editor is still set.
            UnWireEditorEvents();

            // rise event CellEditorDeActivated
            if (af != null)
            {
                // Raised after the commit but before activeEditor is cleared.
                af(this, new CellEventArgs(cellToCommitV));
            }


            // Clears the editor's cell and focus state; after this no editor is open.
            activeEditor.ColumnItem = null;
            // The row part of the edited cell is cleared.
            activeEditor.RowItem = null;
            // The closed editor no longer counts as focused.
            isActiveEditorFocused = false;
            // With Editor null, the guards in ShowEditor and HideEditor see no open editor.
            activeEditor.Editor = null;



            // Same mouse release rule as on the other paths.
            if (moveMouseRelease)
            {
                // Releases any mouse capture held by the canvas.
                gridCanvas.ReleaseMouseCapture();
                // Clears the left-button-down state.
                isMouseLeftButtonDown = false;
            }

            // refresh the grid control
            cellsArea.ClearElementsAndCellsCache();
            // Redraws the grid after the commit.
            this.Refresh();
            // Focus goes back to the grid control after the editor is detached.
            base.Focus();
            #endregion

            // Committed and closed.
            return true;
        }

        /// <summary>
        /// Gets/sets if any changes in the grid will commited only manually. Default value is false.
        /// </summary>
        public bool IsManualEditUpdateModeEnabled
        {
            // Read in HideEditor: when true, no binding push or re-bind happens and no cell is
            // selected there.
            get { return manualEditUpdateMode; }
            set
            {

                // Setting the same value raises no PropertyChanged.
                if (value == manualEditUpdateMode) return;
                // Stores the new mode.
                this.manualEditUpdateMode = value;
                // Notifies listeners of the mode change.
                OnPropertyChanged("IsManualEditUpdateModeEnabled");
            }
        }



        #endregion


        #endregion

        #region KEYBOARD

        #region FUNCTIONS

        /// <summary>
        /// Forwards to the base handler only.
        /// </summary>
        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Leaving the grid ends hover state: the last hovered cell gets its leave handling, then
        /// the hover fields are cleared so the next entry starts fresh.
        /// </summary>
        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            Point pt = e.GetPosition(this);
            // Uses the cell recorded as hovered before it is cleared.
            HandleCellMouseLeave(gridCellMouseOver);
            // Cleared so the next pointer entry starts with no hovered cell.
            gridCellMouseOver = null;
            // No item counts as focused after the pointer leaves.
            FocusedItem = null;

            // hide tooltip
            if (ToolTipsEnabled)
            {
                // The pending tooltip timer is stopped so no tooltip pops up after the pointer has
                // left.
                timerToolTip.Stop();
                // Hides any tooltip that is showing.
                gridToolTip.Visibility = Visibility.Collapsed;
            }

            // Removes the hover highlight from the cells.
            cellsArea.HideHighlight();

        }

        /// <summary>
        /// Clears the selection in all three parts: columns, rows and cells.
        /// </summary>
        private void InternalClearSelection()
        {
            columnsHierarchy.InternalClearSelection();
            rowsHierarchy.InternalClearSelection();
            this.CellsArea.InternalClearSelection();
        }

        /// <summary>
        /// Skipped entirely while Ctrl is held with multiple selection enabled, so Ctrl-adding runs
        /// without the begin calls. EndSelectionUpdate does not make this check.
        /// </summary>
        private void BeginSelectionUpdate()
        {
            // True only when the Ctrl modifier is among the pressed modifiers.
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            // Ctrl with multiple selection enabled returns before any begin call.
            if (ctrl && multipleSelectionEnabled) return;
            // Starts batched selection changes in the cells area.
            cellsArea.BeginSelectionUpdate();
            // Starts batched selection changes in the columns hierarchy.
            columnsHierarchy.BeginSelectionUpdate();
            // Starts batched selection changes in the rows hierarchy.
            rowsHierarchy.BeginSelectionUpdate();
        }

        /// <summary>
        /// Ends the batch in all three parts; the hierarchies are ended before the cells area.
        /// </summary>
        private void EndSelectionUpdate()
        {
            // Ends the columns hierarchy batch.
            columnsHierarchy.EndSelectionUpdate();
            // Ends the rows hierarchy batch.
            rowsHierarchy.EndSelectionUpdate();
            // Ends the cells area batch last.
            cellsArea.EndSelectionUpdate();
        }

        /// <summary>
        /// Rebuilds the selection from the drag start point to the pointer. It picks a mode
        /// (column, row or cells) from what lies under the start point. The end point is clamped
        /// into that area, and the range is then selected as header leaves or as a cell rectangle.
        /// </summary>
        private void UpdateSelection()
        {
            // The begin items are recomputed on every call from selectStartPosition.
            colItemRangeSelectionBeg = null;
            // Row begin item is reset together with the column one.
            rowItemRangeSelectionBeg = null;

            // begin selection update 
            BeginSelectionUpdate();

            // if ctrl is pressed don't clear the selection
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            // Without Ctrl the earlier selection is dropped; with Ctrl the new range is added to
            // it.
            if (!ctrl)
            {
                // Clears the earlier selection.
                this.InternalClearSelection();
            }

            // if active editor skip selection 
            if (activeEditor.Editor != null && (cellsArea.GetCellEditorActivationFlags(
                activeEditor.RowItem, activeEditor.ColumnItem) & EditorActivationFlags.MOUSE_MOVE) != EditorActivationFlags.MOUSE_MOVE)
            {
                // While an editor is open whose activation flags lack MOUSE_MOVE, the selection is
                // emptied even with Ctrl held.
                this.InternalClearSelection();
                // Ends the batch before the early return.
                this.EndSelectionUpdate();
                // Redraws with the emptied selection.
                this.InternalRefresh();
                // No selection is built while such an editor is open.
                return;
            }


            // Leaf indices of the start cell, filled by the cells hit test.
            int colLeafIndexSel = -1;
            // Row leaf index of the start cell.
            int rowLeafIndexSel = -1;

            // determine the first item and the second the above is defined
            bool isHButtonMouseDown = false;
            // The start point shifted by the scroll offset; it is only used to decide whether the
            // end point differs from the start.
            Point selectStartPositionRel = selectStartPosition;
            // Subtracts the vertical scroll offset.
            selectStartPositionRel.Y -= ScrollOffset.Y;
            // Subtracts the horizontal scroll offset.
            selectStartPositionRel.X -= ScrollOffset.X;
            // A header item under the start point decides column or row selection. Without one,
            // the cells area is tried next.
            HierarchyItem itemRangeBegTemp = HitTest(selectStartPosition, ref isHButtonMouseDown);

            // The drag started on a header item.
            if (itemRangeBegTemp != null)
            {
                // A parent header is reduced to its first visible leaf, except for row items under
                // compact rendering. Example: dragging from a parent column over leaves C1..C3
                // begins the range at C1.
                if (itemRangeBegTemp.IsColumnsHierarchyItem || !this.RowsHierarchy.CompactStyleRenderingEnabled)
                {
                    // Replaces the parent with its first visible leaf.
                    itemRangeBegTemp = HierarchyItem.GetFirstVisibleLeaf(itemRangeBegTemp);
                }


                // Which hierarchy the start item belongs to decides the mode.
                if (itemRangeBegTemp.IsColumnsHierarchyItem)
                {
                    // Full-row mode ignores drags that start on a column header.
                    if (selectionMode == SELECTION_MODE.FULL_ROW_SELECT)
                    {
                        // No selection is made from a column header in full-row mode.
                        this.internalSelectMode = INTERNAL_SELECT_MODE.NO_SELECT;
                        // Ends the batch before returning.
                        this.EndSelectionUpdate();
                        // Nothing is selected.
                        return;
                    }
                    // A column header start selects columns.
                    this.internalSelectMode = INTERNAL_SELECT_MODE.COL_SELECT;
                    // The range begins at the column leaf.
                    colItemRangeSelectionBeg = itemRangeBegTemp;
                }
                else
                {
                    // Full-column mode ignores drags that start on a row header.
                    if (selectionMode == SELECTION_MODE.FULL_COLUMN_SELECT)
                    {
                        // No selection is made from a row header in full-column mode.
                        this.internalSelectMode = INTERNAL_SELECT_MODE.NO_SELECT;
                        // Ends the batch.
                        this.EndSelectionUpdate();
                        // Redraws the selection.
                        this.InternalRefreshSelection();
                        // Nothing is selected.
                        return;
                    }
                    // A row header start selects rows.
                    this.internalSelectMode = INTERNAL_SELECT_MODE.ROW_SELECT;
                    // The range begins at the row item.
                    rowItemRangeSelectionBeg = itemRangeBegTemp;
                }
            }
            else if (cellsArea.HitTest(selectStartPosition, ref colItemRangeSelectionBeg, ref rowItemRangeSelectionBeg, ref colLeafIndexSel, ref rowLeafIndexSel))
            {
                // A start inside the cells selects a cell rectangle, unless the selection mode
                // forces whole rows or columns.
                this.internalSelectMode = INTERNAL_SELECT_MODE.CELLS_SELECT;

                // force row selection mode
                if (selectionMode == SELECTION_MODE.FULL_ROW_SELECT)
                {
                    // Full-row mode turns a cell drag into row selection.
                    this.internalSelectMode = INTERNAL_SELECT_MODE.ROW_SELECT;
                }
                // force column selection mode
                else if (selectionMode == SELECTION_MODE.FULL_COLUMN_SELECT)
                {
                    // Full-column mode turns a cell drag into column selection.
                    this.internalSelectMode = INTERNAL_SELECT_MODE.COL_SELECT;
                }
            }
            else
            {
                // The start point is on neither a header nor a cell, so nothing is selected.
                this.internalSelectMode = INTERNAL_SELECT_MODE.NO_SELECT;
                // Ends the batch.
                this.EndSelectionUpdate();
                // Redraws the selection.
                this.InternalRefreshSelection();
                // Nothing to select.
                return;
            }


            // The end point is clamped into the area of the chosen mode, so the end hit test still
            // lands on an item of the same kind while the pointer wanders outside.
            Point selectEndPosition = currentPosition;
            // Column mode clamps the end point into the columns header band.
            if (internalSelectMode == INTERNAL_SELECT_MODE.COL_SELECT)
            {
                // Dragging below the column header band.
                if (selectEndPosition.Y >= columnsHierarchy.Y + columnsHierarchy.Height)
                {
                    // The point is pinned to the band's last pixel row; e.g. band Y=0, Height=40
                    // gives Y=39.
                    selectEndPosition.Y = columnsHierarchy.Y + columnsHierarchy.Height - 1;

                }
                // Dragging above the column header band.
                if (selectEndPosition.Y <= columnsHierarchy.Y)
                {
                    // Takes the start row instead.
                    selectEndPosition.Y = selectStartPosition.Y;
                }
                // Dragging left of the column headers.
                if (selectEndPosition.X <= columnsHierarchy.X)
                {
                    // Pinned just inside the left edge.
                    selectEndPosition.X = columnsHierarchy.X + 1;
                }
                // Dragging right of the column headers.
                if (selectEndPosition.X >= columnsHierarchy.X + columnsHierarchy.Width)
                {
                    // Pinned just inside the right edge.
                    selectEndPosition.X = columnsHierarchy.X + columnsHierarchy.Width - 1;
                }
            }
            else if (internalSelectMode == INTERNAL_SELECT_MODE.ROW_SELECT)
            {
                // Dragging below the row headers.
                if (selectEndPosition.Y >= rowsHierarchy.Y + rowsHierarchy.Height)
                {
                    // Pinned to the last pixel inside the bottom edge.
                    selectEndPosition.Y = rowsHierarchy.Y + rowsHierarchy.Height - 1;

                }
                // Dragging above the row headers.
                if (selectEndPosition.Y <= rowsHierarchy.Y)
                {
                    // Pinned just inside the top edge.
                    selectEndPosition.Y = rowsHierarchy.Y + 1;
                }
                // Dragging left of the row headers.
                if (selectEndPosition.X <= rowsHierarchy.X)
                {
                    // Pinned to the last pixel inside the right edge.
                    selectEndPosition.X = rowsHierarchy.X + rowsHierarchy.Width - 1;
                }
                // Dragging right of the row headers.
                if (selectEndPosition.X >= rowsHierarchy.X + rowsHierarchy.Width)
                {
                    // Pinned just inside the right edge.
                    selectEndPosition.X = rowsHierarchy.X + rowsHierarchy.Width - 1;
                }
            }
            else if (internalSelectMode == INTERNAL_SELECT_MODE.CELLS_SELECT)
            {
                // Only the left and top are clamped here, so the end point is moved just past the
                // column and row header origins.
                if (selectEndPosition.X < columnsHierarchy.X)
                {
                    // Moved just right of the columns origin.
                    selectEndPosition.X = columnsHierarchy.X + 1;
                }
                // Dragging above the rows origin.
                if (selectEndPosition.Y < rowsHierarchy.Y)
                {
                    // Moved just below the rows origin.
                    selectEndPosition.Y = rowsHierarchy.Y + 1;
                }
            }

            // clear item range end 
            colItemRangeSelectionEnd = null;
            // The end items are recomputed below for the current pointer.
            rowItemRangeSelectionEnd = null;

            // Row leaf index of the end cell; -1 until the end hit test fills it.
            int cRowLeafIndexSel = -1;
            // Column leaf index of the end cell; -1 until filled.
            int cColLeafIndexSel = -1;

            // Header-based selection (column or row mode).
            if (internalSelectMode == INTERNAL_SELECT_MODE.COL_SELECT ||
                internalSelectMode == INTERNAL_SELECT_MODE.ROW_SELECT)
            {

                // The drag began on a header: the end comes from a header hit test at the clamped
                // point.
                if (itemRangeBegTemp != null)
                {
                    // determine the second most inner item
                    HierarchyItem itemRangeEndTemp = HitTest(selectEndPosition, ref isHButtonMouseDown);

                    // exit if no item is under cursor
                    if (itemRangeEndTemp == null)
                    {
                        // No header item under the end point: the batch ends without a refresh,
                        // and the selection stays as it was cleared or kept above.
                        itemRangeEndTemp = HitTest(selectEndPosition, ref isHButtonMouseDown);
                        // Ends the batch.
                        this.EndSelectionUpdate();
                        // Nothing more to select.
                        return;
                    }

                    // The end side uses the last visible leaf, so a parent header at either end
                    // covers its whole span.
                    if (itemRangeEndTemp.IsColumnsHierarchyItem || !this.RowsHierarchy.CompactStyleRenderingEnabled)
                    {
                        // Replaces the end item with its last visible leaf.
                        itemRangeEndTemp = HierarchyItem.GetLastVisibleLeaf(itemRangeEndTemp);
                    }

                    // The end item's hierarchy decides which end field it fills.
                    if (itemRangeEndTemp.IsColumnsHierarchyItem)
                    {
                        // Column end item.
                        colItemRangeSelectionEnd = itemRangeEndTemp;
                    }
                    else
                    {
                        // Row end item.
                        rowItemRangeSelectionEnd = itemRangeEndTemp;
                    }
                }
                else
                {
                    // The drag began on a cell but the mode was forced to rows or columns. The
                    // cell under the unclamped pointer gives the end items.
                    GridCell cellBegAncEnd = cellsArea.HitTest(currentPosition);
                    // A cell under the pointer gives both end items.
                    if (cellBegAncEnd != null)
                    {
                        // The end column is the hit cell's column.
                        colItemRangeSelectionEnd = cellBegAncEnd.ColumnItem;
                        // The end row is the hit cell's row.
                        rowItemRangeSelectionEnd = cellBegAncEnd.RowItem;
                    }
                    else
                    {
                        // No cell under the pointer leaves both ends null.
                        colItemRangeSelectionEnd = null;
                        // Row end cleared as well.
                        rowItemRangeSelectionEnd = null;
                    }
                }

            }
            else if (internalSelectMode == INTERNAL_SELECT_MODE.CELLS_SELECT)
            {

                // Runs the start hit test again to get the start leaf indices; -1 means the start
                // is not on a leaf cell.
                cellsArea.HitTest(selectStartPosition, ref colItemRangeSelectionBeg, ref rowItemRangeSelectionBeg,
                   ref colLeafIndexSel, ref rowLeafIndexSel);
                // The start is not on a leaf cell.
                if (colLeafIndexSel == -1 || rowLeafIndexSel == -1)
                {
                    // Ends the batch.
                    this.EndSelectionUpdate();
                    // Redraws the selection.
                    this.InternalRefreshSelection();
                    // Nothing to select.
                    return;
                }

                // When the end point equals the shifted start point, no end hit test is made and
                // the end indices stay -1, which selects a single cell below.
                if (selectStartPositionRel != selectEndPosition)
                {
                    // Fills the end items and their leaf indices.
                    cellsArea.HitTest(selectEndPosition, ref colItemRangeSelectionEnd, ref rowItemRangeSelectionEnd,
                        ref cColLeafIndexSel, ref cRowLeafIndexSel);
                }

                // No end cell: select only the start cell and make it both keyboard range anchors.
                if (cColLeafIndexSel == -1 || cRowLeafIndexSel == -1)
                {
                    // Stays in cell selection mode.
                    this.internalSelectMode = INTERNAL_SELECT_MODE.CELLS_SELECT;
                    // Selects the single start cell.
                    cellsArea.InternalSelectCell(rowItemRangeSelectionBeg, colItemRangeSelectionBeg);
                    // The start cell becomes both keyboard range anchors.
                    cellKBRangeSelectionStart = cellKBRangeSelectionEnd = new GridCell(rowItemRangeSelectionBeg, colItemRangeSelectionBeg, cellsArea);
                    // Ends the batch.
                    this.EndSelectionUpdate();
                    // Redraws the selection.
                    this.InternalRefreshSelection();
                    // Single-cell selection is done.
                    return;
                }
            }

            // The drag order is saved before AdjustSelectedItemsOrder sorts the ends.
            SaveSelectedItemsRangeOrder();

            // setup adjustment items
            AdjustSelectedItemsOrder();


            // Cell rectangle: both points are turned into visible leaf indices, and every
            // row/column pair in between is selected.
            if (internalSelectMode == INTERNAL_SELECT_MODE.CELLS_SELECT)
            {
                // Visible row leaves, in display order.
                List<HierarchyItem> rowItems = null;
                // Fills the row list.
                rowsHierarchy.GetVisibleLeafLevelItems(out rowItems);
                // Visible column leaves, in display order.
                List<HierarchyItem> colItems = null;
                // Fills the column list.
                columnsHierarchy.GetVisibleLeafLevelItems(out colItems);

                // Start row leaf index recomputed from the point.
                this.RowsHierarchy.PointToLeafItem(selectStartPosition, ref rowLeafIndexSel);
                // End row leaf index.
                this.RowsHierarchy.PointToLeafItem(selectEndPosition, ref cRowLeafIndexSel);
                // Start column leaf index.
                this.ColumnsHierarchy.PointToLeafItem(selectStartPosition, ref colLeafIndexSel);
                // End column leaf index.
                this.ColumnsHierarchy.PointToLeafItem(selectEndPosition, ref cColLeafIndexSel);


                // The indices are swapped into ascending order. Example: a drag from column 5, row
                // 2 to column 3, row 4 gives columns 3..5 and rows 2..4, so 9 cells.
                if (cColLeafIndexSel < colLeafIndexSel)
                {
                    // Swap of column indices.
                    int tmp = colLeafIndexSel;
                    // The smaller index becomes the start.
                    colLeafIndexSel = cColLeafIndexSel;
                    // The larger index becomes the end.
                    cColLeafIndexSel = tmp;
                }
                // Rows are swapped into ascending order the same way.
                if (cRowLeafIndexSel < rowLeafIndexSel)
                {
                    // Swap of row indices.
                    int tmp = rowLeafIndexSel;
                    // The smaller row index becomes the start.
                    rowLeafIndexSel = cRowLeafIndexSel;
                    // The larger row index becomes the end.
                    cRowLeafIndexSel = tmp;
                }

                // Both loops are bounded by the list sizes. They also stop at the end items, which
                // equal the begin items when multiple selection is off, so only the first cell is
                // selected.
                for (int i = rowLeafIndexSel; i <= cRowLeafIndexSel && i < rowItems.Count; i++)
                {
                    // Row at index i.
                    HierarchyItem rowItem = rowItems[i];
                    for (int j = colLeafIndexSel; j <= cColLeafIndexSel && j < colItems.Count; j++)
                    {
                        // Column at index j.
                        HierarchyItem colItem = colItems[j];
                        // Selects the cell at this row and column.
                        cellsArea.InternalSelectCell(rowItem, colItem);
                        // Stops the row at the end column.
                        if (colItem == colItemRangeSelectionEnd) break;
                    }
                    // Stops after the end row.
                    if (rowItem == rowItemRangeSelectionEnd) break;
                }

                // Keyboard anchors take the sorted begin/end items, because this path returns
                // before RestoreSelectedItemsRangeOrder.
                cellKBRangeSelectionStart = new GridCell(rowItemRangeSelectionBeg, colItemRangeSelectionBeg, cellsArea);
                // The end anchor is the bottom-right item of the sorted range.
                cellKBRangeSelectionEnd = new GridCell(rowItemRangeSelectionEnd, colItemRangeSelectionEnd, cellsArea);

                // Ends the batch.
                this.EndSelectionUpdate();
                // Redraws the selection.
                this.InternalRefreshSelection();
                // The cell rectangle is done.
                return;
            }

            // Header selection puts back the drag order; ApplyItemsMultiSelect saves and sorts
            // again on its own.
            RestoreSelectedItemsRangeOrder();

            // final apply items selection
            ApplyItemsMultiSelect();


            // Ends the batch.
            this.EndSelectionUpdate();
            // Redraws the selection.
            this.InternalRefreshSelection();
        }

        /// <summary>
        /// Slots: 0 column begin, 1 column end, 2 row begin, 3 row end.
        /// RestoreSelectedItemsRangeOrder reads them back in the same order.
        /// </summary>
        private void SaveSelectedItemsRangeOrder()
        {
            // Slot 0: column begin.
            adjSelectedItemsSave[0] = colItemRangeSelectionBeg;
            // Slot 1: column end.
            adjSelectedItemsSave[1] = colItemRangeSelectionEnd;
            // Slot 2: row begin.
            adjSelectedItemsSave[2] = rowItemRangeSelectionBeg;
            // Slot 3: row end.
            adjSelectedItemsSave[3] = rowItemRangeSelectionEnd;
        }
        /// <summary>
        /// Undoes AdjustSelectedItemsOrder by restoring the four saved ends.
        /// </summary>
        private void RestoreSelectedItemsRangeOrder()
        {
            // Column begin from slot 0.
            colItemRangeSelectionBeg = adjSelectedItemsSave[0];
            // Column end from slot 1.
            colItemRangeSelectionEnd = adjSelectedItemsSave[1];
            // Row begin from slot 2.
            rowItemRangeSelectionBeg = adjSelectedItemsSave[2];
            // Row end from slot 3.
            rowItemRangeSelectionEnd = adjSelectedItemsSave[3];
        }
        /// <summary>
        /// Orders each range so its begin item comes first on screen: columns by X, rows by Y.
        /// Example: column begin at X=200 and end at X=50 are swapped.
        /// </summary>
        private void AdjustSelectedItemsOrder()
        {
            // Both column ends must be set, and the begin must lie to the right of the end.
            if (colItemRangeSelectionBeg != null && colItemRangeSelectionEnd != null && colItemRangeSelectionBeg.X > colItemRangeSelectionEnd.X)
            {

                // Holds the begin item during the swap.
                HierarchyItem temp = colItemRangeSelectionBeg;
                // The left item becomes the begin.
                colItemRangeSelectionBeg = colItemRangeSelectionEnd;

                // The right item becomes the end.
                colItemRangeSelectionEnd = temp;
            }
            // Rows are ordered by Y in the same way.
            if (rowItemRangeSelectionBeg != null && rowItemRangeSelectionEnd != null && rowItemRangeSelectionBeg.Y > rowItemRangeSelectionEnd.Y)
            {
                // Holds the row begin item.
                HierarchyItem temp = rowItemRangeSelectionBeg;
                // The upper item becomes the begin.
                rowItemRangeSelectionBeg = rowItemRangeSelectionEnd;
                // The lower item becomes the end.
                rowItemRangeSelectionEnd = temp;
            }


            // Without multiple selection, each range collapses onto its begin item.
            if (!multipleSelectionEnabled)
            {
                // The row end becomes the row begin.
                this.rowItemRangeSelectionEnd = rowItemRangeSelectionBeg;
                // The column end becomes the column begin.
                this.colItemRangeSelectionEnd = colItemRangeSelectionBeg;
            }
        }

        /// <summary>
        /// Selects header leaves from the sorted begin to end: pass 0 handles columns and pass 1
        /// handles rows. Only column or row mode reaches this method, so only one pass does any
        /// work.
        /// </summary>
        private void ApplyItemsMultiSelect()
        {
            // The incoming order is saved and restored at the end, so callers keep the drag
            // direction.
            SaveSelectedItemsRangeOrder();

            // setup adjustment items
            AdjustSelectedItemsOrder();


            // select multiple items
            // 0 - cols
            // 1 - rows
            for (int i = 0; i < 2; i++)
            {
                // Column mode skips the rows pass.
                if (internalSelectMode == INTERNAL_SELECT_MODE.COL_SELECT && i == 1)
                {
                    // Ends the loop after the columns pass.
                    break;
                }

                // Row mode skips the columns pass.
                if (internalSelectMode == INTERNAL_SELECT_MODE.ROW_SELECT && i == 0)
                {
                    // Moves on to the rows pass.
                    continue;
                }

                // Begin item for this pass.
                HierarchyItem itemRangeBeg = i == 0 ? colItemRangeSelectionBeg : rowItemRangeSelectionBeg;
                // End item for this pass.
                HierarchyItem itemRangeEnd = i == 0 ? colItemRangeSelectionEnd : rowItemRangeSelectionEnd;
                // Hierarchy for this pass.
                Hierarchy currHierarchy = i == 0 ? columnsHierarchy : (Hierarchy)rowsHierarchy;


                // Filled with the visible leaves of this hierarchy.
                List<HierarchyItem> list = null;
                // Fills the visible leaf list.
                currHierarchy.GetVisibleLeafLevelItems(out list);
                // No leaf list: redraw and restore the saved order without selecting anything.
                if (list == null)
                {
                    // Redraws.
                    this.InternalRefresh();
                    // Puts back the drag order.
                    RestoreSelectedItemsRangeOrder();
                    // Nothing is selected.
                    return;
                }

                // determine indices of items range and select them

                bool selectItems = false;
                // Selects from the begin item through the end item in display order. If the begin
                // item is not in the list nothing is selected; if the end item is missing,
                // everything after the begin is selected.
                foreach (HierarchyItem li in list)
                {

                    if (li == itemRangeBeg || selectItems)
                    {
                        // Records the bounds of a selected item whose right edge lies beyond the
                        // stored rightmost bounds.
                        if (li.WidthWithChildren + li.X > this.mostRightItemBounds.Right)
                        {
                            // The new bounds use the item's full size including its children.
                            this.mostRightItemBounds = new Rect(li.X, li.Y, li.WidthWithChildren, li.HeightWithChildren);
                        }

                        // The leftmost bounds are updated from the same right-edge comparison.
                        if (li.WidthWithChildren + li.X < this.mostLeftItemBounds.Right)
                        {
                            // The leftmost bounds likewise use the item's full size.
                            this.mostLeftItemBounds = new Rect(li.X, li.Y, li.WidthWithChildren, li.HeightWithChildren);
                        }

                        // Once the begin item is found, every later leaf is selected.
                        selectItems = true;
                        // Selects this leaf.
                        currHierarchy.InternalSelectItem(li);
                        // Stops after the end item.
                        if (li == itemRangeEnd) break;
                    }
                }


                // apply selection to parent items
                // only for top levels
                if (currHierarchy.IsColumnsHierarchy || !((RowsHierarchy)currHierarchy).CompactStyleRenderingEnabled)
                {
                    // Parents take their selection from their leaves, except in compact row
                    // rendering.
                    currHierarchy.ApplySelectionToParentItems();
                }
            }

            // Puts back the drag order saved at the start.
            RestoreSelectedItemsRangeOrder();
        }



        /// <summary>
        /// Left button release: raises cell and header mouse-up events, finishes a column/row
        /// resize or a drag-and-drop, and returns early in either case.
        /// </summary>
        private void HandleLeftMouseButtonUp(MouseButtonEventArgs e)
        {
            // Any release ends the chance to start a drag.
            canDrag = false;



            // raise CellMouseUp

            int colLeafIndex = -1;
            // Row leaf index for the cell hit test.
            int rowLeafIndex = -1;

            // determine what cell is at the mouse position
            HierarchyItem colItem = null;
            // Row item of the cell under the pointer.
            HierarchyItem rowItem = null;
            // The cell mouse-up event is raised first, even when the release also ends a resize.
            if (cellsArea.HitTest(currentPosition, ref colItem, ref rowItem, ref colLeafIndex, ref rowLeafIndex))
            {
                // Raises the cell mouse-up event.
                OnCellMouseUp(new CellMouseButtonEventArgs(new GridCell(rowItem, colItem, this.CellsArea), e, MouseButton.Left));
            }



            // colresize
            if (colResizeState == COL_RESIZE_STATES.RESIZING)
            {
                // A resize in progress finishes on release.
                colResizeState = COL_RESIZE_STATES.NO_RESIZE;

                // change mouse cursor
                UpdateCursor(CURSOR_TYPE.ARROW);
                ((Hierarchy)columnsHierarchy).PreRenderRequired = true;
                ((Hierarchy)rowsHierarchy).PreRenderRequired = true;

                // The new size is the distance from the item's grid origin to the pointer, with a
                // minimum of 15. Example: origin X=100, release at X=110 gives 15; release at
                // X=260 gives 160.
                if (isHorizontalResize)
                {
                    // Width from the horizontal distance.
                    resizingItem.Width = Math.Max(15, Math.Abs(currentPosition.X - resizingItem.GridCoordinates.X));
                }
                else
                {
                    // Height from the vertical distance.
                    resizingItem.Height = Math.Max(15, Math.Abs(currentPosition.Y - resizingItem.GridCoordinates.Y));
                }
                // The resize is finished.
                resizingItem = null;

                // Redraws with the new size.
                InternalRefresh();
                // A finished resize does not go on to drag-and-drop handling.
                return;
            }


            // raise HierarchyItemMouseUp
            bool isHButtonMouseDown = false;
            // The header under the pointer gets the mouse-up event and is the candidate drop
            // target.
            HierarchyItem item = HitTest(currentPosition, ref isHButtonMouseDown);
            if (item != null)
            {
                // Raises the header mouse-up event.
                OnHierarchyItemMouseUp(item, e, MouseButton.Left);
            }
            // end drag and drop

            if (CanDrop(item))
            {
                // A valid target completes the drop onto it.
                EndDrag(item);
                // Redraws after the drop.
                InternalRefresh();
                // Drop handled.
                return;
            }
            else if (dragElement.Visibility == Visibility.Visible)
            {
                // A visible drag element over an invalid target ends the drag with draggingItem
                // itself as the target.
                EndDrag(draggingItem);
                // Redraws after ending the drag.
                InternalRefresh();
            }
        }

        #endregion
        #endregion

        #endregion
    }
}
