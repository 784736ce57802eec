/*
 * Builds the fixed plugin list that PluginManager loads and scans in order: Photoshop first, then
 * Lightroom.
 */
using Common.Plugin.Plugins;
using System.Collections.Generic;

namespace Common.Plugin.Factories
{
	internal static class PluginFactory
	{
		internal static IEnumerable<IPlugin> Generate()
		{
			return new List<IPlugin>
			{
				new PhotoshopPlugin(),
				new LightroomPlugin(),
			};
		}
	}
}
