/*
 * Photoshop integration that installs a single .8bf filter file, found beside the executable, into
 * the filter folders of Photoshop installations. Those installations come from the registry or
 * from a path the user chooses. Target paths are gathered at construction and appended to by
 * SetApplicationPath, and install, uninstall and the update hash check all act on that list.
 * Launch arguments name the input image right after the host's name, and the result path is
 * derived from it. A list of base64 paths after the ResultPath flag is used instead when present.
 * No image is imported back into this host.
 */
using Common.Infrastructure.Tools;
using Common.Plugin.Constants;
using Common.Plugin.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Forms = System.Windows.Forms;

namespace Common.Plugin.Plugins
{
	internal class PhotoshopPlugin : BasePlugin
	{
		protected List<string> _targetPathes;

		private const string _pluginInnerPath = "Required/Plug-ins/Filters/";
		private const string _pluginInnerShortPath = "Plug-ins/Filters/";
		private const string _pluginSimpleShortPath = "Plug-ins/";
		private const string _extentionMask = "*.8bf";
		private string _pluginFile;
		private string _sourcePath;

		private readonly LoaderSettings _settings = new();



		/// <summary>
		/// DetectPluginFile must run before InitializePath, because every target path is built from
		/// the detected file name.
		/// </summary>
		public PhotoshopPlugin() : base("photoshop", "Adobe", "Photoshop")
		{
			_targetPathes = new List<string>();
			IsMultiImageAllowed = false;
			DetectPluginFile();
			if (_targetPathes.Count == 0)
			{
				InitializePath();
			}
		}

		public override void SetApplicationPath(string fileName)
		{
			// Appends targets for the chosen executable's folder and stores the path. Existing
			// targets are kept, not cleared.
			InitTargetPathesByApplicationPath(fileName);
		}

		public override void ImportImage(string fullFilePath)
		{
			//NO NEED. THIS PLUGIN DOES NOT IMPORT IMAGE DUE TO PHOTOSHOP FILTERS LIMITATIONS
		}

		public override bool Initialize(IEnumerable<string> args)
		{
			return base.Initialize(args);
		}

		public override bool CanInstall()
		{
			return _targetPathes.Count > 0;
		}

		public override bool IsInstalled()
		{
			// An empty list means not installed; otherwise every target file must exist.
			return _targetPathes.Count > 0 && _targetPathes.All(File.Exists);
		}

		public override void Install()
		{
			// There is nothing to copy without a bundled filter or without a target folder.
			if (!File.Exists(_sourcePath) || _targetPathes.Count == 0)
			{
				return;
			}
			try
			{
				foreach (var targetPath in _targetPathes)
				{
					// Overwrites existing copies. An exception stops the loop, so later targets
					// are not written in that call.
					File.Copy(_sourcePath, targetPath, true);
				}
			}
			catch (UnauthorizedAccessException)
			{
				AskAdminPermission();
			}
			catch
			{
				//Some directories might be invalid...
			}
		}

		public override void Uninstall()
		{
			if (!IsInstalled())
			{
				return;
			}
			try
			{
				foreach (var targetPath in _targetPathes)
				{
					File.Delete(targetPath);
				}
			}
			catch (UnauthorizedAccessException)
			{
				AskAdminPermission();
			}
			catch
			{
				//Some directories might be invalid...
			}
		}

		public override string GetResultPath(List<string> args)
		{
			int indexOf = args.IndexOf(_targetName);
			// The input image is the argument right after "photoshop".
			var inputPath = args.ElementAt(indexOf + 1);
			var inputFileName = Path.GetFileNameWithoutExtension(inputPath);
			var spacelessAppName = _appName.Replace(" ", "");
			// Example: for input C:\img\cat.jpg, the name part "cat" is formatted with the
			// spaceless app name through Pathes.ResultFileTemplate and substituted back, keeping
			// the folder and extension.
			var newResultFileName = string.Format(Pathes.ResultFileTemplate, inputFileName, spacelessAppName);
			return inputPath.Replace(inputFileName, newResultFileName);
		}

		protected override List<string> GetCurrentPluginFilesHashes()
		{
			var result = new List<string>();
			// Only the one bundled filter is hashed, so any installed copy that differs from it
			// makes CanUpdate true.
			if (File.Exists(_sourcePath))
			{
				string hash = EncodingTool.GetFileHash(_sourcePath);
				result.Add(hash);
			}
			return result;
		}

		protected override List<string> GetInstalledPluginFilesHashes()
		{
			var result = new List<string>();
			if (!IsInstalled())
			{
				return result;
			}
			foreach (var installedFile in _targetPathes.Where(File.Exists))
			{
				string hash = EncodingTool.GetFileHash(installedFile);
				result.Add(hash);
			}
			return result;
		}

