/*
 * Integration tests that install host plug-ins into the real user profile and the HKLM registry.
 * Each test gets its own temp folder. Dispose removes the Adobe data folder, the app data folder
 * and the Adobe registry key only if they did not exist before the test, so an existing setup is
 * left in place. Each test looks up plug-ins by display name from a new PluginManager, installs or
 * points them at an application, checks the copied files or saved paths, and uninstalls.
 */
using Common.Infrastructure.Constants;
using Common.Infrastructure.Tools;
using Common.Plugin.Helpers;
using Common.Plugin.Plugins;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using Xunit;
using Forms = System.Windows.Forms;

namespace Common.Plugin.Tests
{
	public class InstallTests : IDisposable
	{
		private const string AdobeKey = @"Software\Adobe";
		/// <summary>
		/// The Photoshop test registers its folder under this version key. Dispose removes just
		/// this key when Adobe was already there, otherwise the whole Adobe key.
		/// </summary>
		private const string PhotoshopVersionKey = AdobeKey + @"\Photoshop\99.0";

		/// <summary>
		/// Created during field initialisation, before the constructor runs, under a new GUID name
		/// so each test instance has its own folder.
		/// </summary>
		private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		private readonly string _adobeData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Adobe");
		private readonly bool _hadAdobeData;
		/// <summary>
		/// Captured before the test runs, so Dispose deletes the folder only if it appeared during
		/// the test.
		/// </summary>
		private readonly bool _hadAppData = Directory.Exists(PathConstants.AppData);
		private readonly bool _hadAdobeKey;

		public InstallTests()
		{
			_hadAdobeData = Directory.Exists(_adobeData);
			// OpenSubKey gives null for a missing key; using accepts null and disposes only a real
			// key.
			using (var key = Registry.LocalMachine.OpenSubKey(AdobeKey))
			{
				_hadAdobeKey = key != null;
			}
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
			if (!_hadAdobeData && Directory.Exists(_adobeData))
			{
				Directory.Delete(_adobeData, true);
			}
			if (!_hadAppData && Directory.Exists(PathConstants.AppData))
			{
				Directory.Delete(PathConstants.AppData, true);
			}
			// The false argument makes a missing key no error, e.g. after a test that never wrote
			// to the registry.
			Registry.LocalMachine.DeleteSubKeyTree(_hadAdobeKey ? PhotoshopVersionKey : AdobeKey, false);
		}

		private static IPlugin GetPlugin(IPluginManager manager, string displayName)
		{
			// Single throws, failing the test, if no plug-in or more than one has this display
			// name.
			return manager.GetPluginCollection().Single(plugin => plugin.DisplayName == displayName);
		}

		private string CreatePhotoshopFolder()
		{
			var appDir = Path.Combine(_dir, "Photoshop");
			// Creating Plug-ins\Filters also creates Plug-ins, so both Photoshop install targets
			// have a parent folder. Returns the application folder, not Filters.
			Directory.CreateDirectory(Path.Combine(appDir, "Plug-ins", "Filters"));
			return appDir;
		}

