/*
 * Dash-prefixed argument names kept as internal string constants for the rest of the plugin code.
 */
namespace Common.Plugin.Constants
{
    static class Attributes
    {
        internal const string Preset = "-preset";
        internal const string ResultPath = "-MPResPath";
        internal const string FileExtPath = "-MPFilePath";
        internal const string PresetId = "-MPPresetID";
        internal const string PathContainer = "-MPImportResPath";
    }
}
