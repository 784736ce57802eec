/*
 * Angle-bracketed placeholder tokens kept as internal string constants.
 */
namespace Common.Plugin.Constants
{
    static class Masks
    {
        internal const string AppName = "<appName>";
        internal const string PluginPath = "<pluginPath>";
        internal const string SpacelessAppName = "<spacelessAppName>";
    }
}
