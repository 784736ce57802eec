/*
 * Holds the single plugin session state for the application. At construction it loads every plugin
 * from the factory. Initialize then hands the command-line arguments to each plugin, and a plugin
 * that recognises them becomes the current host. Detection fills ResultPath, ImagesFolder,
 * PresetUuid and IsMultiImageAllowed from that plugin, and PluginStateChanged reports whether
 * plugin mode was entered. ImportImage needs Initialize to have found a plugin first, while
 * CheckPluginsUpdate and ShowInstallWindow work on the whole collection through message boxes and
 * the install dialog.
 */
using Common.Infrastructure.Tools;
using Common.Plugin.Constants;
using Common.Plugin.Factories;
using Common.Plugin.Plugins;
using Common.Plugin.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Common.Plugin
{
	public class PluginManager : IPluginManager
	{
		/// <summary>
		/// Raised once at the end of every Initialize call with the current IsPluginMode value,
		/// including when no plugin matched.
		/// </summary>
		public event EventHandler<bool> PluginStateChanged;

		public bool IsPluginMode { get; private set; }

		public bool IsMultiImageAllowed { get; private set; }

		public string ResultPath { get; private set; }

		public string PresetUuid { get; private set; }

		public string FileExtraName { get; private set; }

		public List<string> ImagesFolder { get; private set; }

		private static object syncRoot = new object();

		private static IPluginManager _instance;
		/// <summary>
		/// Creates the shared instance lazily. The second null check inside the lock stops two
		/// threads that both saw null from each building an instance.
		/// </summary>
		public static IPluginManager Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (syncRoot)
					{
						if (_instance == null)
						{
							_instance = new PluginManager();
						}
					}
				}
				return _instance;
			}
		}

		private IPlugin _currentPlugin;
		private IEnumerable<IPlugin> _pluginCollection;

		public PluginManager()
		{
			Init();
		}

		/// <summary>
		/// Passes the path to the host plugin. _currentPlugin is set only when Initialize matched a
		/// plugin.
		/// </summary>
		public void ImportImage(string path)
		{
			_currentPlugin.ImportImage(path);
		}

		public void ShowInstallWindow()
		{
			var pluginView = new InstallPluginView();
			pluginView.ShowDialog();
		}

		/// <summary>
		/// Every plugin is asked, not just the first match. If more than one accepts the arguments,
		/// the last one stays current and each match adds its images to ImagesFolder.
		/// </summary>
		public void Initialize(string[] arguments)
		{
			var argsCollection = arguments.ToList();
			foreach (var plugin in _pluginCollection)
			{
				if (plugin.Initialize(argsCollection))
				{
					_currentPlugin = plugin;
					OnPluginDetected(argsCollection);
				}
			}
			PluginStateChanged?.Invoke(this, IsPluginMode);
		}


		public IEnumerable<IPlugin> GetPluginCollection()
		{
			return _pluginCollection;
		}

		public string GetPluginName()
		{
			if (_currentPlugin == null)
			{
				return string.Empty;
			}
			return _currentPlugin.DisplayName;
		}

		public void CheckPluginsUpdate()
		{
			// A plugin counts as updatable when it is installed and some installed file hash is
			// absent from its bundled hashes.
			var updatablePlugins = _pluginCollection.Where(plugin => plugin.CanUpdate()).ToList();
			if (!updatablePlugins.Any())
			{
				return;
			}
			// When this application was launched by a host whose plugin is outdated, only a
			// restart notice is shown and no plugin is updated in this call.
			if (IsPluginMode && updatablePlugins.Contains(_currentPlugin))
			{
				MessageBox.Show($"Plugin {_currentPlugin.DisplayName} has a newer version. Please restart {AppTools.GetName()} after closing {_currentPlugin.DisplayName} to update the plugin", AppTools.GetName());
				return;
			}
			string questionMessage = "Plugin {0} has a newer version. Do you want to update it? Make sure that {0} application is closed before update.";
			string errorMessage = "Plugin {0} update failed. Please reinstall the plugin manually. Make sure that {0} application is closed before update.";
			string successMessage = "Plugin {0} updated successfully.";
			foreach (var plugin in updatablePlugins)
			{
				if (MessageBox.Show(string.Format(questionMessage, plugin.DisplayName), AppTools.GetName(), MessageBoxButton.YesNo) == MessageBoxResult.No)
				{
					continue;
				}
				string localizedErrorMessage = string.Format(errorMessage, plugin.DisplayName);
				// Updating is done as uninstall then install. If the plugin is still present after
				// Uninstall, the error box is shown and Install is still attempted.
				plugin.Uninstall();
				if (plugin.IsInstalled())
				{
					MessageBox.Show(localizedErrorMessage, AppTools.GetName());
				}
				plugin.Install();
				if (!plugin.IsInstalled())
				{
					MessageBox.Show(localizedErrorMessage, AppTools.GetName());
					continue;
				}
				MessageBox.Show(string.Format(successMessage, plugin.DisplayName), AppTools.GetName());
			}
		}

		private void Init()
		{
			string appName = AppTools.GetName().Replace(" ", "");
			// Example: an app name of "Photo Lab" gives "_PhotoLab-edit".
			FileExtraName = $"_{appName}-edit";
			ImagesFolder = new List<string>();
			_pluginCollection = PluginFactory.Generate();
		}

		private void OnPluginDetected(List<string> args)
		{
			SetResultPath(args);
			SetPresetUuid(args);
			IsPluginMode = true;
			IsMultiImageAllowed = _currentPlugin.IsMultiImageAllowed;
		}

		private void SetResultPath(List<string> args)
		{
			ResultPath = _currentPlugin.GetResultPath(args);
			ImagesFolder.AddRange(_currentPlugin.GetImagePathes(args));
		}

		private void SetPresetUuid(List<string> args)
		{
			// The preset id is the argument right after the PresetId flag. Without the flag,
			// PresetUuid keeps its previous value.
			var hasPresetID = args.Contains(Attributes.PresetId);
			if (!hasPresetID)
			{
				return;
			}
			int propIndex = args.IndexOf(Attributes.PresetId);
			PresetUuid = args.ElementAt(propIndex + 1);
		}
	}
}
