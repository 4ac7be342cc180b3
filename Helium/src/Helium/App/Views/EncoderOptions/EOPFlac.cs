/*
 * Code-behind for the FLAC options page. Populate loads compression level and normalization from
 * the shared encoder settings into the controls, and SaveSettings writes them back. In sync mode
 * the normalization checkbox is hidden.
 */
using Helium.Abstractions.Interfaces;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Classes;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Views.EncoderOptions;

/// <summary>
/// Interaction logic for EOPFlac.xaml
/// </summary>
public partial class EopFlac : IEncoderSettingsPage
{
    private readonly IEncoderSettings _encoderSettings;
    /// <summary>
    /// Nine labels whose positions 0 to 8 are the compression level itself, so SelectedIndex is
    /// stored unchanged.
    /// </summary>
    private readonly List<string> _compressionList = ["0 (Low)", "1", "2", "3", "4 (Medium)", "5", "6", "7", "8 (High)"];
    
    public EopFlac()
    {
        InitializeComponent();

        _encoderSettings = ServiceLocator.Instance.EncoderSettings;
        CompressionCombo.ItemsSource = _compressionList;
    }

    public void Populate(bool syncMode)
    {
        CompressionCombo.SelectedIndex = _encoderSettings.FlacCompression;
        Normalization.IsChecked = _encoderSettings.FlacUseNormalize;

        // Only the checkbox is hidden. SaveSettings still writes its state, which Populate loaded
        // from the settings.
        if (syncMode)
        {
            Normalization.Visibility = Visibility.Collapsed;
        }
    }

    public void SaveSettings()
    {
        _encoderSettings.FlacCompression = CompressionCombo.SelectedIndex;
        // IsChecked is nullable; comparing with true turns null into false.
        _encoderSettings.FlacUseNormalize = Normalization.IsChecked == true;
    }
}
