/*
 * Code-behind for the AAC-family quality page: one combo box edits one of three quality indexes,
 * AACQuality, M4AQuality or Mp4Quality, in the shared encoder settings, chosen by the conversion
 * mode. Populate records the mode and loads that index into the combo. SaveSettings later writes
 * the selection back to the same index, so Populate must run first.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Classes;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Views.EncoderOptions;

public partial class EopAac: IEncoderSettingsPage
{
    private readonly IEncoderSettings _encoderSettings;
    /// <summary>
    /// Set by Populate and read by SaveSettings, so both calls act on the same quality field.
    /// </summary>
    private ConversionModes _mode;

    public EopAac()
    {
        InitializeComponent();
        _encoderSettings = ServiceLocator.Instance.EncoderSettings;
        QualityCombo.ItemsSource = _encoderSettings.AACQualities;
    }

    public void Populate(ConversionModes mode)
    {
        _mode = mode;

        // Modes other than the three AAC ones keep the current selection. For example,
        // ConvertToM4A loads M4AQuality, and saving afterwards updates only M4AQuality.
        QualityCombo.SelectedIndex = mode switch
        {
            ConversionModes.ConversionToNeroAac => _encoderSettings.AACQuality,
            ConversionModes.ConvertToM4A => _encoderSettings.M4AQuality,
            ConversionModes.ConvertToMp4 => _encoderSettings.Mp4Quality,
            _ => QualityCombo.SelectedIndex,
        };
    }

    public void SaveSettings()
    {
        // No case matches any other mode, so SaveSettings then changes nothing.
        switch (_mode)
        {
            case ConversionModes.ConversionToNeroAac:
                _encoderSettings.AACQuality = QualityCombo.SelectedIndex;
                break;
            case ConversionModes.ConvertToM4A:
                _encoderSettings.M4AQuality = QualityCombo.SelectedIndex;
                break;
            case ConversionModes.ConvertToMp4:
                _encoderSettings.Mp4Quality = QualityCombo.SelectedIndex;
                break;
        }
    }
}
