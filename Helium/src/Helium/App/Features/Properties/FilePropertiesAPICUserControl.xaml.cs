/*
 * Shows the embedded pictures of an audio file in a list box backed by an EditApicVm view model
 * that is also the control's DataContext. SetProps fills the view model and binds the list, and
 * list selection is pushed back into the view model.
 */
using HeliumConverter64.Helpers;
using ZalreLia;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Features.Properties;

public partial class FilePropertiesAPICUserControl
{
    private readonly Editing.EditApicVm _apicVm = new();

    public FilePropertiesAPICUserControl()
    {
        InitializeComponent();
        DataContext = _apicVm;
    }

    public void SetProps(IMAudioFile af, string filename)
    {
        _apicVm.Populate(af.Pictures, af.ActiveFileType, filename, af.Album, af.Artist);
        // The list is bound to the view model's Pictures after Populate has filled them.
        ApicLb.ItemsSource = _apicVm.Pictures;
    }

    public bool HasPictures => _apicVm.Pictures.Any();

    public void ClearPictures()
    {
        _apicVm.ClearPictures();
    }

    private void ApicLb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The list box selection is mirrored into the view model so its commands act on the chosen
        // picture.
        _apicVm.SelectedItem = (Editing.EditApicItem)ApicLb.SelectedItem;
    }
}
