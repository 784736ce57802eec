using System.Collections.Generic;

namespace Common.Plugin.Plugins
{
    /// <summary>
    /// The item view model calls SetApplicationPath, then re-reads CanInstall and IsInstalled, then
    /// calls Install. Implementations should reflect the new path in those calls.
    /// </summary>
    public interface IPlugin
    {
        string DisplayName { get; set; }
        string ManufacterName { get; set; }

        bool IsMultiImageAllowed { get; }
        bool CanInstall();
        bool CanUpdate();
		
        bool Initialize(IEnumerable<string> arguments);
		
        bool IsInstalled();
        void Install();
        void Uninstall();

        void ImportImage(string fullFilePath);

        /// <summary>
        /// Возвращает путь к результирующему файлу.
        /// </summary>
        string GetResultPath(List<string> args);

        /// <summary>
        /// Устанавливает путь к приложению в настройках порога
        /// </summary>
        void SetApplicationPath(string fileName);

        List<string> GetImagePathes(List<string> args);
    }
}
