/*
 * Runs the plug-in manager from the command line. It subscribes to the state event before
 * Initialize, so the state report Initialize raises gets printed. It then parses the host's
 * arguments and prints what was found, along with every known host plug-in and its install status.
 * In plug-in mode it hands the first image back.
 */
using Common.Plugin;
using System;
using System.Linq;

namespace PluginExample
{
	// The editor's part: start-up with the arguments Photoshop or Lightroom gave, then hand the edited image back.
	internal static class Program
	{
		private static void Main(string[] args)
		{
			var manager = PluginManager.Instance;
			manager.PluginStateChanged += (sender, isPluginMode) => Console.WriteLine($"PluginStateChanged: {isPluginMode}");
			manager.Initialize(args);

			Console.WriteLine($"Plug-in: {manager.GetPluginName()}");
			Console.WriteLine($"ImagesFolder: {string.Join(", ", manager.ImagesFolder)}");
			Console.WriteLine($"ResultPath: {manager.ResultPath}");
			Console.WriteLine($"PresetUuid: {manager.PresetUuid}");
			foreach (var plugin in manager.GetPluginCollection())
			{
				Console.WriteLine($"{plugin.ManufacterName} {plugin.DisplayName}: can install {plugin.CanInstall()}, installed {plugin.IsInstalled()}");
			}
			// Images are only returned when a host started the program and at least one path came
			// in; First would throw on an empty list.
			if (manager.IsPluginMode && manager.ImagesFolder.Any())
			{
				manager.ImportImage(manager.ImagesFolder.First());
				Console.WriteLine($"Imported: {manager.ImagesFolder.First()}");
			}
		}
	}
}
