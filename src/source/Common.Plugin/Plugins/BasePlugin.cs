/*
 * Shared base for host-application plugins. At construction it locates the host's registry key
 * under HKLM. It marks plugin mode when the host's name appears among the arguments, and compares
 * file hashes to decide whether an installed copy is outdated. Derived classes supply install,
 * uninstall, path parsing and the two hash lists that CanUpdate compares. When a file operation
 * needs rights the process lacks, AskAdminPermission offers to relaunch the executable elevated
 * and shuts the current instance down.
 */
using Common.Infrastructure.Tools;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Forms = System.Windows.Forms;

namespace Common.Plugin.Plugins
{
	internal abstract class BasePlugin : IPlugin
	{
		protected readonly string _targetName;
		protected RegistryKey _targetRegistry;
		protected string _appName;
		protected bool _isPluginMode;

		public bool IsMultiImageAllowed { get; protected set; }

		public string DisplayName { get; set; }

		public string ManufacterName { get; set; }

		/// <summary>
		/// Init runs before the derived constructor body, so _targetRegistry is already resolved
		/// when derived constructors use it.
		/// </summary>
		protected BasePlugin(string targetName, string targetManufacter, string displayName)
		{
			_targetName = targetName;
			ManufacterName = targetManufacter;
			DisplayName = displayName;
			_appName = AppTools.GetName();
			Init();
		}

		public abstract string GetResultPath(List<string> args);

		public abstract List<string> GetImagePathes(List<string> args);

		public abstract void ImportImage(string fullFilePath);

		public abstract void Install();

		public abstract bool IsInstalled();

		public abstract void Uninstall();

		protected abstract List<string> GetCurrentPluginFilesHashes();

		protected abstract List<string> GetInstalledPluginFilesHashes();

		public virtual bool CanInstall()
		{
			return _targetRegistry != null;
		}

		/// <summary>
		/// Returns _isPluginMode, so a derived OnPluginDetected override runs inside this call. The
		/// flag is never reset, so once it is true, later calls also return true.
		/// </summary>
		public virtual bool Initialize(IEnumerable<string> args)
		{
			if (args.Contains(_targetName))
			{
				OnPluginDetected(args);
			}
			return _isPluginMode;
		}

		public bool CanUpdate()
		{
			if (!IsInstalled())
			{
				return false;
			}
			var currentHashes = GetCurrentPluginFilesHashes();
			var installedHashes = GetInstalledPluginFilesHashes();

			// True when any installed hash is missing from the current set, e.g. installed [a,b]
			// against current [a,c]. An empty installed list yields false.
			return !installedHashes.All(currentHashes.Contains);
		}

		public virtual void SetApplicationPath(string fileName)
		{
			//NO NEED; IMPLEMENT IN DERIVED CLASSES IF NEEDED
		}


		private void Init()
		{
			InitTargetRegistry();
		}

		protected virtual void OnPluginDetected(IEnumerable<string> args)
		{
			_isPluginMode = true;
		}

		private void InitTargetRegistry()
		{
			// Looks for Software\{ManufacterName}, then Software\Policies\{ManufacterName}, then
			// the target name beneath it. Any missing key leaves _targetRegistry null, which the
			// base CanInstall reports as false.
			var softwareReg = Registry.LocalMachine.OpenSubKey("Software");
			var manufacterReg = softwareReg?.OpenSubKey(ManufacterName);
			manufacterReg ??= softwareReg?.OpenSubKey("Policies")?.OpenSubKey(ManufacterName);
			_targetRegistry = manufacterReg?.OpenSubKey(_targetName);
		}



		protected void AskAdminPermission()
		{
			var messageText = $"You need to run {_appName} as Administrator to install {ManufacterName} {DisplayName}. " +
				$"Application will restart and system may ask you Administrator password to perform this action.";
			var result = MessageBox.Show(messageText, "", MessageBoxButton.OKCancel);
			if (result == MessageBoxResult.OK)
			{
				// Shutdown follows even when the elevation prompt is declined, because Elevate
				// swallows that failure.
				Elevate();
				Application.Current.Shutdown();
			}
		}

		private void Elevate()
		{
			// The runas verb with shell execute asks Windows to start the same executable with
			// administrator rights.
			var startInfo = new System.Diagnostics.ProcessStartInfo()
			{
				UseShellExecute = true,
				WorkingDirectory = Environment.CurrentDirectory,
				FileName = Forms.Application.ExecutablePath,
				Verb = "runas"
			};

			try
			{
				System.Diagnostics.Process.Start(startInfo);
			}
			catch
			{
				//The user refused the elevation.
				//Do nothing and return directly ...
			}
		}
	}
}
