/*
 * Holds the language, four storage folders and two recent-file lists. The constructor starts from
 * default folders under the documents folder, overrides them with the settings lines it finds,
 * creates the folders and saves at once. Every mutator calls Save, which rewrites the whole file,
 * and each log line goes to the caller's StreamWriter. The recent lists hold at most six paths
 * with the newest at index 0, and their getters return copies.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ECULogger
{
    /// <summary>
    /// User settings, kept in ECULogger/settings.txt in the user's application-data folder. The
    /// file is created with defaults on the first start and saved again on every change. Each
    /// line is "key=value"; the recent lists are repeated keys, newest first.
    /// </summary>
    class UserSettings
    {
        public enum lang_t
        {
            ENGLISH,
            ITALIAN
        }

        /// <summary>
        /// The combo boxes of the main form accept the indexes 0 to 5.
        /// </summary>
        private const int MaxRecentFiles = 6;

        private string m_settingsfile;
        private lang_t m_language = lang_t.ENGLISH;
        private string m_storagepath_database;
        private string m_storagepath_config;
        private string m_storagepath_datalog;
        private string m_storagepath_dumpfile;
        private string m_mostrecent_datalog = string.Empty;
        private List<string> m_mostrecent_devices = new List<string>();
        private List<string> m_mostrecent_configs = new List<string>();

        public UserSettings(StreamWriter tempfile)
        {
            string settingsdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECULogger");
            string storagedir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ECULogger");
            m_settingsfile = Path.Combine(settingsdir, "settings.txt");
            m_storagepath_database = Path.Combine(storagedir, "Databases");
            m_storagepath_config = Path.Combine(storagedir, "Configurations");
            m_storagepath_datalog = Path.Combine(storagedir, "Datalogs");
            m_storagepath_dumpfile = Path.Combine(storagedir, "Dumps");

            if (File.Exists(m_settingsfile))
            {
                foreach (string line in File.ReadAllLines(m_settingsfile))
                {
                    // The key is what comes before the first '=' and the value is the rest, so
                    // "dumps=x=y" gives "x=y"; a line with no '=' or an empty key (split 0) is
                    // skipped.
                    int split = line.IndexOf('=');
                    if (split <= 0)
                        continue;
                    string value = line.Substring(split + 1);
                    // Unknown keys are ignored, and a repeated single-value key keeps its last
                    // value.
                    switch (line.Substring(0, split))
                    {
                        // Any language value other than "it" selects English.
                        case "language": m_language = (value == "it") ? lang_t.ITALIAN : lang_t.ENGLISH; break;
                        case "databases": m_storagepath_database = value; break;
                        case "configurations": m_storagepath_config = value; break;
                        case "datalogs": m_storagepath_datalog = value; break;
                        case "dumps": m_storagepath_dumpfile = value; break;
                        case "recentdatalog": m_mostrecent_datalog = value; break;
                        // File order is kept, so the first recentdevice line stays the newest;
                        // lines after the sixth are dropped.
                        case "recentdevice": if (m_mostrecent_devices.Count < MaxRecentFiles) m_mostrecent_devices.Add(value); break;
                        case "recentconfig": if (m_mostrecent_configs.Count < MaxRecentFiles) m_mostrecent_configs.Add(value); break;
                    }
                }
                tempfile.WriteLine("user settings loaded: " + m_settingsfile);
            }
            else
            {
                tempfile.WriteLine("user settings created: " + m_settingsfile);
            }

            // The folders are created whether they are defaults or came from the file;
            // CreateDirectory leaves an existing folder as it is.
            foreach (string folder in new string[] { m_storagepath_database, m_storagepath_config, m_storagepath_datalog, m_storagepath_dumpfile })
            {
                Directory.CreateDirectory(folder);
            }
            // Saving here writes the defaults on first start and rewrites a loaded file in
            // canonical form, without unknown keys or surplus recent entries.
            Save(tempfile);
        }

        /// <summary>
        /// Writes one line per setting in a fixed order and replaces the file. Only an IOException
        /// is caught; it is logged and the in-memory values stay as they are.
        /// </summary>
        private void Save(StreamWriter tempfile)
        {
            List<string> lines = new List<string>();
            lines.Add("language=" + (m_language == lang_t.ITALIAN ? "it" : "en"));
            lines.Add("databases=" + m_storagepath_database);
            lines.Add("configurations=" + m_storagepath_config);
            lines.Add("datalogs=" + m_storagepath_datalog);
            lines.Add("dumps=" + m_storagepath_dumpfile);
            // An empty recent datalog is written as "recentdatalog=" and read back as empty.
            lines.Add("recentdatalog=" + m_mostrecent_datalog);
            foreach (string s in m_mostrecent_devices) lines.Add("recentdevice=" + s);
            foreach (string s in m_mostrecent_configs) lines.Add("recentconfig=" + s);
            try
            {
                // Recreates the settings folder in case it was removed after start.
                Directory.CreateDirectory(Path.GetDirectoryName(m_settingsfile));
                File.WriteAllLines(m_settingsfile, lines);
            }
            catch (IOException ex)
            {
                tempfile.WriteLine("ERROR saving user settings: " + ex.Message);
            }
        }

        public lang_t getLanguage() { return m_language; }
        public string getStoragePathDatabase() { return m_storagepath_database; }
        public string getStoragePathConfig() { return m_storagepath_config; }
        public string getStoragePathDatalog() { return m_storagepath_datalog; }
        public string getStoragePathDumpFile() { return m_storagepath_dumpfile; }

        /// <summary>
        /// The extension of the most recent exported data log, ".mdf" before the first export.
        /// </summary>
        public string getStorageExtensionDatalog()
        {
            // An empty path has no extension, so ".mdf" is returned; "run.csv" gives ".csv".
            string extension = Path.GetExtension(m_mostrecent_datalog);
            return string.IsNullOrEmpty(extension) ? ".mdf" : extension;
        }

        public void setMostRecentDatalog(string path, StreamWriter tempfile)
        {
            m_mostrecent_datalog = path;
            Save(tempfile);
        }

        /// <summary>
        /// Callers get a copy, so changing it does not alter the stored list.
        /// </summary>
        public List<string> getMostRecentDevicesList() { return new List<string>(m_mostrecent_devices); }
        public string getMostRecentDevice() { return m_mostrecent_devices.Count > 0 ? m_mostrecent_devices[0] : string.Empty; }

        public void addToMostRecentDevices(string path, StreamWriter tempfile)
        {
            AddToMostRecent(m_mostrecent_devices, path);
            Save(tempfile);
        }

        public void removeMostRecentDevice(string path, StreamWriter tempfile)
        {
            // A path not in the list changes nothing, but it is still logged and the file is
            // saved.
            m_mostrecent_devices.Remove(path);
            tempfile.WriteLine("removed from most recent devices: " + path);
            Save(tempfile);
        }

        public List<string> getMostRecentConfigsList() { return new List<string>(m_mostrecent_configs); }
        public string getMostRecentConfig() { return m_mostrecent_configs.Count > 0 ? m_mostrecent_configs[0] : string.Empty; }

        public void addToMostRecentConfigs(string path, StreamWriter tempfile)
        {
            AddToMostRecent(m_mostrecent_configs, path);
            Save(tempfile);
        }

        /// <summary>
        /// Drops the newest entry, which is the file that was just registered and failed to load.
        /// </summary>
        public void removeMostRecentConfig(StreamWriter tempfile)
        {
            // On an empty list nothing is removed, but the file is still saved.
            if (m_mostrecent_configs.Count > 0)
            {
                tempfile.WriteLine("removed from most recent configurations: " + m_mostrecent_configs[0]);
                m_mostrecent_configs.RemoveAt(0);
            }
            Save(tempfile);
        }

        /// <summary>
        /// Moves or inserts path to the front and trims to six; from [a,b,c,d,e,f], adding c gives
        /// [c,a,b,d,e,f], and then adding g gives [g,c,a,b,d,e] once f is dropped.
        /// </summary>
        private static void AddToMostRecent(List<string> list, string path)
        {
            list.Remove(path);
            list.Insert(0, path);
            if (list.Count > MaxRecentFiles)
                list.RemoveRange(MaxRecentFiles, list.Count - MaxRecentFiles);
        }
    }
}
