/*
 * Stand-ins for Telerik's grid, list, combo, button, menu and drag-visual controls, each derived
 * from the plain WPF control it resembles, with the Telerik event signatures the program uses.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls;

/// <summary>
/// A DataGrid that raises Telerik's SelectionChanged with SelectionChangeEventArgs.
/// </summary>
public class RadGridView : DataGrid
{
    public RadGridView()
    {
        AutoGenerateColumns = false;
        base.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, new SelectionChangeEventArgs());
    }

    public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;
}

public class SelectionChangeEventArgs : EventArgs
{
}

/// <summary>
/// A text column; DataMemberBinding is the value it shows.
/// </summary>
public class GridViewDataColumn : DataGridTextColumn
{
    public System.Windows.Data.BindingBase DataMemberBinding
    {
        get => Binding;
        set => Binding = value;
    }
}

public class RadComboBox : ComboBox
{
}

public class RadButton : Button
{
}

public class RadListBox : ListBox
{
}

/// <summary>
/// A ContextMenu; the attached ContextMenu property sets it as the element's context menu.
/// </summary>
public class RadContextMenu : ContextMenu
{
    public static new readonly DependencyProperty ContextMenuProperty =
        DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu),
            new PropertyMetadata(null, (d, e) => ((FrameworkElement)d).ContextMenu = (ContextMenu)e.NewValue));

    public static void SetContextMenu(DependencyObject element, RadContextMenu value) => element.SetValue(ContextMenuProperty, value);
}

/// <summary>
/// A MenuItem that raises Telerik's Click with RadRoutedEventArgs.
/// </summary>
public class RadMenuItem : MenuItem
{
    public RadMenuItem()
    {
        base.Click += (s, e) => Click?.Invoke(this, new Telerik.Windows.RadRoutedEventArgs(e.RoutedEvent, this));
    }

    public new event EventHandler<Telerik.Windows.RadRoutedEventArgs> Click;
}

public class DragVisual : ContentControl
{
}

public enum DropPosition
{
    Inside
}

public static class ParentOfTypeExtensions
{
    /// <summary>
    /// The nearest visual ancestor of type T, or null.
    /// </summary>
    public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
    {
        var parent = element == null ? null : System.Windows.Media.VisualTreeHelper.GetParent(element);
        while (parent != null && parent is not T)
        {
            parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
        }
        return parent as T;
    }
}
