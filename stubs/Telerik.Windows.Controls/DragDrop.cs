/*
 * Stand-in for Telerik's drag-and-drop manager: drop handlers ride on WPF's Drop event, and
 * payloads are plain WPF data objects.
 */
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop;

public delegate void DragEventHandler(object sender, DragEventArgs e);

public static class DragDropManager
{
    private static readonly Dictionary<(DependencyObject, DragEventHandler), System.Windows.DragEventHandler> Handlers = new();

    /// <summary>
    /// Calls handler when something is dropped on element.
    /// </summary>
    public static void AddDropHandler(DependencyObject element, DragEventHandler handler)
    {
        System.Windows.DragEventHandler wrapper = (s, e) =>
        {
            var args = new DragEventArgs { Data = e.Data, Effects = e.Effects };
            handler(s, args);
            e.Effects = args.Effects;
            e.Handled = args.Handled;
        };
        Handlers[(element, handler)] = wrapper;
        ((UIElement)element).Drop += wrapper;
    }

    public static void RemoveDropHandler(DependencyObject element, DragEventHandler handler)
    {
        if (Handlers.Remove((element, handler), out var wrapper))
        {
            ((UIElement)element).Drop -= wrapper;
        }
    }
}

public class DragEventArgs : EventArgs
{
    public object Data { get; set; }

    public DragDropEffects Effects { get; set; }

    public bool Handled { get; set; }
}

public class DragInitializeEventArgs : EventArgs
{
    public object OriginalSource { get; set; }

    public object Data { get; set; }

    public object DragVisual { get; set; }

    public Point DragVisualOffset { get; set; }

    public Point RelativeStartPoint { get; set; }

    public DragDropEffects AllowedEffects { get; set; }
}

public class GiveFeedbackEventArgs : EventArgs
{
    public bool Handled { get; set; }

    public void SetCursor(Cursor cursor) => Mouse.SetCursor(cursor);
}

public class DragDropCompletedEventArgs : EventArgs
{
    public object Data { get; set; }

    public DragDropEffects Effects { get; set; }
}

public interface IDragPayload
{
    void SetData(string format, object data);
}

public static class DragDropPayloadManager
{
    /// <summary>
    /// The converter argument is ignored here, so the payload holds only the formats set on it,
    /// unlike Telerik's payload, which asks its data converter for other formats.
    /// </summary>
    public static IDragPayload GeneratePayload(object converter) => new DataObjectPayload();

    /// <summary>
    /// The data stored under format, or null.
    /// </summary>
    public static object GetDataFromObject(object data, string format) =>
        data is IDataObject dataObject && dataObject.GetDataPresent(format) ? dataObject.GetData(format) : null;

    private sealed class DataObjectPayload : IDragPayload, IDataObject
    {
        private readonly DataObject _data = new();

        public void SetData(string format, object data) => _data.SetData(format, data);

        public object GetData(string format) => _data.GetData(format);

        public object GetData(Type format) => _data.GetData(format);

        public object GetData(string format, bool autoConvert) => _data.GetData(format, autoConvert);

        public bool GetDataPresent(string format) => _data.GetDataPresent(format);

        public bool GetDataPresent(Type format) => _data.GetDataPresent(format);

        public bool GetDataPresent(string format, bool autoConvert) => _data.GetDataPresent(format, autoConvert);

        public string[] GetFormats() => _data.GetFormats();

        public string[] GetFormats(bool autoConvert) => _data.GetFormats(autoConvert);

        public void SetData(object data) => _data.SetData(data);

        public void SetData(Type format, object data) => _data.SetData(format, data);

        public void SetData(string format, object data, bool autoConvert) => _data.SetData(format, data, autoConvert);
    }
}
