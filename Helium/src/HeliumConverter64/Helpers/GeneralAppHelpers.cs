/*
 * Helpers shared by the windows and view models: a source of tag-library audio files built with
 * the program's settings, time formatting, opening links, folders and files in the shell, folder
 * and file selection dialogs, and saving and restoring a window's size and position in the
 * settings under one key per window.
 */
using System.Diagnostics;
using Microsoft.Win32;
using HeliumConverter64.Classes;
using HeliumConverter64.Models;
using Telerik.Windows.Controls;
using ZalreLia;
using ZalreLia.Helpers;

namespace HeliumConverter64.Helpers;

public static class GeneralAppHelpers
{
    /// <summary>
    /// Builds audio files the way the tag library's factory does, with the program's settings,
    /// an empty custom field map and the program's log.
    /// </summary>
    public static AudioFileSource AudioFileFactory { get; } = new AudioFileSource();

    public class AudioFileSource
    {
        /// <summary>
        /// A new, empty audio file; fastDecoding skips the slower parts of reading.
        /// </summary>
        public IMAudioFile GetInstance(bool fastDecoding = false)
        {
            return new IMAudioFile(ImGeneralHelper.DefaultTagModes, HacGlobal.Instance, new CustomFieldMapper(), fastDecoding, new TagLogServiceProxy());
        }
    }

    /// <summary>
    /// Formats a length in seconds as m:ss, or h:mm:ss from one hour on or when alwaysShowHours is
    /// set; 125 gives "2:05".
    /// </summary>
    public static string FormatTime(long seconds, bool alwaysShowHours = false)
    {
        var time = TimeSpan.FromSeconds(seconds);
        return alwaysShowHours || time.TotalHours >= 1
            ? $"{(int)time.TotalHours}:{time.Minutes:00}:{time.Seconds:00}"
            : $"{time.Minutes}:{time.Seconds:00}";
    }

    /// <summary>
    /// Opens the address in the default browser.
    /// </summary>
    public static void OpenUrl(string url)
    {
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }

    /// <summary>
    /// Opens the folder in Explorer; with onlyIfExists, a missing folder opens nothing.
    /// </summary>
    public static void OpenWindowsExplorer(string folder, bool onlyIfExists)
    {
        if (onlyIfExists && !Directory.Exists(folder))
        {
            return;
        }
        Process.Start(new ProcessStartInfo("explorer.exe", $"\"{folder}\"") { UseShellExecute = true });
    }

    /// <summary>
    /// Opens the file with the program the system associates with it.
    /// </summary>
    public static void OpenDefaultApp(string file)
    {
        Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
    }

    /// <summary>
    /// Stores the window's normal size and position, and whether it is maximized, under key, or
    /// under the window's type name when key is empty.
    /// </summary>
    public static void SaveWindowState(RadWindow window, string key)
    {
        var bounds = window.WindowState == System.Windows.WindowState.Normal
            ? new System.Windows.Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
            : window.RestoreBounds;

        HacGlobal.Instance.WindowStates[WindowKey(window, key)] = new WindowStateHolder
        {
            Left = bounds.Left,
            Top = bounds.Top,
            Width = bounds.Width,
            Height = bounds.Height,
            WindowState = window.WindowState == System.Windows.WindowState.Maximized ? WindowState.Maximized : WindowState.Normal
        };
    }

    /// <summary>
    /// Puts back what SaveWindowState stored under the same key; a window with nothing stored keeps
    /// its placement.
    /// </summary>
    public static void RestoreWindowState(RadWindow window, string key = null)
    {
        if (!HacGlobal.Instance.WindowStates.TryGetValue(WindowKey(window, key), out var state))
        {
            return;
        }

        window.Left = state.Left;
        window.Top = state.Top;
        window.Width = state.Width;
        window.Height = state.Height;
        window.WindowState = state.WindowState == WindowState.Maximized
            ? System.Windows.WindowState.Maximized
            : System.Windows.WindowState.Normal;
    }

    private static string WindowKey(RadWindow window, string key) => string.IsNullOrEmpty(key) ? window.GetType().Name : key;

    /// <summary>
    /// Asks for a folder, starting in initialFolder. Item1 tells whether one was chosen, Item2 is
    /// the chosen folder.
    /// </summary>
    public static Tuple<bool, string> SelectFolder(string initialFolder)
    {
        var dialog = new OpenFolderDialog { InitialDirectory = initialFolder };
        return dialog.ShowDialog() == true
            ? Tuple.Create(true, dialog.FolderName)
            : Tuple.Create(false, string.Empty);
    }

    /// <summary>
    /// Asks for one or more files matching filter, starting in initialFolder; empty when cancelled.
    /// </summary>
    public static string[] SelectFiles(string initialFolder, string filter)
    {
        var dialog = new OpenFileDialog { InitialDirectory = initialFolder, Filter = filter, Multiselect = true };
        return dialog.ShowDialog() == true ? dialog.FileNames : [];
    }

    /// <summary>
    /// Makes sure the folder the add dialogs start in exists: the music folder when none was used
    /// yet or the last one is gone.
    /// </summary>
    public static void AssignLastUsedFolder()
    {
        if (string.IsNullOrEmpty(HacGlobal.Instance.LastUsedFolder) || !Directory.Exists(HacGlobal.Instance.LastUsedFolder))
        {
            HacGlobal.Instance.LastUsedFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
        }
    }
}
