/*
 * Persists user settings as UserSettings.xml in a given folder, using XmlSerializer with UTF-8 and
 * no byte-order mark. Load returns fresh defaults when the file is missing, and Save overwrites
 * any existing file.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace SinsuiCore.Config
{
    public class UserSettings
    {
        public static UserSettings Load(string folderPath)
        {
            var filePath = GetFilePath(folderPath);
            if (File.Exists(filePath) != true)
                return new UserSettings();

            XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));
            using (StreamReader sr = new StreamReader(filePath, new UTF8Encoding(false)))
            {
                return (UserSettings)serializer.Deserialize(sr);
            }
        }

        public void Save(string folderPath)
        {
            string filePath = GetFilePath(folderPath);

            // Serializing with GetType() means a derived instance is written with its own public
            // properties, not only those declared here.
            var serializer = new XmlSerializer(GetType());
            using (StreamWriter sw = new StreamWriter(filePath, false, new UTF8Encoding(false)))
            {
                serializer.Serialize(sw, this);
            }
        }

        private static string GetFilePath(string folderPath)
        {
            return Path.Combine(folderPath, "UserSettings.xml");
        }

        public string SelectedFolder { get; set; } = string.Empty;
    }
}
