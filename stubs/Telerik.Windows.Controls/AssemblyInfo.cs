/*
 * Stand-in for Telerik UI for WPF: maps the Telerik XAML namespace to the stand-in's CLR namespace
 * so the program's XAML compiles against it.
 */
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
