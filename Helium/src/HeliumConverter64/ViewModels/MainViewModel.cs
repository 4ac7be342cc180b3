/*
 * The main window's view model: the track list, the output formats and the conversion. Tracks are
 * added from dialogs or drops on a background task: each supported file is read through the tag
 * library, folders are searched with their subfolders, and the list is cleared first when the
 * settings say so. The convert command hands the listed files to the conversion engine on a
 * background task with the settings' format, output folder, conflict mode and delete-source
 * choice. Progress and texts go out through the delegates the window sets. The saved encoder
 * settings are loaded when it is made. It touches no WPF type.
 */
using System.Collections.ObjectModel;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Core.Utils.Win.Convert;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Helpers;
using HeliumConverter64.Models;
using Telerik.Windows.Controls;

namespace HeliumConverter64.ViewModels;

public class MainViewModel : ViewModelBase
{
    private readonly IEncoderSettings _encoderSettings;
    private ConversionComboItem _selectedConversionComboItem;
    private bool _isConverting;
    private Task _adding = Task.CompletedTask;
    private bool _clearOnNextAdd;

    public MainViewModel(IEncoderSettings encoderSettings)
    {
        _encoderSettings = encoderSettings;
        // The saved encoder choices, which the display text and the conversions use.
        _encoderSettings.LoadSettings(AppPathsHelper.EncoderSettingsFile);

        ConversionItems =
        [
            new ConversionComboItem(ConversionModes.MP3, "MP3"),
            new ConversionComboItem(ConversionModes.OGG, "OGG Vorbis"),
            new ConversionComboItem(ConversionModes.FLAC, "FLAC"),
            new ConversionComboItem(ConversionModes.AAC, "AAC"),
            new ConversionComboItem(ConversionModes.M4A, "M4A"),
            new ConversionComboItem(ConversionModes.MP4, "MP4"),
            new ConversionComboItem(ConversionModes.WMA, "WMA"),
            new ConversionComboItem(ConversionModes.WAVPACK, "WavPack"),
            new ConversionComboItem(ConversionModes.WAV, "WAV")
        ];

        AddFilesCommand = new RelayCommand(_ =>
        {
            var files = GeneralAppHelpers.SelectFiles(HacGlobal.Instance.LastUsedFolder, ServiceLocator.SupportedFileExtensions.AudioFileFilterOpenDialog);
            if (files.Length > 0)
            {
                HacGlobal.Instance.LastUsedFolder = Path.GetDirectoryName(files[0]);
                AddFilesAsync(() => files);
            }
        }, () => !_isConverting);
        AddFolderCommand = new RelayCommand(_ =>
        {
            var folder = GeneralAppHelpers.SelectFolder(HacGlobal.Instance.LastUsedFolder);
            if (folder.Item1)
            {
                HacGlobal.Instance.LastUsedFolder = folder.Item2;
                AddFoldersFromDrop([folder.Item2]);
            }
        }, () => !_isConverting);
        ChooseOutputFolderCommand = new RelayCommand(_ =>
        {
            var folder = GeneralAppHelpers.SelectFolder(OutputFolder);
            if (folder.Item1)
            {
                OutputFolder = folder.Item2;
            }
        }, () => !_isConverting);
        RemoveCommand = new RelayCommand(_ => RemoveTracks(SelectedTracksFunc?.Invoke() ?? SelectedTracks), () => !_isConverting);
        ConvertCommand = new RelayCommand(_ => ConvertAsync(), () => !_isConverting && Tracks.Count > 0);
    }

    /// <summary>
    /// Called with (done, total) while tracks are added.
    /// </summary>
    public Action<int, int> UpdateProgressAction { get; set; }

    /// <summary>
    /// Called with (current file, total files, fraction done 0 to 1) while converting.
    /// </summary>
    public Action<int, int, double> UpdateProgressConvertingAction { get; set; }

    public Action<string> UpdateProgressTextAction { get; set; }

    /// <summary>
    /// Returns the tracks selected in the window's grid.
    /// </summary>
    public Func<List<HeliumTrack>> SelectedTracksFunc { get; set; }

    public List<HeliumTrack> SelectedTracks { get; set; } = [];

    public ObservableCollection<HeliumTrack> Tracks { get; } = [];

    public List<ConversionComboItem> ConversionItems { get; }

    /// <summary>
    /// The chosen output format; choosing one keeps it in the settings.
    /// </summary>
    public ConversionComboItem SelectedConversionComboItem
    {
        get => _selectedConversionComboItem;
        set
        {
            _selectedConversionComboItem = value;
            if (value != null)
            {
                HacGlobal.Instance.ConvertToEncodingMode = (int)value.Mode;
            }
            OnPropertyChanged(() => SelectedConversionComboItem);
            OnPropertyChanged(() => EncoderDisplayText);
        }
    }

    /// <summary>
    /// The folder converted files go to, kept in the settings.
    /// </summary>
    public string OutputFolder
    {
        get => HacGlobal.Instance.OutputFolder;
        set
        {
            HacGlobal.Instance.OutputFolder = value;
            OnPropertyChanged(() => OutputFolder);
        }
    }

    /// <summary>
    /// Whether each converted file goes to its source's folder instead, kept in the settings.
    /// </summary>
    public bool OutputToSamePath
    {
        get => HacGlobal.Instance.ConvertToOutputToSamePath;
        set
        {
            HacGlobal.Instance.ConvertToOutputToSamePath = value;
            OnPropertyChanged(() => OutputToSamePath);
        }
    }

    public RelayCommand ChooseOutputFolderCommand { get; }

