/*
 * A navigation link: a text with a marker line shown while it is selected. A click calls
 * OnSelected; the owner decides what becomes selected.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Helium.App.UserControls
{
    public partial class NavLinkButtonUserControl
    {
        private bool _isSelected;

        public NavLinkButtonUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called with this control when it is clicked.
        /// </summary>
        public EventHandler OnSelected { get; set; }

        public string Text
        {
            get => TextTb.Text;
            set => TextTb.Text = value;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                Marker.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private void NavLinkButtonUserControl_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnSelected?.Invoke(this, EventArgs.Empty);
        }
    }
}
