/*
 * Stand-in for Telerik's window backdrop helper: stores the chosen material on the window; plain
 * WPF draws no backdrop.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Theming.Helpers;

public enum BackdropMaterialType
{
    Mica
}

public static class WindowEffectsHelper
{
    public static readonly DependencyProperty BackdropMaterialProperty =
        DependencyProperty.RegisterAttached("BackdropMaterial", typeof(BackdropMaterialType), typeof(WindowEffectsHelper));

    public static void SetBackdropMaterial(DependencyObject element, BackdropMaterialType value) => element.SetValue(BackdropMaterialProperty, value);
}
