/*
 * End-to-end test in which a JobProcessor listens on a loopback port and a TcpClient plays the
 * rip. The client sends a DOC_START command, the 580-byte document parameters and three big-endian
 * uint32 values. The test then waits for NotifyGetDocParamFromNetworkJob to deliver the parsed
 * parameters along with the three values as start layer, down layers and layer thickness.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JobParser;
using Xunit;

namespace JobParser.Tests
{
    public class MonitorTests
    {
        /// <summary>
        /// Swapping to network order before BitConverter gives big-endian bytes on any host; for
        /// example, 10 becomes 00 00 00 0A.
        /// </summary>
        private static byte[] NetworkOrder(uint value)
        {
            return BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)value));
        }

        [Fact]
        public void MonitorHandsOnADocStartFromTheRip()
        {
            // Port 0 makes the OS pick a free port. The probe is stopped so the monitor can bind
            // that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BppStartDocumentParam3D received = new BppStartDocumentParam3D();
            uint[] layers = null;
            ManualResetEvent arrived = new ManualResetEvent(false);
            JobProcessor processor = new JobProcessor();
            processor.NotifyGetDocParamFromNetworkJob += (sender, args, start_layer, down_layers, layer_thickness) =>
            {
                received = (BppStartDocumentParam3D)args;
                layers = new uint[] { start_layer, down_layers, layer_thickness };
                // Set only after both fields are stored, so the test thread reads complete values.
                arrived.Set();
            };
            // The monitor may not be listening yet when this returns, hence the connect retry loop
            // below.
            processor.StartMonitor((uint)port, true);

            BppStartDocumentParam3D param = BppStartDocumentParam3D.CreateDocParam();
            "ring.prt".CopyTo(0, param.Name, 0, 8);
            param.ColorCount = 4;
            param.RipResolutionX = 600;
            param.Width = 0x01020304;
            param.PageCount = 120;
            // 592 = 580 for the document parameters + 12 for the three trailing uint32 values.
            BppCommand command = new BppCommand() { Command = (uint)EDATATYPE.DOC_START_CMD, ParamSize = 592 };

            using (TcpClient rip = new TcpClient())
            {
                // Failures on tries 0 to 49 are caught and retried 100 ms apart. The filter lets
                // the 51st failure propagate and fail the test.
                for (int tries = 0; !rip.Connected; tries++)
                {
                    try { rip.Connect(IPAddress.Loopback, port); }
                    catch (SocketException) when (tries < 50) { Thread.Sleep(100); }
                }
                NetworkStream stream = rip.GetStream();
                stream.Write(command.GetBytes(), 0, 12);
                stream.Write(param.GetBytes(), 0, 580);
                stream.Write(NetworkOrder(10), 0, 4);
                stream.Write(NetworkOrder(3), 0, 4);
                stream.Write(NetworkOrder(50), 0, 4);
                // Waits up to 10 seconds while the connection is still open.
                Assert.True(arrived.WaitOne(10000));
            }

            Assert.Equal("ring.prt", new string(received.Name).TrimEnd('\0'));
            Assert.Equal(4u, received.ColorCount);
            // PassNumber was not set before sending, yet it is expected to arrive as 1.
            Assert.Equal(1u, received.PassNumber);
            Assert.Equal(600u, received.RipResolutionX);
            Assert.Equal(0x01020304u, received.Width);
            Assert.Equal(120u, received.PageCount);
            Assert.Equal(new uint[] { 10, 3, 50 }, layers);
        }
    }
}
