/*
 * Lightroom integration that installs a plugin folder into the user's application data modules
 * path. Each bundled file has its placeholders rewritten with this application's name and escaped
 * executable path. When Lightroom launches the application, the arguments carry base64-encoded
 * paths: a list file of images to edit, which is read and deleted, and an import container file
 * that ImportImage later writes the edited image path into. A preset argument instead copies the
 * saved preset XML to the requested location and shuts the application down. Update checks render
 * the bundled files into a temp folder, so their hashes match what an installed copy would
 * contain.
 */
using Common.Infrastructure.Tools;
using Common.Plugin.Constants;
using Common.Plugin.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Forms = System.Windows.Forms;

namespace Common.Plugin.Plugins
{
	internal class LightroomPlugin : BasePlugin
	{
		private string _appData => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

		private string _appPath;

		private string _presetPath;

		/// <summary>
		/// Bundled plugin tree beside the executable. Install and the hash check both walk it
		/// recursively.
		/// </summary>
		private string _sourcePluginPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Pathes.PluginSource);

		private string _targetPluginPath;

		private string _importPathContainer;

		private readonly LoaderSettings _settings = new();

		public LightroomPlugin() : base("lightroom", "Adobe", "Lightroom")
		{
			IsMultiImageAllowed = true;
			InitializePath();
		}

		public override void SetApplicationPath(string fileName)
		{
			// Loads first, so saving the new Lightroom path keeps the other stored settings.
			_settings.Load();
			_settings.LightroomPath = fileName;
			_settings.Save();
		}

		public override bool CanInstall()
		{
			// A saved Lightroom executable path allows installation even when the registry key was
			// not found.
			return File.Exists(_settings.LightroomPath) || base.CanInstall();
		}

		public override void ImportImage(string path)
		{
			// Without a container path from the launch arguments there is nowhere to report the
			// import, so nothing is written.
			if (string.IsNullOrEmpty(_importPathContainer))
			{
				return;
			}
			File.WriteAllText(_importPathContainer, path);
		}

		public override bool IsInstalled()
		{
			return Directory.Exists(_targetPluginPath);
		}

		public override bool Initialize(IEnumerable<string> args)
		{
			// The preset branch requests application shutdown through the dispatcher, and
			// base.Initialize still runs afterwards in this call.
			if (args.Contains(Attributes.Preset))
			{
				OnPresetDetected(args);
			}
			return base.Initialize(args);
		}

		public override void Install()
		{
			SafeCreateDirectory(_targetPluginPath);

			// Directories are recreated first, so each file below has a parent folder to write
			// into. Destination paths swap the source root prefix for the target root.
			foreach (var sourceDirectory in Directory.GetDirectories(_sourcePluginPath, "*", SearchOption.AllDirectories))
			{
				var destDirectory = sourceDirectory.Replace(_sourcePluginPath, _targetPluginPath);
				SafeCreateDirectory(destDirectory);
			}

			foreach (var sourceFile in Directory.GetFiles(_sourcePluginPath, "*.*", SearchOption.AllDirectories))
			{
				var destFile = sourceFile.Replace(_sourcePluginPath, _targetPluginPath);
				// Files go through ReplacePlaceholders rather than a plain copy, and empty source
				// files are not written there.
				ReplacePlaceholders(sourceFile, destFile);
			}
		}

		public override void Uninstall()
		{
			try
			{
				// Removes the whole installed tree. Any failure is ignored, and CheckPluginsUpdate
				// detects a leftover install through IsInstalled.
				Directory.Delete(_targetPluginPath, true);
			}
			catch
			{
				//Do nothing... Lightroom is running?
			}
		}

		public override string GetResultPath(List<string> args)
		{
			bool hasFile = args.Contains(Attributes.FileExtPath);
			if (!hasFile)
			{
				return string.Empty;
			}
			int propIndex = args.IndexOf(Attributes.FileExtPath);
			// The value after the flag is base64-encoded UTF-8, so it is decoded before use.
			return EncodingTool.Base64ToUtf8(args.ElementAt(propIndex + 1));
		}

		public override List<string> GetImagePathes(List<string> args)
		{
			// For Lightroom, the result path and the image list file are the same decoded
			// argument.
			var imageListPath = GetResultPath(args);
			var results = new List<string>();
			if (args.Contains(Attributes.FileExtPath) && File.Exists(imageListPath))
			{
				var imagesFromFile = File.ReadAllLines(imageListPath);
				// The list file is deleted once read, so a second call with the same arguments
				// returns an empty list.
				File.Delete(imageListPath);
				results.AddRange(imagesFromFile.Where(path => !string.IsNullOrEmpty(path)));
			}
			return results;
		}

