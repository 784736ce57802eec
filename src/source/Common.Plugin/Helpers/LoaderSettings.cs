/*
 * Holds two application paths and a flag, and keeps them in an XML file under the app-data folder.
 * Save creates that folder if needed and serializes the whole instance, discarding any error. Load
 * reads the file into a fresh instance and copies its values into this one. Load returns false
 * when the file is missing or reading fails, and the current values then stay as they were.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Common.Infrastructure.Constants;

namespace Common.Plugin.Helpers
{
    [Serializable]
    public class LoaderSettings
    {
        #region Fields

        private const string UserSettingsFilename = "CommonSettings.xml";

        public string LightroomPath { get; set; }
        public string PhotoshopPath { get; set; }

        public bool HardwareSent { get; set; }

        /// <summary>
        /// Built once, when the type is first used, from the app-data folder and the fixed file
        /// name.
        /// </summary>
        private static readonly string UserSettingsPath = Path.Combine(PathConstants.AppData, UserSettingsFilename);

        #endregion

        #region Constructors

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to build the instance it
        /// deserializes, so the defaults here also cover properties that are absent from the file.
        /// </summary>
        public LoaderSettings()
        {
            LightroomPath = string.Empty;
            PhotoshopPath = string.Empty;
            HardwareSent = false;
        }

        #endregion

        #region Public methods

        public void Save()
        {
            try
            {
                if (!Directory.Exists(PathConstants.AppData))
                {
                    Directory.CreateDirectory(PathConstants.AppData);
                }

                using (var sw = new StreamWriter(UserSettingsPath))
                {
                    var xmlSerializer = new XmlSerializer(typeof (LoaderSettings));
                    xmlSerializer.Serialize(sw, this);
                }
            }
            catch
            {
            }
        }

        public bool Load()
        {
            if (!File.Exists(UserSettingsPath))
                return false;

            try
            {
                using (var sr = new StreamReader(UserSettingsPath))
                {
                    var xmlSerializer = new XmlSerializer(typeof (LoaderSettings));
                    // If the root is not a LoaderSettings, "as" yields null, ReadSettings then
                    // throws, and the catch below turns that into false.
                    ReadSettings(xmlSerializer.Deserialize(sr) as LoaderSettings);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Copies each value into this instance rather than replacing it, so any code already
        /// holding this object sees the loaded values.
        /// </summary>
        private void ReadSettings(LoaderSettings settings)
        {
            LightroomPath = settings.LightroomPath;
            PhotoshopPath = settings.PhotoshopPath;
            HardwareSent = settings.HardwareSent;
        }

        #endregion
    }
}
