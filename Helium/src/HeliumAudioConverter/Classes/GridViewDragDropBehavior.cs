/*
 * Lets a Telerik RadGridView accept files and folders dropped from outside, switched on through
 * the IsEnabled attached property. Setting the property finds or creates one behavior object per
 * grid in a static dictionary and attaches or removes its drop handler. A drop splits the dropped
 * paths into folders and supported audio files and passes each non-empty list to the static
 * FolderDropAction or FileDropAction callbacks, which every grid using the behavior shares.
 */
using HeliumAudioConverter.Bootstrapper;
using HeliumAudioConverter.Classes;
using HeliumAudioConverter.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;

namespace HeliumAudioConverter.Classes
{
    public class GridViewDragDropBehavior
    {
        /// <summary>
        /// Static, so one pair of callbacks serves every attached grid; while a callback is null,
        /// the matching paths are dropped silently.
        /// </summary>
        public static Action<List<string>> FolderDropAction { get; set; }
        public static Action<List<string>> FileDropAction { get; set; }

        #region Fields
        private RadGridView _associatedObject;
        /// <summary>
        /// Keyed by grid, so repeated IsEnabled changes act on the same behavior object and remove
        /// the same handler delegate they added.
        /// </summary>
        private static Dictionary<RadGridView, GridViewDragDropBehavior> instances;
        #endregion
        
        #region Properties
        public RadGridView AssociatedObject
        {
            get
            {
                return this._associatedObject;
            }
            set
            {
                this._associatedObject = value;
            }
        }
        #endregion
        
        #region Static Constructor
        static GridViewDragDropBehavior()
        {
            instances = new Dictionary<RadGridView, GridViewDragDropBehavior>();
        }
        #endregion

        #region IsEnabled
        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(GridViewDragDropBehavior.IsEnabledProperty);
        }
        
        /// <summary>
        /// obj must be a RadGridView; any other object gives a null key, which the dictionary
        /// rejects. The handler is switched before the value is stored. When code calls this
        /// directly, SetValue fires the change callback once, which comes back here with the same
        /// value; that second SetValue raises nothing because WPF only calls back on a real change.
        /// </summary>
        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            GridViewDragDropBehavior attachedBehavior = GetAttachedBehavior(obj as RadGridView);
            attachedBehavior.AssociatedObject = obj as RadGridView;

            if (value)
            {
                attachedBehavior.Initialize();
            }
            else
            {
                attachedBehavior.CleanUp();
            }

            obj.SetValue(GridViewDragDropBehavior.IsEnabledProperty, value);
        }
        
        /// <summary>
        /// Re-enters SetIsEnabled; because Initialize removes OnDrop before adding it, the handler
        /// stays attached once even when both this callback and a direct SetIsEnabled call run.
        /// </summary>
        public static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            SetIsEnabled(dependencyObject, (bool)e.NewValue);
        }
        #endregion
        
        #region Helpers
        /// <summary>
        /// Creates and caches the behavior for a grid on its first request; later calls return the
        /// cached one.
        /// </summary>
        static GridViewDragDropBehavior GetAttachedBehavior(RadGridView gridview)
        {
            if (!GridViewDragDropBehavior.instances.ContainsKey(gridview))
            {
                GridViewDragDropBehavior.instances[gridview] = new GridViewDragDropBehavior();
                GridViewDragDropBehavior.instances[gridview].AssociatedObject = gridview;
            }

            return GridViewDragDropBehavior.instances[gridview];
        }
        #endregion

        /// <summary>
        /// No default value is given, so the property takes bool's default, false, which
        /// GetIsEnabled can cast safely.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled",
                typeof(bool),
                typeof(GridViewDragDropBehavior),
                new PropertyMetadata(OnIsEnabledPropertyChanged));

        #region Methods
        protected virtual void Initialize()
        {
            this.UnsubscribeFromDragDropEvents();
            this.SubscribeToDragDropEvents();
        }

        protected virtual void CleanUp()
        {
            this.UnsubscribeFromDragDropEvents();
        }

        private void SubscribeToDragDropEvents()
        {
            DragDropManager.AddDropHandler(this.AssociatedObject, OnDrop);
        }

        private void UnsubscribeFromDragDropEvents()
        {
            DragDropManager.RemoveDropHandler(this.AssociatedObject, OnDrop);
        }

        private void OnDragInitialize(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs e)
        {
            DropIndicationDetails details = new DropIndicationDetails();

            var draggedRow = e.OriginalSource as GridViewRow ?? (e.OriginalSource as FrameworkElement).ParentOfType<GridViewRow>();
            var draggedItem = draggedRow != null ? draggedRow.Item : (sender as RadGridView).SelectedItem;

            details.CurrentDraggedItem = draggedItem;

            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData("DraggedData", draggedItem);
            payload.SetData("DropDetails", details);

            e.Data = payload;
            e.DragVisual = new DragVisual() { Content = details, ContentTemplate = this.AssociatedObject.Resources["DraggedItemTemplate"] as DataTemplate };
            e.DragVisualOffset = e.RelativeStartPoint;
            e.AllowedEffects = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll;
        }

        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            e.SetCursor(Cursors.Arrow);
            e.Handled = true;
        }

        private void OnDragDropCompleted(object sender, Telerik.Windows.DragDrop.DragDropCompletedEventArgs e)
        {
            object draggedItem = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");

            if (e.Effects != DragDropEffects.None)
            {
                IList itemsSource = (sender as RadGridView).ItemsSource as IList;
                itemsSource.Remove(draggedItem);
            }
        }

        /// <summary>
        /// Only the standard FileDrop format is read, and e.Data must be a WPF IDataObject; other
        /// data leaves both lists empty and nothing is invoked. Each path is checked on disk:
        /// folders are kept as they are, existing files only if SupportedFileExtensions accepts
        /// them, and paths that are neither are ignored. Folders are reported first, so a drop of
        /// one folder and one supported file runs FolderDropAction before FileDropAction.
        /// </summary>
        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            List<string> filenames = new List<string>();
            List<string> dirnames = new List<string>();
            IDataObject dataObject = e.Data as IDataObject;
            if (dataObject.GetFormats().ToList().Contains("FileDrop"))
            {
                string[] names = (string[])dataObject.GetData("FileDrop");
                foreach (string name in names)
                {
                    if (Directory.Exists(name))
                    {
                        dirnames.Add(name);
                    } 
                    else if (File.Exists(name))
                    {
                        // Resolved through ServiceLocator for each file, so the container must be
                        // built before any drop.
                        bool supported = ServiceLocator.Instance.SupportedFileExtensions.IsValidAudioFile(name);
                        if (supported)
                        {
                            filenames.Add(name);
                        }
                    }

                }
            }
            if (dirnames.Count > 0)
            {
                FolderDropAction?.Invoke(dirnames);
            }

            if (filenames.Count > 0)
            {
                FileDropAction?.Invoke(filenames);
            }
        }


        private void OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            object draggedData = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");

            Type itemsType = (this.AssociatedObject.ItemsSource as IList).AsQueryable().ElementType;

            if (draggedData.GetType() != itemsType)
            {
                e.Effects = DragDropEffects.None;
            }

            DropIndicationDetails details = DragDropPayloadManager.GetDataFromObject(e.Data, "DropDetails") as DropIndicationDetails;
            details.CurrentDraggedOverItem = this.AssociatedObject;
            details.CurrentDropPosition = Telerik.Windows.Controls.DropPosition.Inside;

            e.Handled = true;
        }

        #endregion
    }
}
