// Stand-in for the comm server, the USB-CAN interface and the ECU behind it (outside devices of
// ECULogger): serves ECULogger's line protocol (see src/CEcbClient.cs) on the loopback address and
// answers ECU requests from a memory loaded from an image file, reacting to the logger commands as
// the firmware does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace CommServerStandIn
{
    public class CommServer
    {
        public const int DefaultPort = 47110;
        // the ECU's static table and the indexes of the logger variables the firmware reacts to
        const uint TableAddress = 0x00010000;
        const uint IndexDataBegin = 4, IndexDataEnd = 5, IndexStopCmd = 6, IndexRunState = 7, IndexClearCmd = 8, IndexEraseFeedback = 10;
        // CAN id of the requests the ECU answers
        const int EcuCanId = 0x7E0;

        public static readonly string Folder = Path.GetDirectoryName(new Uri(typeof(CommServer).Assembly.CodeBase).LocalPath);

        /// <summary>The ECU's memory (2 MB from address 0).</summary>
        public readonly byte[] Memory = new byte[0x00200000];
        public volatile bool EcuOn = true;
        public volatile bool InterfaceOn = true;

        // the interface's logger authorisation: a licence, none unless the hosting code grants one
        private volatile string m_permission = "NONE";
        private TcpListener m_listener;
        private readonly List<TcpClient> m_connections = new List<TcpClient>();

        /// <summary>
        /// Loads the memory image: lines "ADDRESS: bytes" in hex, '#' starts a comment.
        /// </summary>
        public CommServer(string imagePath)
        {
            foreach (string raw in File.ReadAllLines(imagePath))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0)
                    continue;
                string[] parts = line.Split(':');
                uint address = uint.Parse(parts[0].Trim(), NumberStyles.HexNumber);
                foreach (string b in parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    Memory[address++] = byte.Parse(b, NumberStyles.HexNumber);
            }
        }

        /// <summary>
        /// Grants the interface a logger permission: "DOWNLOAD", "CHANGECONFIG" or "ALL". Only the
        /// code hosting the stand-in (a test) calls this; no option or console command does.
        /// </summary>
        public void GrantPermission(string permission)
        {
            m_permission = permission;
        }

        public void Start(int port)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            m_listener.Start();
            // served on the thread pool, apart from the caller's synchronization context
            Task.Run(Accept);
        }

        /// <summary>
        /// Stops listening and drops the open connections.
        /// </summary>
        public void Stop()
        {
            m_listener.Stop();
            lock (m_connections)
            {
                foreach (TcpClient c in m_connections)
                    c.Close();
                m_connections.Clear();
            }
        }

        private async Task Accept()
        {
            for (;;)
            {
                TcpClient client;
                try
                {
                    client = await m_listener.AcceptTcpClientAsync();
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                    return;
                }
                lock (m_connections)
                    m_connections.Add(client);
                _ = Serve(client);
            }
        }

        private async Task Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                    await writer.WriteLineAsync(Answer(line));
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
            }
            lock (m_connections)
                m_connections.Remove(client);
            client.Close();
        }

        /// <summary>
        /// The answer line to one request line.
        /// </summary>
        private string Answer(string line)
        {
            string[] words = line.Split(' ');
            try
            {
                switch (words[0])
                {
                    case "HELLO": return "OK " + Folder;
                    case "INTERFACE": return InterfaceOn ? "OK 1" : "OK 0";
                    case "PERMISSIONS": return "OK " + m_permission;
                    case "CAN":
                    case "INTERVAL":
                    case "LOCK":
                    case "UNLOCK":
                    case "FLUSH": return "OK";
                    case "TABLE":
                    case "READ":
                    case "WRITE":
                        // nothing answers on CAN without the interface, the ECU or the right id
                        if (!InterfaceOn || !EcuOn || int.Parse(words[1]) != EcuCanId)
                            return "NOECU";
                        lock (Memory)
                            return words[0] == "TABLE" ? string.Format("OK {0:X8}", TableAddress) : words[0] == "READ" ? Read(words) : Write(words);
                    default: return "ERR unknown command " + words[0];
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is OverflowException || ex is ArgumentException)
            {
                return "ERR bad request: " + line;
            }
        }

        private string Read(string[] words)
        {
            uint address = uint.Parse(words[2], NumberStyles.HexNumber);
            int length = int.Parse(words[3]);
            if (address + (ulong)length > (ulong)Memory.Length)
                return "ERR address out of range";
            return "OK " + BitConverter.ToString(Memory, (int)address, length).Replace("-", "");
        }

        private string Write(string[] words)
        {
            uint address = uint.Parse(words[2], NumberStyles.HexNumber);
            int length = words[3].Length / 2;
            // like the firmware, it acknowledges and drops a write outside its memory
            if (address + (ulong)length > (ulong)Memory.Length)
                return "OK";
            for (int i = 0; i < length; i++)
                Memory[address + i] = byte.Parse(words[3].Substring(2 * i, 2), NumberStyles.HexNumber);

            // the firmware's reactions: the stop command sets the run state, a clear command 1
            // empties the log and reports the erase done
            uint stop = Entry(IndexStopCmd), clear = Entry(IndexClearCmd);
            if (address <= stop && stop < address + length && Memory[stop] <= 1)
                Memory[Entry(IndexRunState)] = (byte)(1 - Memory[stop]);
            if (address <= clear && clear < address + length && Memory[clear] == 1)
            {
                Array.Copy(Memory, Entry(IndexDataBegin), Memory, Entry(IndexDataEnd), 4);
                Memory[Entry(IndexEraseFeedback)] = 255;
                Memory[clear] = 2;
            }
            return "OK";
        }

        /// <summary>
        /// Address in the static table entry of an index (big-endian).
        /// </summary>
        private uint Entry(uint index)
        {
            uint at = TableAddress + 8 * index;
            return (uint)(Memory[at] << 24 | Memory[at + 1] << 16 | Memory[at + 2] << 8 | Memory[at + 3]);
        }
    }
}
