/*
 * Stand-in for Telerik's RadRoutedEventArgs.
 */
using System.Windows;

namespace Telerik.Windows;

public class RadRoutedEventArgs : RoutedEventArgs
{
    public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
    {
    }
}