    public RelayCommand AddFilesCommand { get; }

    public RelayCommand AddFolderCommand { get; }

    public RelayCommand RemoveCommand { get; }

    public RelayCommand ConvertCommand { get; }

    /// <summary>
    /// The chosen format's encoder settings as text, shown beside the format.
    /// </summary>
    public string EncoderDisplayText => _selectedConversionComboItem == null
        ? string.Empty
        : _encoderSettings.EncoderDisplayText(_selectedConversionComboItem.Mode);

    /// <summary>
    /// Tells the window that the encoder settings changed, so the display text is read again.
    /// </summary>
    public void EncoderSettingsChanged() => OnPropertyChanged(() => EncoderDisplayText);

    public Task AddFilesFromDrop(List<string> files) => AddFilesAsync(() => files);

    public Task AddFoldersFromDrop(List<string> folders) => AddFilesAsync(() => FilesInFolders(folders));

    /// <summary>
    /// Every file in the folders and all their subfolders.
    /// </summary>
    private static IEnumerable<string> FilesInFolders(IEnumerable<string> folders) =>
        folders.SelectMany(folder => Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.OrdinalIgnoreCase));

    /// <summary>
    /// On a background task, reads each supported file into a track; files the tag library cannot
    /// load are logged and left out. The list is changed on the thread that called, the window's.
    /// Adds run one after the other in the order asked; one asked while another is still running
    /// (the folders, then the files of one drop) joins it, so the list is cleared once for both.
    /// </summary>
    private Task AddFilesAsync(Func<IEnumerable<string>> listFiles)
    {
        var caller = SynchronizationContext.Current;
        void OnCaller(Action action)
        {
            if (caller == null)
            {
                action();
            }
            else
            {
                caller.Send(_ => action(), null);
            }
        }

        if (_adding.IsCompleted)
        {
            _clearOnNextAdd = HacGlobal.Instance.ClearTracklistOnAddFiles;
        }

        return _adding = _adding.ContinueWith(_ =>
        {
            var supported = listFiles().Where(x => ServiceLocator.SupportedFileExtensions.IsValidAudioFile(x)).ToList();
            if (supported.Count == 0)
            {
                return;
            }

            if (_clearOnNextAdd)
            {
                _clearOnNextAdd = false;
                OnCaller(Tracks.Clear);
            }

            for (var i = 0; i < supported.Count; i++)
            {
                UpdateProgressAction?.Invoke(i, supported.Count);
                UpdateProgressTextAction?.Invoke(Path.GetFileName(supported[i]));
                var track = ReadTrack(supported[i]);
                if (track != null)
                {
                    OnCaller(() => Tracks.Add(track));
                }
            }

            UpdateProgressAction?.Invoke(supported.Count, supported.Count);
            UpdateProgressTextAction?.Invoke($"{Tracks.Count} {TranslationHelper.GetString("Tracks")}");
        }, TaskScheduler.Default);
    }

    private static HeliumTrack ReadTrack(string filename)
    {
        try
        {
            var audioFile = GeneralAppHelpers.AudioFileFactory.GetInstance(false);
            if (!audioFile.LoadFile(filename, false))
            {
                ServiceLocator.Log.Warning("Unable to read: " + filename);
                return null;
            }

            var props = audioFile.GetAudioProperties;
            return new HeliumTrack
            {
                Filename = filename,
                Artist = audioFile.Artist,
                Title = audioFile.Title,
                Album = audioFile.Album,
                Duration = GeneralAppHelpers.FormatTime(props.Duration),
                Bitrate = props.Bitrate,
                Size = props.FileSize,
                Format = props.Filetype
            };
        }
        catch (Exception ex)
        {
            ServiceLocator.Log.Error("Unable to read: " + filename, ex);
            return null;
        }
    }

    private void RemoveTracks(List<HeliumTrack> tracks)
    {
        foreach (var track in tracks.ToList())
        {
            Tracks.Remove(track);
        }
        UpdateProgressTextAction?.Invoke($"{Tracks.Count} {TranslationHelper.GetString("Tracks")}");
    }

    /// <summary>
    /// Converts every listed track on a background task; the returned task ends with the engine's
    /// results. Failures are logged, and the text tells how many files were converted.
    /// </summary>
    public Task<List<ConvertItem>> ConvertAsync()
    {
        var files = Tracks.Select(x => x.Filename).ToList();
        var settings = HacGlobal.Instance;
        var mode = (ConversionModes)settings.ConvertToEncodingMode;
        var outputFolder = settings.ConvertToOutputToSamePath ? null : settings.OutputFolder;
        var conflictMode = (ConvertConflictMode)settings.ConvertToConvertConflictMode;
        _isConverting = true;

        return Task.Run(async () =>
        {
            try
            {
                var engine = ServiceLocator.Resolve<ConvertFile>();
                var results = await engine.ConvertAsync(files, mode, outputFolder, conflictMode, settings.DeleteSourceFiles,
                    (current, total, fraction) => UpdateProgressConvertingAction?.Invoke(current, total, fraction),
                    text => UpdateProgressTextAction?.Invoke(text));

                foreach (var failed in results.Where(x => !x.Success && !x.Skipped))
                {
                    ServiceLocator.Log.Error($"Unable to convert {failed.Source}: {failed.Error}");
                }
                // Reset before the last text, on which the window asks the commands again.
                _isConverting = false;
                UpdateProgressTextAction?.Invoke($"{TranslationHelper.GetString("Converted")} {results.Count(x => x.Success)}/{files.Count}");
                return results;
            }
            finally
            {
                _isConverting = false;
            }
        });
    }
}
