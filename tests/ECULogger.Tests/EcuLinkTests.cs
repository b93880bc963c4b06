using System;
using System.IO;
using System.Linq;
using CommServerStandIn;
using Xunit;

namespace ECULogger.Tests
{
    /// <summary>
    /// The ECU link against the comm-server stand-in, hosted in the test on the default port with
    /// the sample image.
    /// </summary>
    public class EcuLinkTests : IDisposable
    {
        const int CanId = 0x7E0;
        readonly CommServer m_server = StartServer();

        static CommServer StartServer()
        {
            CommServer server = new CommServer(Path.Combine(CommServer.Folder, "ecu-image.txt"));
            server.Start(CEcbClient.DefaultPort);
            return server;
        }

        public void Dispose()
        {
            m_server.Stop();
        }

        [Fact]
        public void ReadsAndWritesInBlocksWithOffsets()
        {
            CEcbClient client = new CEcbClient();
            // channel info and CRC, read as the read-config job does: block address, moving offset
            byte[] buffer = new byte[1762];
            for (int offset = 0; offset < buffer.Length; offset += 256)
                client.readECUMemory(CanId, ref buffer, offset, 0x00012000, Math.Min(256, buffer.Length - offset));
            Assert.Equal(m_server.Memory.Skip(0x00012000).Take(1762), buffer);

            // the table entry's address in both byte orders, and its size byte
            Assert.Equal((0x00011000u, (byte)38, 0), client.GetStaticTableChannelInfo(CanId, 0x00010000, 0, true));
            Assert.Equal((0x00100100u, (byte)38, 0), client.GetStaticTableChannelInfo(CanId, 0x00010000, 0, false));
            Assert.Equal(((short)1760, 0), client.readSHORTFromECU(CanId, 0x0001300C, true));

            byte[] block = { 1, 2, 3, 4, 5, 6, 7, 8 };
            Assert.Equal((0, 0, 0), client.writeECUMemoryAck(CanId, ref block, 4, 0x00015000, 4));
            Assert.Equal(new byte[] { 0, 0, 0, 0, 5, 6, 7, 8, 0 }, m_server.Memory.Skip(0x00015000).Take(9));
        }

        [Fact]
        public void NoEcuGivesMaxValueAndReadsFail()
        {
            CEcbClient client = new CEcbClient();
            m_server.EcuOn = false;
            Assert.Equal((uint.MaxValue, 3), client.GetStaticTableAddress(CanId));
            Assert.Throws<ApplicationException>(() => client.readBYTEFromECU(CanId, 0x00013001));

            m_server.EcuOn = true;
            m_server.InterfaceOn = false;
            Assert.False(client.IsInterfaceConnected());
            Assert.Equal(uint.MaxValue, client.GetStaticTableAddress(CanId).Item1);

            m_server.InterfaceOn = true;
            Assert.Equal((0x00010000u, 0), client.GetStaticTableAddress(CanId));
            // another CAN id gets no answer
            Assert.Equal(uint.MaxValue, client.GetStaticTableAddress(0x7E1).Item1);
        }

        [Fact]
        public void PermissionIsRefusedUntilTheTestGrantsIt()
        {
            CEcbClient client = new CEcbClient();
            Assert.Equal(CEcbClient.LoggerAuthorisations_t.NO_PERMISSION, client.getInterfaceLoggerPermissions());
            m_server.GrantPermission("DOWNLOAD");
            Assert.Equal(CEcbClient.LoggerAuthorisations_t.DATADOWNLOAD_PERMISSION, client.getInterfaceLoggerPermissions());
        }

        [Fact]
        public void LostCommServerThrowsAndReconnects()
        {
            CEcbClient client = new CEcbClient();
            m_server.Stop();
            Assert.Throws<ApplicationException>(() => client.IsInterfaceConnected());
            Assert.False(client.ConnectToCommServer());
            Assert.Throws<ApplicationException>(() => new CEcbClient());

            m_server.Start(CEcbClient.DefaultPort);
            Assert.True(client.ConnectToCommServer());
            Assert.Equal(CommServer.Folder, client.commServerPath);
            Assert.True(client.IsInterfaceConnected());
        }
    }
}
