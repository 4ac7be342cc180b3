/*
 * Builds the converter's main window: the constructor creates the MainViewModel from the resolved
 * encoder settings, loads the Windows11 theme and wires the view model's progress and selection
 * callbacks and the grid's drop handlers to the UI. Progress callbacks may arrive off the UI
 * thread and marshal through Dispatcher.Invoke. The BASS audio library starts only in the Loaded
 * handler, since it needs the main window's handle, and window state and settings are saved when
 * the window closes.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.UserControls;
using System.Linq;
using System.Windows.Navigation;
using Un4seen.Bass;
using Un4seen.BassMix;
using HeliumConverter64;
using System;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Classes;
using HeliumConverter64.Helpers;
using HeliumConverter64.Models;
using HeliumConverter64.ViewModels;
using Telerik.Windows.Controls;

namespace HeliumConverter64;

public partial class MainWindow
{
    /// <summary>
    /// Created once in the constructor, used as the DataContext and shared by every handler below.
    /// </summary>
    private readonly MainViewModel _viewModel;

    public MainWindow()
    {
        InitializeComponent();

        var log = ServiceLocator.Log;

        log.Info("CreateVm");
        // The view model must exist before the callbacks below are attached to it.
        _viewModel = new MainViewModel(ServiceLocator.Resolve<IEncoderSettings>());
        log.Info("CreatedVm");

        Icon = new Image { Source = new BitmapImage(new Uri("Icons/mainicon.ico", UriKind.Relative)) };

        log.Info("Icon");

        // The palette properties set next are applied after the preset is loaded, so they sit on
        // top of it.
        Windows11Palette.LoadPreset(HacGlobal.Instance.UseLightTheme
            ? Windows11Palette.ColorVariation.Light
            : Windows11Palette.ColorVariation.Dark);
        Windows11Palette.Palette.FontSize = Windows11Palette.Palette.FontSize;
        // With the system accent on, StyleHelper.AccentColor is derived from the user's Windows
        // accent.
        Windows11Palette.Palette.UseSystemAccentColor = true;
        Windows11Palette.Palette.FontFamily = new System.Windows.Media.FontFamily("Calibri");
        log.Info("Themes");

        _viewModel.UpdateProgressAction += (current, total) =>
        {
            // Invoke blocks the reporting thread until the ring has updated, so progress reports
            // are shown in order.
            Dispatcher.Invoke(new Action(() => TotalProgressRing.UpdateProgress(current, total)));
        };

        _viewModel.UpdateProgressConvertingAction += (current, total, fraction) =>
        {
            Dispatcher.Invoke(() =>
            {
                // fraction runs from 0 to 1, e.g. 0.456 gives 45 (truncated), and the label shows the
                // same value.
                TotalProgressRing.Progress = (int)(fraction * 100.0);
                TotalMessageLabel.Text = $@"{TranslationHelper.GetString("ConvertingFile")} {current}/{total} ({TotalProgressRing.Progress}%)";
            });
        };

        // Reads the grid's selection at the moment the view model asks for it.
        _viewModel.SelectedTracksFunc = () => GridView.SelectedItems.Cast<HeliumTrack>().ToList();
        _viewModel.UpdateProgressTextAction = (text) =>
        {
            Dispatcher.Invoke(() =>
            {
                TotalMessageLabel.Text = text;
                // The track count and the converting flag change off the UI thread, which WPF does
                // not notice: the commands' CanExecute is asked again here.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            });
        };


        // Dropped file and folder paths are handed to the view model unchanged.
        GridViewDragDropBehavior.FileDropAction = files =>
        {
            _viewModel.AddFilesFromDrop(files);

        };
        GridViewDragDropBehavior.FolderDropAction = folders =>
        {
            _viewModel.AddFoldersFromDrop(folders);
        };

        log.Info("Delegates");

        DataContext = _viewModel;

        ConversionModeComboBox.ItemsSource = _viewModel.ConversionItems;
        // Restores the last used mode: the item whose Mode equals the saved ConvertToEncodingMode
        // (e.g. saved 2 picks the item with mode 2), else the first item; an empty list makes the
        // index throw.
        var selected = _viewModel.ConversionItems.FirstOrDefault(x => (int)x.Mode == HacGlobal.Instance.ConvertToEncodingMode) ?? _viewModel.ConversionItems[0];
        _viewModel.SelectedConversionComboItem = selected;
        GeneralAppHelpers.AssignLastUsedFolder();

        log.Info("InitDone");
    }

    /// <summary>
    /// Passes the status through; on false it fetches BASS's last error code before returning
    /// false.
    /// </summary>
    private static bool ExecBassCommandAndLog(bool status, string method)
    {
        if (status)
            return true;
        Bass.BASS_ErrorGetCode();
        return false;
    }

    /// <summary>
    /// Needs the main window's handle, so it is called from Loaded and not from the constructor.
    /// </summary>
    private static void InitBass()
    {
        BassNet.Registration("licensing@vendor.example", "YOUR_BASS_REGISTRATION_KEY");

        var windowsHandle = new WindowInteropHelper(Application.Current.MainWindow!).Handle;

        // Default output device (-1) at 44100 Hz; BASS_DEVICE_LATENCY makes BASS measure output
        // latency.
        ExecBassCommandAndLog(Un4seen.Bass.Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_LATENCY, windowsHandle), "Init");

        // Playback buffer of 3000 milliseconds, then two update threads.
        ExecBassCommandAndLog(Un4seen.Bass.Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_BUFFER, 3000), "SetConfigDsound");

        ExecBassCommandAndLog(Un4seen.Bass.Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_UPDATETHREADS, 2), "SetThreads");

        // Add-on decoders; a failed load returns 0 and is ignored, leaving that format
        // unavailable.
        Un4seen.Bass.Bass.BASS_PluginLoad("bassflac.dll"); //FLAC
        Un4seen.Bass.Bass.BASS_PluginLoad("bass_aac.dll"); // AAC
        Un4seen.Bass.Bass.BASS_PluginLoad("bass_mpc.dll"); // Musepack
        Un4seen.Bass.Bass.BASS_PluginLoad("basswv.dll"); //WavePack
        Un4seen.Bass.Bass.BASS_PluginLoad("bassape.dll"); //Monkey
    }

    /// <summary>
    /// Keeps the view model's selection in step with the grid after every change.
    /// </summary>
    private void GridView_OnSelectionChanged(object? sender, SelectionChangeEventArgs e)
    {
        _viewModel.SelectedTracks = GridView.SelectedItems.Cast<HeliumTrack>().ToList();
    }

    /// <summary>
    /// Opens the file properties dialog for the tracks selected in the grid; with none selected
    /// the dialog closes at once.
    /// </summary>
    private async void PropertiesButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Shown before initialisation, so the dialog appears while the tracks load asynchronously.
        var dialog = new FilePropertiesDialog();
        dialog.Show();
        await dialog.InitializeToolAsync(GridView.SelectedItems.Cast<HeliumTrack>().ToList());
    }

    private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Appends " 64-bit" to the title only in a 64-bit process.
        Header = Environment.Is64BitProcess ? $"{Header} 64-bit" : Header;
     
        InitBass();
        
        // A saved window state is restored only after the first run; the first run just sets the
        // flag, which is persisted when the window closes.
        if (HacGlobal.Instance.HasBeenStarted)
        {
            GeneralAppHelpers.RestoreWindowState(this);
        }
        else
        {
            HacGlobal.Instance.HasBeenStarted = true;
        }
    }

    private void MainWindow_OnPreviewClosed(object? sender, WindowPreviewClosedEventArgs e)
    {
        // Saves the window state, then all settings, including HasBeenStarted.
        GeneralAppHelpers.SaveWindowState(this, "");
        HacGlobal.SaveSettings();
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        GeneralAppHelpers.OpenUrl(e.Uri.ToString());
    }

    /// <summary>
    /// Opens the encoder options of the chosen format on the encoder settings file; afterwards the
    /// format's display text shows what was saved.
    /// </summary>
    private void EncoderOptionsButton_OnClick(object sender, RoutedEventArgs e)
    {
        var dialog = new Helium.App.Dialogs.EncoderOptions();
        dialog.Populate(_viewModel.SelectedConversionComboItem.Mode, AppPathsHelper.EncoderSettingsFile);
        dialog.ShowDialog();
        // ShowDialog blocks until the dialog closes, so this refresh runs only once editing ends,
        // whether it was saved or cancelled.
        _viewModel.EncoderSettingsChanged();
    }

    private void OptionsButton_OnClick(object sender, RoutedEventArgs e)
    {
        Features.Options.OptionsWindow.ShowOptions();
    }
}