		protected override void OnPluginDetected(IEnumerable<string> args)
		{
			base.OnPluginDetected(args);
		}

		public override List<string> GetImagePathes(List<string> args)
		{
			// This is computed even when the ResultPath flag is present, so the argument after
			// "photoshop" must exist in both cases.
			var singleResultPath = GetResultPath(args);
			var paths = new List<string>();

			if (args.Contains(Attributes.ResultPath))
			{
				int startIndex = args.IndexOf(Attributes.ResultPath);
				// Every argument after the flag is treated as an encoded path. Example: with 6
				// arguments and the flag at index 3, indices 4 and 5 are taken, a count of
				// 6-3-1=2.
				int extraCount = args.Count - startIndex - 1;
				var encodedPaths = args.GetRange(startIndex + 1, extraCount);
				foreach (var path in encodedPaths)
				{
					var decodedPath = EncodingTool.Base64ToUtf8(path);
					// Arguments that decode to an empty string are dropped.
					if (!string.IsNullOrEmpty(decodedPath))
					{
						paths.Add(decodedPath);
					}
				}
			}
			else
			{
				paths.Add(singleResultPath);
			}
			return paths;
		}

		private void InitTargetPathesByApplicationPath(string pathApplication)
		{
			if (string.IsNullOrEmpty(pathApplication) || !File.Exists(pathApplication))
			{
				return;
			}
			string dirApplication = Path.GetDirectoryName(pathApplication);

			_settings.Load();
			_settings.PhotoshopPath = pathApplication;
			_settings.Save();

			TryAddTargetPathByApplicationDirectory(dirApplication);
		}

		private void TryAddTargetPathByApplicationDirectory(string dirApplication)
		{
			string directoryPath, fullTargetPath;
			// Prefers Required/Plug-ins/Filters and falls back to Plug-ins/Filters. It then also
			// adds Plug-ins when present, so one installation can yield two targets.
			directoryPath = Path.Combine(dirApplication, _pluginInnerPath);
			if (Directory.Exists(directoryPath))
			{
				if (string.IsNullOrEmpty(_pluginFile))
				{
					return;
				}
				fullTargetPath = Path.Combine(directoryPath, _pluginFile);
				_targetPathes.Add(fullTargetPath);
			}
			else
			{
				directoryPath = Path.Combine(dirApplication, _pluginInnerShortPath);
				if (!Directory.Exists(directoryPath))
				{
					return;
				}
				if (string.IsNullOrEmpty(_pluginFile))
				{
					return;
				}
				fullTargetPath = Path.Combine(directoryPath, _pluginFile);
				_targetPathes.Add(fullTargetPath);
			}

			directoryPath = Path.Combine(dirApplication, _pluginSimpleShortPath);
			if (!Directory.Exists(directoryPath))
			{
				return;
			}
			if (string.IsNullOrEmpty(_pluginFile))
			{
				return;
			}
			fullTargetPath = Path.Combine(directoryPath, _pluginFile);
			_targetPathes.Add(fullTargetPath);
		}

		private void DetectPluginFile()
		{
			// Takes the first .8bf file found anywhere under the base directory. With none,
			// _pluginFile and _sourcePath stay null and no targets are added later.
			var path = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, _extentionMask, SearchOption.AllDirectories).FirstOrDefault();
			if (path is null)
			{
				return;
			}
			_pluginFile = Path.GetFileName(path);
			_sourcePath = path;
		}

		private void InitializePath()
		{
			if (_targetRegistry == null)
			{
				return;
			}
			var subkeys = _targetRegistry.GetSubKeyNames();
			if (subkeys.Length == 0)
			{
				return;
			}
			foreach (var subkey in subkeys)
			{
				RegistryKey innerKey = _targetRegistry.OpenSubKey(subkey);
				// Each subkey is one installation, and the default value of its ApplicationPath
				// key holds the install folder.
				string pathApplication = innerKey?.OpenSubKey("ApplicationPath")?.GetValue(string.Empty)?.ToString();
				if (string.IsNullOrEmpty(pathApplication))
				{
					continue;
				}
				if (!Directory.Exists(pathApplication))
				{
					// A registry folder that no longer exists is replaced by the folder of the
					// saved Photoshop path. If settings cannot be loaded, the scan ends without
					// checking later subkeys.
					if (_settings.Load())
					{
						pathApplication = Path.GetDirectoryName(_settings.PhotoshopPath);
					}
					else
					{
						return;
					}
				}
				TryAddTargetPathByApplicationDirectory(pathApplication);
			}
		}
	}
}
