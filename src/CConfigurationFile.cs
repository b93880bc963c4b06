using System;
using System.IO;

namespace ECULogger
{
    /// <summary>
    /// Logger configuration edited in the main window and kept in .spt files.
    /// </summary>
    class CConfigurationFile
    {
        public enum logger_type_t
        {
            BASIC_LOGGER,
            ELF_LOGGER
        }

        public struct channelinfo_t
        {
            public string channelName;
            public uint channelAddress;
            public byte channelSize;
            public channeltype_t channelType;
            public uint selectedSpeed;
            public uint typicalSpeed;
            public uint databaseIndex;
            public float gain1;
            public float offset1;
            public float gain2;
            public float offset2;
            public bool zeroflag;
            public float zeroconst;
            public string unit;
            public float min;
            public float max;
            public string channelDescription;
            public string channelNotes;
        }

        public CConfigurationFile(StreamWriter tempfile) { }

        public int GetNrOfChannels() { return 0; }
        public channelinfo_t GetChannel(int i) { throw new NotImplementedException("issue 4"); }
        public int GetNrOfSelectedChannels() { return 0; }
        public channelinfo_t GetSelectedChannel(int i) { throw new NotImplementedException("issue 4"); }
        public int GetNrOfOffsetCorrChannels() { return 0; }
        public channelinfo_t GetOffsetCorrectableChannel(int i) { throw new NotImplementedException("issue 4"); }
        public bool UpdateOffsetCorrChannelZeroConst(int i, float zeroconst) { throw new NotImplementedException("issue 4"); }
        public bool UpdateChannelAddress(int i, uint address, byte size, uint maxBytesPerRate) { throw new NotImplementedException("issue 4"); }

        public uint Get200HzCount() { return 0; }
        public uint Get200HzSize() { return 0; }
        public channelinfo_t Get200HzChannel(int i) { throw new NotImplementedException("issue 4"); }
        public uint GetLogFrame200HzSamples() { throw new NotImplementedException("issue 4"); }
        public uint Get100HzCount() { return 0; }
        public uint Get100HzSize() { return 0; }
        public channelinfo_t Get100HzChannel(int i) { throw new NotImplementedException("issue 4"); }
        public uint GetLogFrame100HzSamples() { throw new NotImplementedException("issue 4"); }
        public uint Get50HzCount() { return 0; }
        public uint Get50HzSize() { return 0; }
        public channelinfo_t Get50HzChannel(int i) { throw new NotImplementedException("issue 4"); }
        public uint GetLogFrame50HzSamples() { throw new NotImplementedException("issue 4"); }
        public uint Get25HzCount() { return 0; }
        public uint Get25HzSize() { return 0; }
        public channelinfo_t Get25HzChannel(int i) { throw new NotImplementedException("issue 4"); }
        public uint GetLogFrame25HzSamples() { throw new NotImplementedException("issue 4"); }
        public uint Get12HzCount() { return 0; }
        public uint Get12HzSize() { return 0; }
        public channelinfo_t Get12HzChannel(int i) { throw new NotImplementedException("issue 4"); }
        public uint GetLogFrame12HzSamples() { throw new NotImplementedException("issue 4"); }
        public uint Get6HzCount() { return 0; }
        public uint Get6HzSize() { return 0; }
        public channelinfo_t Get6HzChannel(int i) { throw new NotImplementedException("issue 4"); }
        public uint GetLogFrame6HzSamples() { throw new NotImplementedException("issue 4"); }
        public uint Get3HzCount() { return 0; }
        public uint Get3HzSize() { return 0; }
        public channelinfo_t Get3HzChannel(int i) { throw new NotImplementedException("issue 4"); }
        public uint GetLogFrame3HzSamples() { throw new NotImplementedException("issue 4"); }
        public uint Get1HzCount() { return 0; }
        public uint Get1HzSize() { return 0; }
        public channelinfo_t Get1HzChannel(int i) { throw new NotImplementedException("issue 4"); }
        public uint GetLogFrame1HzSamples() { throw new NotImplementedException("issue 4"); }
        public (uint, uint) GetLogFrameSize() { return (0, 0); }

        public bool IsConfigurationValid(uint maxChannels, uint maxBytesPerRate) { return false; }
        public bool UpdateSelectedChannelLoggingSpeed(int i, uint interval, uint maxBytesPerRate) { throw new NotImplementedException("issue 4"); }
        public bool UpdateSelectedChannelLoggingSpeedUp(int i, uint maxBytesPerRate) { throw new NotImplementedException("issue 4"); }
        public bool UpdateSelectedChannelLoggingSpeedDown(int i, uint maxBytesPerRate) { throw new NotImplementedException("issue 4"); }
        public bool UpdateOffsetCorrChannelLoggingSpeed(int i, uint interval, uint maxBytesPerRate) { throw new NotImplementedException("issue 4"); }
        public bool UpdateOffsetCorrChannelLoggingSpeedUp(int i, uint maxBytesPerRate) { throw new NotImplementedException("issue 4"); }
        public bool UpdateOffsetCorrChannelLoggingSpeedDown(int i, uint maxBytesPerRate) { throw new NotImplementedException("issue 4"); }

        public triggermode_t GetTriggerMode() { throw new NotImplementedException("issue 4"); }
        public void SetTriggerMode(triggermode_t mode) { throw new NotImplementedException("issue 4"); }
        public bool IsTriggerChannel(int i) { throw new NotImplementedException("issue 4"); }
        public void UpdateTriggerChannel(int i) { throw new NotImplementedException("issue 4"); }
        public float GetTriggerThresholdLow() { throw new NotImplementedException("issue 4"); }
        public bool SetTriggerThresholdLow(float value) { throw new NotImplementedException("issue 4"); }
        public float GetTriggerThresholdHigh() { throw new NotImplementedException("issue 4"); }
        public bool SetTriggerThresholdHigh(float value) { throw new NotImplementedException("issue 4"); }
        public float GetStopLoggerDelay() { throw new NotImplementedException("issue 4"); }
        public bool SetStopLoggerDelay(float value) { throw new NotImplementedException("issue 4"); }

        public void SetDeviceType(configfile_device_t device, string elfName) { throw new NotImplementedException("issue 4"); }
        public configfile_device_t GetDeviceType() { throw new NotImplementedException("issue 4"); }
        public string GetFirmwareName() { throw new NotImplementedException("issue 4"); }
        public uint[][] GetLapTable() { throw new NotImplementedException("issue 4"); }
        public bool IsModified() { return false; }
        public void SetAsUnmodified() { throw new NotImplementedException("issue 4"); }

        public void SaveConfigurationFile(string path) { throw new NotImplementedException("issue 4"); }
        public void LoadConfigurationFile(string path) { throw new NotImplementedException("issue 4"); }
    }
}
