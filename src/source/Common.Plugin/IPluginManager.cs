/*
 * Contract for the plugin manager. Initialize takes the raw argument array, and the read-only
 * properties expose the state it yields. PluginStateChanged reports a bool state change, and
 * GetPluginCollection lists the plugins for the install window.
 */
using Common.Plugin.Plugins;
using System.Collections.Generic;

namespace Common.Plugin
{
    public interface IPluginManager
    {
        void ShowInstallWindow();

        List<string> ImagesFolder { get; }

        bool IsPluginMode { get; }

        bool IsMultiImageAllowed { get; }

        string ResultPath { get; }

        string PresetUuid { get; }

        string FileExtraName { get; }

        event System.EventHandler<bool> PluginStateChanged;

        void Initialize(string[] arguments);

        void ImportImage(string fullFilePath);

        IEnumerable<IPlugin> GetPluginCollection();

        string GetPluginName();

        void CheckPluginsUpdate();
    }
}
