using Helium.App.ViewModels;
using System.Windows.Controls;

namespace Helium.App.Features.Properties;

public partial class FilePropertiesPlaylistsUserControl : UserControl
{
    private FilePropertiesVm Vm { get; set; }

    public FilePropertiesPlaylistsUserControl()
    {
        InitializeComponent();
    }

    public void SetProps(FilePropertiesVm vm)
    {
        Vm = vm;
    }

    private void PlaylistsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }
}