		protected override List<string> GetCurrentPluginFilesHashes()
		{
			var result = new List<string>();
			// Rendering into a fresh temp folder makes the hashes reflect the substituted text
			// that Install would write, not the raw templates.
			var tmpPath = Path.Combine(_appData, Application.ResourceAssembly.GetName().Name, "tmp");
			if (Directory.Exists(tmpPath))
			{
				Directory.Delete(tmpPath, true);
			}
			Directory.CreateDirectory(tmpPath);

			foreach (var sourceDirectory in Directory.GetDirectories(_sourcePluginPath, "*", SearchOption.AllDirectories))
			{
				var destDirectory = sourceDirectory.Replace(_sourcePluginPath, tmpPath);
				if (!Directory.Exists(destDirectory))
				{
					Directory.CreateDirectory(destDirectory);
				}
			}

			foreach (var sourceFile in Directory.GetFiles(_sourcePluginPath, "*.*", SearchOption.AllDirectories))
			{
				var destFile = sourceFile.Replace(_sourcePluginPath, tmpPath);
				ReplacePlaceholders(sourceFile, destFile);
				string hash = EncodingTool.GetFileHash(destFile);
				result.Add(hash);
				File.Delete(destFile);
			}

			Directory.Delete(tmpPath, true);
			return result;
		}

		protected override List<string> GetInstalledPluginFilesHashes()
		{
			var result = new List<string>();
			if (!IsInstalled())
			{
				return result;
			}
			foreach (var installedFile in Directory.GetFiles(_targetPluginPath, "*.*", SearchOption.AllDirectories))
			{
				string hash = EncodingTool.GetFileHash(installedFile);
				result.Add(hash);
			}
			return result;
		}

		protected override void OnPluginDetected(IEnumerable<string> args)
		{
			base.OnPluginDetected(args);
			SetImportPathContainer(args);
		}

		private void InitializePath()
		{
			string pluginFileName = string.Format(Pathes.PluginTarget, _appName.Replace(" ", ""));
			_targetPluginPath = $"{_appData}{Pathes.Modules}{pluginFileName}";
			// Every backslash is doubled before the path is substituted into plugin files through
			// Masks.PluginPath.
			_appPath = Forms.Application.ExecutablePath.Replace("\\", "\\\\");
			_presetPath = Path.Combine(_appData, _appName, Pathes.PresetXml);

			_settings.Load();
		}

		private void OnPresetDetected(IEnumerable<string> args)
		{
			// The preset destination is the argument right after the Preset flag.
			int propIndex = args.ToList().IndexOf(Attributes.Preset);
			string targetPresetPath = args.ElementAt(propIndex + 1);
			try
			{
				// The copy fails if the target already exists, since overwrite is not requested.
				// Any failure is ignored and shutdown still follows.
				File.Copy(_presetPath, targetPresetPath);
			}
			catch
			{
				//Do nothing...
			}
			System.Windows.Application.Current.Dispatcher.Invoke(() =>
			{
				System.Windows.Application.Current.Shutdown();
			});
		}

		private void SetImportPathContainer(IEnumerable<string> args)
		{
			bool hasImportPath = args.Contains(Attributes.PathContainer);
			if (!hasImportPath)
			{
				return;
			}
			// The encoded container path is the argument right after the PathContainer flag.
			int propIndex = args.ToList().IndexOf(Attributes.PathContainer);
			string encodedPath = args.ElementAt(propIndex + 1);
			_importPathContainer = EncodingTool.Base64ToUtf8(encodedPath);
		}

		private void SafeCreateDirectory(string path)
		{
			if (Directory.Exists(path))
			{
				return;
			}
			// Access denial offers an elevated restart. Other failures leave the directory absent.
			try
			{
				Directory.CreateDirectory(path);
			}
			catch (UnauthorizedAccessException)
			{
				AskAdminPermission();
			}
			catch
			{
				//Do nothing... some directories might be invalid...
			}
		}

		private void ReplacePlaceholders(string sourceFile, string targetFile)
		{
			var fileText = File.ReadAllText(sourceFile);
			if (string.IsNullOrEmpty(fileText))
			{
				return;
			}
			// Example: with app name "Photo Lab", Masks.AppName becomes "Photo Lab" and
			// Masks.SpacelessAppName becomes "PhotoLab".
			fileText = fileText.Replace(Masks.AppName, _appName);
			fileText = fileText.Replace(Masks.PluginPath, _appPath);
			fileText = fileText.Replace(Masks.SpacelessAppName, _appName.Replace(" ", ""));
			try
			{
				File.WriteAllText(targetFile, fileText);
			}
			catch (UnauthorizedAccessException)
			{
				AskAdminPermission();
			}
			catch
			{
				//Do nothing... some directories might be invalid...
			}
		}
	}
}
