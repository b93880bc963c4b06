using System;
using System.Configuration;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace ECULogger
{
    /// <summary>
    /// Client of the comm server, which owns the USB-CAN interface and talks CAN to the ECU.
    ///
    /// Protocol: one TCP connection to the comm server (host and port from the appSettings keys
    /// CommServerHost and CommServerPort, 127.0.0.1:47110 by default). The client sends one request
    /// line (UTF-8) and the server answers with one line: "OK" with the result, "NOECU" when the
    /// ECU gave no answer on CAN (the client then retries the request), or "ERR text". Numbers are
    /// decimal except addresses and data, which are hex; data is written as two hex digits a byte.
    ///   HELLO                              OK installation-path
    ///   INTERFACE                          OK 1 (interface connected) | OK 0
    ///   PERMISSIONS                        OK NONE | OK DOWNLOAD | OK CHANGECONFIG | OK ALL
    ///   CAN STD|EXT id mask bitrate        OK
    ///   INTERVAL ms                        OK
    ///   LOCK | UNLOCK                      OK
    ///   FLUSH                              OK   (clears the interface buffers)
    ///   TABLE canid                        OK address   | NOECU
    ///   READ canid address length          OK bytes     | NOECU
    ///   WRITE canid address bytes          OK           | NOECU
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

        internal const int DefaultPort = 47110;
        // a request the ECU does not answer is sent this many times more before giving up
        const int MaxRetries = 3;
        const int TimeoutMs = 3000;

        public string commServerPath;

        private TcpClient m_client;
        private StreamReader m_reader;
        private StreamWriter m_writer;
        private readonly object m_lock = new object();

        /// <summary>
        /// Connects to the comm server; throws ApplicationException when nothing answers.
        /// </summary>
        public CEcbClient()
        {
            Connect();
        }

        /// <summary>
        /// Checks the connection and opens it again when it was lost. False when the comm server
        /// cannot be reached.
        /// </summary>
        public bool ConnectToCommServer()
        {
            try
            {
                // a lost connection fails here and is closed, so the second try reconnects
                try
                {
                    Request("HELLO");
                }
                catch (ApplicationException)
                {
                    Connect();
                }
                return true;
            }
            catch (ApplicationException)
            {
                return false;
            }
        }

        public void DisconnectFromCommServer()
        {
            lock (m_lock)
            {
                Close();
            }
        }

        public bool IsInterfaceConnected()
        {
            return Request("INTERFACE") == "1";
        }

        public LoggerAuthorisations_t getInterfaceLoggerPermissions()
        {
            switch (Request("PERMISSIONS"))
            {
                case "ALL": return LoggerAuthorisations_t.ALL_PERMISSIONS;
                case "CHANGECONFIG": return LoggerAuthorisations_t.CHANGECONFIG_PERMISSION;
                case "DOWNLOAD": return LoggerAuthorisations_t.DATADOWNLOAD_PERMISSION;
                default: return LoggerAuthorisations_t.NO_PERMISSION;
            }
        }

        public void SetStdCANSettings(int canid, int mask, int bitrate)
        {
            Request(string.Format("CAN STD {0} {1} {2}", canid, mask, bitrate));
        }

        public void SetExtCANSettings(int canid, int mask, int bitrate)
        {
            Request(string.Format("CAN EXT {0} {1} {2}", canid, mask, bitrate));
        }

        public void SetCANTransmissionInterval(int ms)
        {
            Request(string.Format("INTERVAL {0}", ms));
        }

        public void lockCommServer()
        {
            Request("LOCK");
        }

        public void unlockCommServer()
        {
            Request("UNLOCK");
        }

        public void ClearInterfaceBuffers()
        {
            Request("FLUSH");
        }

        /// <summary>
        /// Address of the ECU's static table, uint.MaxValue when no ECU answers.
        /// </summary>
        public (uint, int) GetStaticTableAddress(int canid)
        {
            (string answer, int retries) = RequestECU(string.Format("TABLE {0}", canid), false);
            return (answer == null ? uint.MaxValue : Convert.ToUInt32(answer, 16), retries);
        }

        /// <summary>
        /// Reads the table entry of an index: 8 bytes at tableAddress + 8 * index, a 4-byte address
        /// in the order bigEndian names, then the size byte.
        /// </summary>
        public (uint, byte, int) GetStaticTableChannelInfo(int canid, uint tableAddress, uint index, bool bigEndian)
        {
            byte[] entry = new byte[8];
            int retries = readECUMemory(canid, ref entry, 0, tableAddress + 8 * index, 8);
            return ((uint)ToNumber(entry, 4, bigEndian), entry[4], retries);
        }

        public (byte, int) readBYTEFromECU(int canid, uint address)
        {
            byte[] data = new byte[1];
            int retries = readECUMemory(canid, ref data, 0, address, 1);
            return (data[0], retries);
        }

        public (sbyte, int) readSBYTEFromECU(int canid, uint address)
        {
            (byte value, int retries) = readBYTEFromECU(canid, address);
            return ((sbyte)value, retries);
        }

        public (short, int) readSHORTFromECU(int canid, uint address, bool bigEndian)
        {
            (ushort value, int retries) = readUSHORTFromECU(canid, address, bigEndian);
            return ((short)value, retries);
        }

        public (ushort, int) readUSHORTFromECU(int canid, uint address, bool bigEndian)
        {
            byte[] data = new byte[2];
            int retries = readECUMemory(canid, ref data, 0, address, 2);
            return ((ushort)ToNumber(data, 2, bigEndian), retries);
        }

        public (uint, int) readUINTFromECU(int canid, uint address, bool bigEndian)
        {
            byte[] data = new byte[4];
            int retries = readECUMemory(canid, ref data, 0, address, 4);
            return ((uint)ToNumber(data, 4, bigEndian), retries);
        }

        public int writeBYTEToECU(int canid, uint address, byte value)
        {
            byte[] data = { value };
            return WriteMemory(canid, data, 0, address, 1);
        }

        /// <summary>
        /// Reads length bytes from ECU address address + offset into buffer[offset..]; the callers
        /// pass a block's start address and move offset through it. Returns the retries needed.
        /// </summary>
        public int readECUMemory(int canid, ref byte[] buffer, int offset, uint address, int length)
        {
            (string answer, int retries) = RequestECU(string.Format("READ {0} {1:X8} {2}", canid, address + (uint)offset, length), true);
            if (answer.Length != 2 * length)
                throw new ApplicationException(string.Format("comm server answered {0} bytes instead of {1}", answer.Length / 2, length));
            for (int i = 0; i < length; i++)
                buffer[offset + i] = Convert.ToByte(answer.Substring(2 * i, 2), 16);
            return retries;
        }

        /// <summary>
        /// Writes buffer[offset..offset + length) to address + offset and reads it back; a
        /// read-back that differs makes it write again. Returns the (write, read-back, ack)
        /// retries.
        /// </summary>
        public (int, int, int) writeECUMemoryAck(int canid, ref byte[] buffer, int offset, uint address, int length)
        {
            byte[] check = new byte[buffer.Length];
            int writeretries = 0, readretries = 0;
            for (int ackretries = 0; ; ackretries++)
            {
                writeretries += WriteMemory(canid, buffer, offset, address, length);
                readretries += readECUMemory(canid, ref check, offset, address, length);
                bool same = true;
                for (int i = offset; i < offset + length; i++)
                    same &= check[i] == buffer[i];
                if (same)
                    return (writeretries, readretries, ackretries);
                if (ackretries == MaxRetries)
                    throw new ApplicationException(string.Format("ECU did not acknowledge the write of {0} bytes at 0x{1:x8}", length, address + (uint)offset));
            }
        }

        private int WriteMemory(int canid, byte[] buffer, int offset, uint address, int length)
        {
            string data = BitConverter.ToString(buffer, offset, length).Replace("-", "");
            return RequestECU(string.Format("WRITE {0} {1:X8} {2}", canid, address + (uint)offset, data), true).Item2;
        }

        private static ulong ToNumber(byte[] data, int size, bool bigEndian)
        {
            ulong value = 0;
            for (int i = 0; i < size; i++)
                value = (value << 8) | data[bigEndian ? i : size - 1 - i];
            return value;
        }

        /// <summary>
        /// Sends an ECU request, repeating it while the ECU does not answer. After the last retry
        /// it throws, or returns a null answer when mustAnswer is false.
        /// </summary>
        private (string, int) RequestECU(string line, bool mustAnswer)
        {
            for (int retries = 0; ; retries++)
            {
                string answer = Request(line);
                if (answer != "NOECU")
                    return (answer, retries);
                if (retries == MaxRetries)
                {
                    if (mustAnswer)
                        throw new ApplicationException(string.Format("no answer from ECU after {0} retries ({1})", retries, line.Split(' ')[0]));
                    return (null, retries);
                }
            }
        }

        /// <summary>
        /// One request line and its answer: the text after "OK", or "NOECU". Opens the connection
        /// when there is none; any failure closes it and throws ApplicationException.
        /// </summary>
        private string Request(string line)
        {
            lock (m_lock)
            {
                if (m_client == null)
                    Connect();
                string answer;
                try
                {
                    m_writer.WriteLine(line);
                    answer = m_reader.ReadLine();
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
                {
                    answer = null;
                }
                if (answer == null)
                {
                    Close();
                    throw new ApplicationException("connection to comm server lost");
                }
                if (answer == "NOECU")
                    return answer;
                if (answer == "OK" || answer.StartsWith("OK "))
                    return answer.Length > 3 ? answer.Substring(3) : "";
                throw new ApplicationException("comm server: " + answer);
            }
        }

        private void Connect()
        {
            lock (m_lock)
            {
                Close();
                string host = ConfigurationManager.AppSettings["CommServerHost"] ?? "127.0.0.1";
                string port = ConfigurationManager.AppSettings["CommServerPort"];
                try
                {
                    m_client = new TcpClient();
                    m_client.ReceiveTimeout = TimeoutMs;
                    m_client.SendTimeout = TimeoutMs;
                    m_client.Connect(host, port == null ? DefaultPort : int.Parse(port));
                    NetworkStream stream = m_client.GetStream();
                    m_reader = new StreamReader(stream, new UTF8Encoding(false));
                    m_writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                }
                catch (SocketException ex)
                {
                    Close();
                    throw new ApplicationException(string.Format("no comm server at {0}:{1}: {2}", host, port ?? DefaultPort.ToString(), ex.Message));
                }
                commServerPath = Request("HELLO");
            }
        }

        private void Close()
        {
            if (m_client != null)
                m_client.Close();
            m_client = null;
            m_reader = null;
            m_writer = null;
        }
    }
}
