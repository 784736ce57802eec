/*
 * Code-behind for the plugin install window: it sets its view model as data context, applies the
 * current language's font when one is named, and closes on click.
 */
using Common.Localization;
using Common.Plugin.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Common.Plugin.Views
{
    public partial class InstallPluginView : Window
    {
        public InstallPluginView()
        {
            InitializeComponent();
            LoadDataContext();
            // Runs after InitializeComponent, so the window's XAML resources are loaded before
            // FindResource looks one up. An empty resource name keeps the default font.
            SetSpecialFont();
        }

        private void LoadDataContext()
        {
            DataContext = new InstallPluginViewModel();
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SetSpecialFont()
        {
            string resourceName = Localization.Translator.Instance.GetCurrentFontResourceName();
            if (!string.IsNullOrEmpty(resourceName))
            {
                FontFamily = (System.Windows.Media.FontFamily)FindResource(resourceName);
            }
        }
    }
}
