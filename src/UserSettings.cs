using System;
using System.Collections.Generic;
using System.IO;

namespace ECULogger
{
    /// <summary>
    /// User settings, kept in a file in the user's application-data folder.
    /// </summary>
    class UserSettings
    {
        public enum lang_t
        {
            ENGLISH,
            ITALIAN
        }

        public UserSettings(StreamWriter tempfile) { throw new NotImplementedException("issue 2"); }

        public lang_t getLanguage() { throw new NotImplementedException("issue 2"); }
        public string getStoragePathDatabase() { throw new NotImplementedException("issue 2"); }
        public string getStoragePathConfig() { throw new NotImplementedException("issue 2"); }
        public string getStoragePathDatalog() { throw new NotImplementedException("issue 2"); }
        public string getStoragePathDumpFile() { throw new NotImplementedException("issue 2"); }
        public string getStorageExtensionDatalog() { throw new NotImplementedException("issue 2"); }
        public void setMostRecentDatalog(string path, StreamWriter tempfile) { throw new NotImplementedException("issue 2"); }
        public List<string> getMostRecentDevicesList() { throw new NotImplementedException("issue 2"); }
        public string getMostRecentDevice() { throw new NotImplementedException("issue 2"); }
        public void addToMostRecentDevices(string path, StreamWriter tempfile) { throw new NotImplementedException("issue 2"); }
        public void removeMostRecentDevice(string path, StreamWriter tempfile) { throw new NotImplementedException("issue 2"); }
        public List<string> getMostRecentConfigsList() { throw new NotImplementedException("issue 2"); }
        public string getMostRecentConfig() { throw new NotImplementedException("issue 2"); }
        public void addToMostRecentConfigs(string path, StreamWriter tempfile) { throw new NotImplementedException("issue 2"); }
        public void removeMostRecentConfig(StreamWriter tempfile) { throw new NotImplementedException("issue 2"); }
    }
}
