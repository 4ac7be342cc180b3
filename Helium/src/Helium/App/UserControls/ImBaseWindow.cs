/*
 * Base window that makes the Help command open an online page built from the HelpUrl property.
 */
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using HeliumConverter64.Helpers;

namespace Helium.App.UserControls
{
    public class ImBaseWindow : RadWindow
    {
        /// <summary>
        /// A dependency property, so each window can set its help page in XAML or through a
        /// binding.
        /// </summary>
        public static readonly DependencyProperty HelpUrlProperty = DependencyProperty.Register("HelpUrl", typeof (string), typeof (ImBaseWindow));

        public string HelpUrl
        {
            get { return (string) GetValue(HelpUrlProperty); }
            set { SetValue(HelpUrlProperty, value); }
        }

        public ImBaseWindow()
        {
            // Binds the standard Help command, whose default gesture is F1, for this window and
            // its contents.
            CommandBinding helpCommandbinding = new CommandBinding(ApplicationCommands.Help);
            helpCommandbinding.CanExecute += new CanExecuteRoutedEventHandler(CanHelpExecute);
            helpCommandbinding.Executed += new ExecutedRoutedEventHandler(HelpExecuted);
            this.CommandBindings.Add(helpCommandbinding);
        }

        private void CanHelpExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Help is disabled while HelpUrl is null or empty.
            e.CanExecute = !string.IsNullOrEmpty(HelpUrl);
        }

        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(HelpUrl))
            {
                // HelpUrl is a relative path added to the end of a fixed help site address.
                GeneralAppHelpers.OpenUrl("https://helpdesk.example/" + HelpUrl);
            }
        }
    }
}