		[Fact]
		public void LightroomInstallCopiesPluginWithPlaceholdersReplaced()
		{
			var lightroom = GetPlugin(new PluginManager(), "Lightroom");
			string appName = AppTools.GetName();
			// The source plug-in folder sits next to the test binaries. Its installed copy is
			// named after the product name without spaces, e.g. "My App" gives
			// MyAppExport.lrplugin.
			var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SeldazaExport.lrplugin");
			var target = Path.Combine(_adobeData, "Lightroom", "Modules", $"{appName.Replace(" ", "")}Export.lrplugin");

			lightroom.Install();

			Assert.True(lightroom.IsInstalled());
			// Names are sorted on both sides, so the check compares the sets of file names, not
			// enumeration order.
			var sourceFiles = Directory.GetFiles(source).Select(Path.GetFileName).OrderBy(name => name);
			Assert.Equal(sourceFiles, Directory.GetFiles(target).Select(Path.GetFileName).OrderBy(name => name));
			string info = File.ReadAllText(Path.Combine(target, "Info.lua"));
			// The product name keeps its spaces in LrPluginName but loses them in the plug-in
			// identifier.
			Assert.Contains($"LrPluginName = '{appName}'", info);
			Assert.Contains($"'com.{appName.Replace(" ", "")}.export'", info);
			string service = File.ReadAllText(Path.Combine(target, "ExportServiceProvider.lua"));
			// The executable path must appear quoted with each backslash doubled, as a Lua string
			// literal needs, e.g. C:\a\b.exe becomes "C:\\a\\b.exe".
			Assert.Contains($"\"{Forms.Application.ExecutablePath.Replace("\\", "\\\\")}\"", service);
			// Any '<' left in either file is taken as an unreplaced placeholder.
			Assert.DoesNotContain("<", info + service);

			lightroom.Uninstall();
			Assert.False(lightroom.IsInstalled());
			Assert.False(Directory.Exists(target));
		}

		[Fact]
		public void PhotoshopFoundThroughRegistryInstallsUpdatesAndUninstalls()
		{
			var appDir = CreatePhotoshopFolder();
			using (var key = Registry.LocalMachine.CreateSubKey(PhotoshopVersionKey + @"\ApplicationPath"))
			{
				// The key's default value, whose name is empty, holds the Photoshop folder the
				// plug-in is expected to find.
				key.SetValue(string.Empty, appDir);
			}
			var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Seldaza.8bf");
			// Install must copy the filter into both Plug-ins\Filters and Plug-ins.
			var targets = new[] { Path.Combine(appDir, "Plug-ins", "Filters", "Seldaza.8bf"), Path.Combine(appDir, "Plug-ins", "Seldaza.8bf") };
			var photoshop = GetPlugin(new PluginManager(), "Photoshop");
			Assert.True(photoshop.CanInstall());

			photoshop.Install();

			Assert.All(targets, target => Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(target)));
			Assert.True(photoshop.IsInstalled());
			// Right after install both copies match the source, so no update is offered. Appending
			// text to the second copy makes it differ, and CanUpdate turns true.
			Assert.False(photoshop.CanUpdate());
			File.AppendAllText(targets[1], "older build");
			Assert.True(photoshop.CanUpdate());

			photoshop.Uninstall();
			Assert.False(photoshop.IsInstalled());
			Assert.All(targets, target => Assert.False(File.Exists(target)));
		}

		[Fact]
		public void ApplicationsLocatedByHandAreKept()
		{
			var lightroomExe = Path.Combine(Directory.CreateDirectory(Path.Combine(_dir, "Lightroom")).FullName, "Lightroom.exe");
			// Photoshop.exe sits in the folder that CreatePhotoshopFolder made, with
			// Plug-ins\Filters beside it.
			var photoshopExe = Path.Combine(CreatePhotoshopFolder(), "Photoshop.exe");
			File.WriteAllText(lightroomExe, "exe");
			File.WriteAllText(photoshopExe, "exe");
			var manager = new PluginManager();
			var photoshop = GetPlugin(manager, "Photoshop");
			var lightroom = GetPlugin(manager, "Lightroom");
			// The test expects Photoshop not to be found before a path is set by hand.
			Assert.False(photoshop.CanInstall());

			lightroom.SetApplicationPath(lightroomExe);
			photoshop.SetApplicationPath(photoshopExe);

			Assert.True(photoshop.CanInstall());
			// A fresh manager still finds Lightroom, so the path was saved, not only kept in
			// memory.
			Assert.True(GetPlugin(new PluginManager(), "Lightroom").CanInstall());

			// Setting the same Lightroom path a second time must keep both saved paths, which the
			// LoaderSettings read below checks.
			lightroom.SetApplicationPath(lightroomExe);
			var settings = new LoaderSettings();
			Assert.True(settings.Load());
			Assert.Equal(photoshopExe, settings.PhotoshopPath);
			Assert.Equal(lightroomExe, settings.LightroomPath);
		}
	}
}
