using System;

namespace ECULogger
{
    /// <summary>
    /// Client of the comm server, which owns the USB-CAN interface and talks CAN to the ECU.
    /// </summary>
    class CEcbClient
    {
        public enum LoggerAuthorisations_t
        {
            NO_PERMISSION,
            DATADOWNLOAD_PERMISSION,
            CHANGECONFIG_PERMISSION,
            ALL_PERMISSIONS
        }

        public string commServerPath;

        public CEcbClient() { throw new ApplicationException("issue 6: no comm server"); }

        public bool ConnectToCommServer() { throw new NotImplementedException("issue 6"); }
        public void DisconnectFromCommServer() { throw new NotImplementedException("issue 6"); }
        public bool IsInterfaceConnected() { throw new NotImplementedException("issue 6"); }
        public LoggerAuthorisations_t getInterfaceLoggerPermissions() { throw new NotImplementedException("issue 6"); }
        public void SetStdCANSettings(int canid, int mask, int bitrate) { throw new NotImplementedException("issue 6"); }
        public void SetExtCANSettings(int canid, int mask, int bitrate) { throw new NotImplementedException("issue 6"); }
        public void SetCANTransmissionInterval(int ms) { throw new NotImplementedException("issue 6"); }
        public void lockCommServer() { throw new NotImplementedException("issue 6"); }
        public void unlockCommServer() { throw new NotImplementedException("issue 6"); }
        public void ClearInterfaceBuffers() { throw new NotImplementedException("issue 6"); }

        public (uint, int) GetStaticTableAddress(int canid) { throw new NotImplementedException("issue 6"); }
        public (uint, byte, int) GetStaticTableChannelInfo(int canid, uint tableAddress, uint index, bool bigEndian) { throw new NotImplementedException("issue 6"); }
        public (byte, int) readBYTEFromECU(int canid, uint address) { throw new NotImplementedException("issue 6"); }
        public (sbyte, int) readSBYTEFromECU(int canid, uint address) { throw new NotImplementedException("issue 6"); }
        public (short, int) readSHORTFromECU(int canid, uint address, bool bigEndian) { throw new NotImplementedException("issue 6"); }
        public (ushort, int) readUSHORTFromECU(int canid, uint address, bool bigEndian) { throw new NotImplementedException("issue 6"); }
        public (uint, int) readUINTFromECU(int canid, uint address, bool bigEndian) { throw new NotImplementedException("issue 6"); }
        public int writeBYTEToECU(int canid, uint address, byte value) { throw new NotImplementedException("issue 6"); }
        public int readECUMemory(int canid, ref byte[] buffer, int offset, uint address, int length) { throw new NotImplementedException("issue 6"); }
        public (int, int, int) writeECUMemoryAck(int canid, ref byte[] buffer, int offset, uint address, int length) { throw new NotImplementedException("issue 6"); }
    }
}
