/*
 * Holds view-model state for an item dragged within a grid: the dragged item, the item under the
 * pointer and the drop position. Setters raise PropertyChanged through Telerik's ViewModelBase
 * only when the new value differs, by reference for the object properties, so bound drag visuals
 * refresh without repeat notifications.
 */
using Telerik.Windows.Controls;

namespace HeliumConverter64.Classes
{
    public class DropIndicationDetails : ViewModelBase
    {
        private object currentDraggedItem;

        private DropPosition currentDropPosition;

        private object currentDraggedOverItem;

        public object CurrentDraggedOverItem
        {
            get
            {
                return currentDraggedOverItem;
            }

            set
            {
                if (currentDraggedOverItem != value)
                {
                    currentDraggedOverItem = value;
                    this.OnPropertyChanged(() => this.CurrentDraggedOverItem);
                }
            }
        }

        /// <summary>
        /// Plain auto-property: changing it raises no PropertyChanged, so bindings to it do not
        /// update.
        /// </summary>
        public int DropIndex { get; set; }

        public DropPosition CurrentDropPosition
        {
            get
            {
                return currentDropPosition;
            }
            set
            {
                if (currentDropPosition != value)
                {
                    currentDropPosition = value;
                    this.OnPropertyChanged(() => this.CurrentDropPosition);
                }
            }
        }

        public object CurrentDraggedItem
        {
            get
            {
                return currentDraggedItem;
            }

            set
            {
                if (currentDraggedItem != value)
                {
                    currentDraggedItem = value;
                    this.OnPropertyChanged(() => this.CurrentDraggedItem);
                }
            }
        }

    }
}
