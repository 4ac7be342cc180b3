/*
 * Holds the view model handed over by the file properties dialog so this playlists panel can reach
 * the same data that the dialog binds to.
 */
using Helium.App.ViewModels;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Properties
{
    /// <summary>
    /// Interaction logic for FilePropertiesPlaylistsUserControl.xaml
    /// </summary>
    public partial class FilePropertiesPlaylistsUserControl
    {
        private FilePropertiesVm Vm { get; set; }

        public FilePropertiesPlaylistsUserControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Called once by the dialog's constructor; the control keeps the reference and does not
        /// copy it.
        /// </summary>
        public void SetProps(FilePropertiesVm vm)
        {
            this.Vm = vm;
        }

        private void PlaylistsListBox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }
    }
}
