/*
 * The details panel: lists the frames FilePropertiesVm.Frames holds, a header per tag block, and
 * copies the selected frame's key and value to the clipboard.
 */
using ZalreLia.Abstractions.Models;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Features.Properties;

public partial class FilePropertiesDetailsUserControl : UserControl
{
    public FilePropertiesDetailsUserControl()
    {
        InitializeComponent();
    }

    private void RadMenuItem_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        var parentFrame = (PlainTagFrame)AttributesListBox.SelectedItem;

        if (parentFrame == null)
        {
            return;
        }

        if (parentFrame.IsHeader)
        {
            return;
        }

        var data = $"{parentFrame.Key}, {parentFrame.Value}";
        var clipThread = new Thread(() => Clipboard.SetText(data));
        clipThread.SetApartmentState(ApartmentState.STA);
        clipThread.Start();
        clipThread.Join();
    }
}
