/*
 * File and folder names, with two templates whose {0} and {1} slots are filled by string.Format.
 */
namespace Common.Plugin.Constants
{
    static class Pathes
    {
        //Plugin
        internal const string PresetXml = "presets.xml";

        /// <summary>
        /// The {0} slot takes a name, so "Foo" gives "FooExport.lrplugin".
        /// </summary>
        internal const string PluginTarget = @"{0}Export.lrplugin";
        internal const string PluginSource = @"SeldazaExport.lrplugin";

        internal const string Modules = @"/Adobe/Lightroom/Modules/";

        //manager
        internal const string ResultFileTemplate = @"{0}_{1}-edit";
    }
}
