/*
 * Backs the plugin install dialog. On creation it asks InstallPluginModel for the plugins and
 * wraps them as item view models for binding. One command toggles each item between installed and
 * uninstalled, and another lets the window be dragged by calling its DragMove.
 */
using Common.MVVM;
using Common.Plugin.Models;
using Common.Plugin.Views;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Common.Plugin.ViewModels
{
	internal class InstallPluginViewModel : ObservableItem
	{
		private InstallPluginModel _installPluginModel;

		private bool _isPluginInstalled;

		private ObservableCollection<PluginItemViewModel> _pluginCollection;

		private DelegateCommand<PluginItemViewModel> _installActionCommand;
		/// <summary>
		/// Created on first access and then reused, so bindings always see the same command
		/// instance.
		/// </summary>
		public DelegateCommand<PluginItemViewModel> InstallActionCommand => _installActionCommand ??= new DelegateCommand<PluginItemViewModel>(InstallActionCommandExecute);


		private DelegateCommand<InstallPluginView> _dragMoveCommand;
		public DelegateCommand<InstallPluginView> DragMoveCommand => _dragMoveCommand ??= new DelegateCommand<InstallPluginView>(DragMoveExecute);


		public InstallPluginViewModel()
		{
			Init();
		}

		public bool IsPluginInstalled
		{
			get { return _isPluginInstalled; }
			set
			{
				// Change notification is raised only when the value actually changes.
				if (_isPluginInstalled != value)
				{
					_isPluginInstalled = value;
					RaisePropertyChanged(() => IsPluginInstalled);
				}
			}
		}

		public ObservableCollection<PluginItemViewModel> PluginCollection
		{
			get { return _pluginCollection; }
			set
			{
				if (_pluginCollection != value)
				{
					_pluginCollection = value;
					RaisePropertyChanged(() => PluginCollection);
				}
			}
		}


		private void DragMoveExecute(InstallPluginView installPluginView)
		{
			installPluginView.DragMove();
		}

		private void Init()
		{
			_installPluginModel = new InstallPluginModel();
			var plugins = _installPluginModel.GetPlugins();
			// With no plugins, PluginCollection stays null and the list has nothing to bind.
			if (plugins == null)
			{
				return;
			}

			var pluginItems = PluginItemViewModel.GenerateCollection(plugins);
			PluginCollection = new ObservableCollection<PluginItemViewModel>(pluginItems);
		}

		private void InstallActionCommandExecute(PluginItemViewModel pluginItem)
		{
			if (pluginItem == null)
			{
				return;
			}
			// The same command uninstalls an installed item and installs any other, so one button
			// serves both actions.
			if (pluginItem.IsInstalled)
			{
				pluginItem.Uninstall();
				return;
			}
			pluginItem.Install();
		}
	}
}
