/*
 * Stand-in for Telerik's RadWindow: a plain WPF Window with Telerik's Header, object Icon,
 * ContentControl Owner and the PreviewClosed event, raised when the window starts closing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls;

public class RadWindow : Window
{
    private object _header;
    private object _icon;

    /// <summary>
    /// The window caption; it is shown as the title.
    /// </summary>
    public object Header
    {
        get => _header;
        set
        {
            _header = value;
            Title = value?.ToString() ?? string.Empty;
        }
    }

    /// <summary>
    /// Any content may be the icon; an Image's source is shown as the window icon.
    /// </summary>
    public new object Icon
    {
        get => _icon;
        set
        {
            _icon = value;
            base.Icon = value is Image image ? image.Source : value as ImageSource;
        }
    }

    /// <summary>
    /// The owner; a Window owner is passed on to WPF.
    /// </summary>
    public new ContentControl Owner
    {
        get => base.Owner;
        set => base.Owner = value as Window;
    }

    public event EventHandler<WindowPreviewClosedEventArgs> PreviewClosed;

    protected override void OnClosing(CancelEventArgs e)
    {
        PreviewClosed?.Invoke(this, new WindowPreviewClosedEventArgs());
        base.OnClosing(e);
    }
}

/// <summary>
/// Arguments of RadWindow.PreviewClosed.
/// </summary>
public class WindowPreviewClosedEventArgs : EventArgs
{
}
