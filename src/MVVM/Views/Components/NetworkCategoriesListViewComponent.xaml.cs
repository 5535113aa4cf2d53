/*
 * Reorders network category priority groups by dragging list items, then pushes the new order to
 * the service as category priorities. A left-button press records the start point and the item
 * under the pointer; moving past the system drag distance starts a blocking DoDragDrop, during
 * which DragOver shows a semi-transparent adorner that follows the vertical offset, and Drop moves
 * the group within PrioritiesList and renumbers priorities. When DoDragDrop returns, the adorner
 * and the remembered item are cleared, so the drag fields only hold values for one press and drag.
 */
using Killer.DataAccess;
using Killer.MVVM.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using UIUtils;


namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for NetworkCategoriesListViewComponent.xaml
    /// </summary>
    public partial class NetworkCategoriesListViewComponent : UserControl
    {
        #region Dependency Property Definitions
        private static readonly DependencyProperty PrioritiesListProperty =
            DependencyProperty.Register(
                nameof(PrioritiesList),
                typeof(ObservableCollection<PriorityGroupModel>),
                typeof(NetworkCategoriesListViewComponent),
                new PropertyMetadata(new ObservableCollection<PriorityGroupModel>()));
        #endregion

        #region Drag & drop of ListViewItems
        /// <summary>
        /// Pointer position at mouse-down, relative to the ListView; used both for the drag
        /// threshold and as the origin of the adorner offset.
        /// </summary>
        private Point _dragStartPoint;
        private AdornerLayer? _adornerLayer;
        private DragAdorner? _dragAdorner;
        /// <summary>
        /// Item under the pointer at mouse-down, or null when the press was not on an item, which
        /// stops any drag from starting.
        /// </summary>
        private ListViewItem? _draggedItem;
        #endregion

        public ObservableCollection<PriorityGroupModel> PrioritiesList
        {
            get => (ObservableCollection<PriorityGroupModel>)GetValue(PrioritiesListProperty);
            set => SetValue(PrioritiesListProperty, value);
        }
        public NetworkCategoriesListViewComponent()
        {
            this.InitializeComponent();
        }

        private void NetworkCategories_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStartPoint = e.GetPosition(NetworkCategories_ListViewControl);
            _draggedItem = Utils.FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);
        }

        private void CreateAdorner(UIElement adornedElement)
        {
            // The adorner layer is looked up once and reused for later drags; the 0.8 opacity
            // applies to the whole layer.
            _adornerLayer ??= AdornerLayer.GetAdornerLayer(adornedElement);
            _dragAdorner = new DragAdorner(adornedElement);
            _adornerLayer.Opacity = 0.8;

            _adornerLayer.Add(_dragAdorner);
        }

        private void UpdateAdornerPosition(Point position)
        {
            _dragAdorner?.UpdatePosition(position);
        }

        private void RemoveAdorner()
        {
            if (_dragAdorner != null)
            {
                // CreateAdorner sets _adornerLayer before any adorner exists, so it is non-null
                // whenever _dragAdorner is.
                _adornerLayer!.Remove(_dragAdorner);
                _dragAdorner = null;
            }
        }

        private void NetworkCategories_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(NetworkCategories_ListViewControl);
            Vector diff = _dragStartPoint - position;

            if (e.LeftButton == MouseButtonState.Pressed && _draggedItem != null)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // DoDragDrop does not return until the drop or cancel finishes, so DragOver
                    // and Drop run before the cleanup below.
                    DragDrop.DoDragDrop(_draggedItem, _draggedItem, DragDropEffects.Move);
                    RemoveAdorner();
                    _draggedItem = null;
                }
            }
        }

        private void NetworkCategories_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
            {
                ListViewItem targetItem = Utils.FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);
                if (targetItem != null)
                {
                    // Get the data context of the target item
                    PriorityGroupModel targetData = (PriorityGroupModel)NetworkCategories_ListViewControl.ItemContainerGenerator.ItemFromContainer(targetItem);
                    // These indexes come from the ListView but are applied to PrioritiesList in
                    // MoveItem, so the ListView must show the same items in the same order.
                    int oldIndex = NetworkCategories_ListViewControl.ItemContainerGenerator.IndexFromContainer(_draggedItem!);
                    int newIndex = NetworkCategories_ListViewControl.Items.IndexOf(targetData);

                    if (oldIndex != newIndex)
                    {
                        MoveItem(oldIndex, newIndex);

                        // Update priorities in settings
                        int prio = 0;
                        // Each group gets its one-based position as priority, capped at 7: with
                        // nine groups the priorities are 1 to 7, then 7 again for groups 8 and 9.
                        foreach (PriorityGroupModel priorityGroup in PrioritiesList)
                        {
                            // Every group needs at least one category; Streaming and Multimedia
                            // groups also need a second, which gets the same priority.
                            Globals.MainHelper.SetCategoryPrio(priorityGroup.Categories[0].Name, prio + 1);
                            if (priorityGroup.Categories[0].categoryID == UIUtils.ServiceHelper.CategoryID.Streaming ||
                                priorityGroup.Categories[0].categoryID == UIUtils.ServiceHelper.CategoryID.Multimedia)
                            {
                                Globals.MainHelper.SetCategoryPrio(priorityGroup.Categories[1].Name, prio + 1);
                            }

                            // Handle overflow of priority values (otherwise it will exceed the maximum possible number of categories)
                            if (prio < 6)
                                prio++;
                        }
                    }
                }
            }
        }

        void MoveItem(int oldIndex, int newIndex)
        {
            // Check if the new index is within the bounds of the collection
            if (oldIndex == newIndex || oldIndex < 0 || newIndex < 0 ||
                oldIndex >= PrioritiesList.Count || newIndex >= PrioritiesList.Count)
            {
                return;
            }

            // Perform the move operation
            PriorityGroupModel item = PrioritiesList[oldIndex];
            // Remove then insert at newIndex: in A,B,C,D moving 0 to 2 gives B,C,A,D, landing
            // after the target, while moving 3 to 1 gives A,D,B,C, landing before it.
            PrioritiesList.RemoveAt(oldIndex);
            PrioritiesList.Insert(newIndex, item);

            // Refresh list with new sorting
            NetworkCategories_ListViewControl.Items.Refresh();
        }

        private void NetworkCategories_ListView_DragOver(object sender, DragEventArgs e)
        {
            // targetItem is null over empty space in the list; then no adorner is created, but an
            // existing one still moves.
            ListViewItem? targetItem = Utils.FindAncestor<ListViewItem>(e.OriginalSource as UIElement)!;

            if (_draggedItem != null)
            {
                // The adorner is created on the first DragOver of a drag that is over an item, on
                // that item, and is removed after DoDragDrop returns.
                if (_dragAdorner == null && targetItem != null)
                {
                    CreateAdorner(targetItem);
                }
                // Only the Y offset from the press point is used, so dragging 30 pixels down
                // passes (0, 30) and the adorner slides vertically.
                UpdateAdornerPosition(new Point(0, e.GetPosition(NetworkCategories_ListViewControl).Y - _dragStartPoint.Y));
            }
        }
    }
}
