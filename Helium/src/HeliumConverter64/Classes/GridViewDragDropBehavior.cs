/*
 * Lets a RadGridView accept files and folders dragged in from the shell, through an attached
 * IsEnabled property. Toggling the property finds or creates one behavior per grid and adds or
 * removes its Telerik drop handler. A drop sorts the paths into folders and supported audio files
 * and passes each list to a static callback shared by every grid. The row-drag handlers build and
 * read a payload keyed "DraggedData" and "DropDetails".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Controls.GridView;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.ViewModels;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;

namespace HeliumConverter64.Classes;

public class GridViewDragDropBehavior
{
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(GridViewDragDropBehavior), new PropertyMetadata(OnIsEnabledPropertyChanged));

    /// <summary>
    /// Maps each grid to a single behavior, so a later disable reaches the same instance whose
    /// OnDrop delegate was added. A delegate from a new instance would not match in
    /// RemoveDropHandler. The table holds its grids weakly, so a closed window's grid and its
    /// behavior can be collected.
    /// </summary>
    private static readonly ConditionalWeakTable<RadGridView, GridViewDragDropBehavior> Instances =
        new ConditionalWeakTable<RadGridView, GridViewDragDropBehavior>();

    private RadGridView _associatedObject;

    /// <summary>
    /// Both callbacks are static and shared by every grid; when one is null, that kind of drop is
    /// ignored.
    /// </summary>
    public static Action<List<string>> FolderDropAction { get; set; }

    public static Action<List<string>> FileDropAction { get; set; }

    public RadGridView AssociatedObject
    {
        get { return _associatedObject; }
        set { _associatedObject = value; }
    }

    public static bool GetIsEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsEnabledProperty);
    }

    /// <summary>
    /// obj must be a RadGridView, because any other type becomes a null dictionary key and the
    /// lookup throws. SetValue re-enters once through OnIsEnabledPropertyChanged when the value
    /// changes, so Initialize can run twice for one change.
    /// </summary>
    public static void SetIsEnabled(DependencyObject obj, bool value)
    {
        GridViewDragDropBehavior behavior = GetAttachedBehavior(obj as RadGridView);
        behavior.AssociatedObject = obj as RadGridView;
        if (value)
        {
            behavior.Initialize();
        }
        else
        {
            behavior.CleanUp();
        }
        obj.SetValue(IsEnabledProperty, value);
    }

    public static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        SetIsEnabled(dependencyObject, (bool)e.NewValue);
    }

    private static GridViewDragDropBehavior GetAttachedBehavior(RadGridView gridview)
    {
        GridViewDragDropBehavior gridViewDndBehavior;
        if (!Instances.TryGetValue(gridview, out gridViewDndBehavior))
        {
            gridViewDndBehavior = new GridViewDragDropBehavior() { AssociatedObject = gridview };
            Instances.AddOrUpdate(gridview, gridViewDndBehavior);
        }
        return gridViewDndBehavior;
    }

    protected virtual void Initialize()
    {
        // Removing before adding keeps OnDrop registered only once, even when Initialize runs
        // twice.
        UnsubscribeFromDragDropEvents();
        SubscribeToDragDropEvents();
    }

    protected virtual void CleanUp()
    {
        UnsubscribeFromDragDropEvents();
    }

    private void SubscribeToDragDropEvents()
    {
        DragDropManager.AddDropHandler(this.AssociatedObject, OnDrop);
    }

    private void UnsubscribeFromDragDropEvents()
    {
        DragDropManager.RemoveDropHandler(this.AssociatedObject, OnDrop);
    }

    private void OnDragInitialize(object sender, DragInitializeEventArgs e)
    {
        DropIndicationDetails dropDetails = new DropIndicationDetails();
        // The source may be an element inside the row, so its nearest GridViewRow ancestor is
        // used; outside any row, the grid's selected item is dragged instead.
        GridViewRow dragRow = e.OriginalSource as GridViewRow ?? (e.OriginalSource as FrameworkElement).ParentOfType<GridViewRow>();
        var currentDraggedItem = dragRow != null ?
             dragRow.Item : (sender as RadGridView).SelectedItem;
        dropDetails.CurrentDraggedItem = currentDraggedItem;

        var payload = DragDropPayloadManager.GeneratePayload(null);
        payload.SetData("DraggedData", currentDraggedItem);
        payload.SetData("DropDetails", dropDetails);

        e.Data = payload;
        e.DragVisual = new DragVisual() { Content = dropDetails, ContentTemplate = this.AssociatedObject.Resources["DraggedItemTemplate"] as DataTemplate };
        e.DragVisualOffset = e.RelativeStartPoint;
        e.AllowedEffects = DragDropEffects.Scroll | DragDropEffects.Copy | DragDropEffects.Move;
    }

    private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
    {
        e.SetCursor(Cursors.Arrow);
        e.Handled = true;
    }

    private void OnDragDropCompleted(object sender, DragDropCompletedEventArgs e)
    {
        var draggedItem = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");

        // An effect of None leaves the source collection intact; otherwise the item is removed
        // from ItemsSource, which must implement IList.
        if (e.Effects != DragDropEffects.None)
        {
            ((sender as RadGridView).ItemsSource as IList).Remove(draggedItem);
        }
    }

    private void OnDrop(object sender, DragEventArgs e)
    {
        // Paths that are neither an existing folder nor an existing supported audio file are
        // discarded, and folders are kept without checking their contents.
        var files = new List<string>();
        var dirs = new List<string>();

        var dataObj = (IDataObject)e.Data;

        // Only the shell's "FileDrop" format is read; any other payload leaves both lists empty,
        // so no callback runs.
        if (dataObj.GetFormats().ToList().Contains("FileDrop"))
        {
            var droppedItems = dataObj.GetData("FileDrop") as string[];

            foreach (var item in droppedItems)
            {
                if (Directory.Exists(item))
                {
                    dirs.Add(item);
                }
                else
                {
                    if (File.Exists(item))
                    {
                        if (ServiceLocator.SupportedFileExtensions.IsValidAudioFile(item))
                        {
                            files.Add(item);
                        }
                    }
                }
            }
        }

        // Folders are reported before files, each as one list per drop, and an empty list never
        // triggers its callback.
        if (dirs.Count > 0)
        {
            FolderDropAction?.Invoke(dirs);
        }

        if (files.Count > 0)
        {
            FileDropAction?.Invoke(files);
        }
    }

    private void OnDragOver(object sender, DragEventArgs e)
    {
        var draggedItem = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
        // The element type of ItemsSource is compared with the dragged object's exact runtime
        // type, so an item of a derived type is refused.
        Type draggedItemsType = (this.AssociatedObject.ItemsSource as IList).AsQueryable().ElementType;

        if (draggedItem.GetType() != draggedItemsType)
        {
            e.Effects = DragDropEffects.None;
        }

        DropIndicationDetails dropDetails = DragDropPayloadManager.GetDataFromObject(e.Data, "DropDetails") as DropIndicationDetails;
        if (dropDetails == null)
        {
            return;
        }

        dropDetails.CurrentDraggedOverItem = this.AssociatedObject;
        dropDetails.CurrentDropPosition = DropPosition.Inside;

        e.Handled = true;
    }
}
