/*
 * Wraps one IPlugin for a bindable list. It shows a name, an icon, the install flags, and a colour
 * and text for the install state. GenerateCollection builds one item per plugin. Each item queries
 * the plugin when it is constructed, and Install, Uninstall and the browse command re-query
 * IsInstalled afterwards. Install always sets the chartreuse colour and "Installed" text, and
 * Uninstall always sets white and "Not Installed". The browse command lets the user pick an .exe,
 * passes it to the plugin, refreshes CanInstall and IsInstalled, and then installs.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.Constants;
using Common.Localization;
using Common.MVVM;
using Common.Plugin.Plugins;
using Prism.Commands;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using Common.ImageLogic.Helpers;

namespace Common.Plugin.ViewModels
{
    internal class PluginItemViewModel : ObservableItem
    {
        /// <summary>
        /// Pack URI template into which the plugin's runtime type name is put, so a plugin class
        /// Foo maps to Resources/Foo.png.
        /// </summary>
        private const string _imageSourceConst = "pack://application:,,,/Common.Plugin;component/Resources/{0}.png";

        private IPlugin _plugin;
        
        private bool _canInstall;

        private bool _isInstalled;

        private string _name;
        private BitmapImage _image;
        private OpenFileDialog _openFileDialog;
        private DelegateCommand _browseApplicationPathCommand;
        private Brush _resultForeground;
        private string _installState;

        private PluginItemViewModel(IPlugin plugin)
        {
            _plugin = plugin;

            // Manufacturer and display name joined by a space, for example "A" and "B" give "A B".
            Name = string.Format("{0} {1}", _plugin.ManufacterName, _plugin.DisplayName);

            Image = GetResourceByItemName(_plugin.GetType().Name);

            // Must run before the two lines below, which read IsInstalled to choose the initial
            // colour and text.
            InitPluginVariableProperties();

            _openFileDialog = FileDialogHelper.CreateOpenFileDialog(".exe");

            ResultForeground = IsInstalled ? Brushes.Chartreuse : Brushes.White;
            InstallState = IsInstalled ? "Installed".Translate(): "Not Installed".Translate();
        }

        private void InitPluginVariableProperties()
        {
            CanInstall = _plugin.CanInstall();
            IsInstalled = _plugin.IsInstalled();
        }

        #region PublicProperties
        /// <summary>
        /// Unlike the flag properties below, this setter raises PropertyChanged even when the value
        /// is unchanged.
        /// </summary>
        public Brush ResultForeground 
        {
            get { return _resultForeground; }
            set 
            {
                _resultForeground = value;
                RaisePropertyChanged("ResultForeground");
            }
        }

        public string InstallState 
        {
            get { return _installState; }
            set 
            {
                _installState = value;
                RaisePropertyChanged("InstallState");
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so re-querying an unchanged
        /// plugin causes no UI refresh.
        /// </summary>
        public bool CanInstall
        {
            get { return _canInstall; }
            set
            {
                if (_canInstall != value)
                {
                    _canInstall = value;
                    RaisePropertyChanged(() => CanInstall);
                }
            }
        }

        public bool IsInstalled
        {
            get { return _isInstalled; }
            set
            {
                if (_isInstalled != value)
                {
                    _isInstalled = value;
                    RaisePropertyChanged(() => IsInstalled);
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public BitmapImage Image
        {
            get { return _image; }
            set
            {
                if (_image != value)
                {
                    _image = value;
                    RaisePropertyChanged(() => Image);
                }
            }
        }

        public DelegateCommand BrowseApplicationPathCommand
        {
            get
            {
                // Created on first access and then reused.
                return _browseApplicationPathCommand ?? (_browseApplicationPathCommand = new DelegateCommand(
                    BrowseApplicationPathCommandExecute));
            }
        }

        #endregion PublicProperties

        /// <summary>
        /// IsInstalled comes from the plugin after the call, but the colour and text are set to the
        /// uninstalled look regardless of what it reports.
        /// </summary>
        internal void Uninstall()
        {
            _plugin.Uninstall();
            IsInstalled = _plugin.IsInstalled();
            ResultForeground = Brushes.White;
            InstallState = "Not Installed".Translate();
        }

        /// <summary>
        /// As with Uninstall, the displayed state is set to "Installed" whatever the plugin reports
        /// afterwards.
        /// </summary>
        internal void Install()
        {
            _plugin.Install();
            IsInstalled = _plugin.IsInstalled();
            ResultForeground = Brushes.Chartreuse;
            InstallState = "Installed".Translate();
        }

        #region StaticMethods
        /// <summary>
        /// A null input gives an empty list rather than null. The list is filled eagerly, so every
        /// plugin is queried here.
        /// </summary>
        internal static IEnumerable<PluginItemViewModel> GenerateCollection(IEnumerable<IPlugin> pluginCollection)
        {
            var itemList = new List<PluginItemViewModel>();
            if (pluginCollection == null) return itemList;

            foreach (var item in pluginCollection)
            {
                itemList.Add(GenerateItem(item));
            }
            return itemList;
        }

        private static PluginItemViewModel GenerateItem(IPlugin plugin)
        {
            return new PluginItemViewModel(plugin);
        }

        /// <summary>
        /// Returns null when the URI or the image cannot be created, and the bound image then shows
        /// nothing.
        /// </summary>
        private static BitmapImage GetResourceByItemName(string itemName)
        {
            var imageSource = string.Format(_imageSourceConst, itemName);
            try
            {
                return new BitmapImage(new Uri(imageSource, UriKind.Absolute));
            }
            catch (Exception)
            {
                
            }
            return null;
        }
        #endregion StaticMethods

        #region PrivateMethods

        /// <summary>
        /// Nothing happens if the dialog is cancelled. On OK, the flags are refreshed after the
        /// path is set, and Install then runs unconditionally.
        /// </summary>
        private void BrowseApplicationPathCommandExecute()
        {
            if (_openFileDialog.ShowDialog() == DialogResult.OK)
            {
                _plugin.SetApplicationPath(_openFileDialog.FileName);
                InitPluginVariableProperties();
                Install();
            }
        }

        #endregion PrivateMethods
    }
}
