/*
 * Gives the install window its plugin list by forwarding to the shared PluginManager.Instance. The
 * constructor captures that instance once.
 */
using Common.Plugin.Plugins;
using System.Collections.Generic;

namespace Common.Plugin.Models
{
    internal class InstallPluginModel
    {
        private IPluginManager _pluginManager;

        internal InstallPluginModel()
        {
            Init();
        }

        private void Init()
        {
            _pluginManager = PluginManager.Instance;
        }

        internal IEnumerable<IPlugin> GetPlugins()
        {
            return _pluginManager.GetPluginCollection();
        }

    }
}
