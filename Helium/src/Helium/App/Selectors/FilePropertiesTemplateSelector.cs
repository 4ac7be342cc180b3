/*
 * Chooses between a header template and an attribute template for each row, based on the item's
 * PlainTagFrame.IsHeader flag.
 */
using System.Windows;
using System.Windows.Controls;
using ZalreLia.Abstractions.Models;

namespace Helium.App.Selectors
{
    public class FilePropertiesTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate AttributeTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Direct cast: an item of another type throws InvalidCastException, and a null item
            // throws NullReferenceException.
            if (((PlainTagFrame)item).IsHeader)
                return HeaderTemplate;
            return AttributeTemplate;
        }
    }
}
