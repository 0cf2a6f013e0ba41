/*
 * Runs the library's Http, HttpApi and JntProg against a JntDevice from Stubs that serves HTTP on
 * a free loopback port. The constructor starts that server and Dispose stops it, so each test gets
 * its own device and port. One test instead uses its own HttpListener with a fixed reply to count
 * WriteEeprom's attempts.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JallaLin;
using Stubs;
using Xunit;

namespace Tests
{
    // a JNT device stand-in's HTTP side on a free port of 127.0.0.1
    public class HttpTests : IDisposable
    {
        JntDevice device = new JntDevice();
        int port = FreePort();
        string ip;

        /// <summary>
        /// Binding to port 0 lets the OS choose an unused port, which is released at once so the
        /// caller can bind it.
        /// </summary>
        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public HttpTests()
        {
            device.StartHttp(port);
            ip = "127.0.0.1:" + port;
        }

        public void Dispose()
        {
            device.StopHttp();
        }

        [Fact]
        public void HttpApiEeprom()
        {
            // The /test path answers with fixed text, fetched through Http.Download.
            Assert.Equal("JNT device stand-in", Http.Download("http://" + ip + "/test"));
            HttpApi api = new HttpApi(ip);
            byte[] data = { 0xFF, 0x02, 0x30, 0x00 };
            Assert.True(api.WriteEeprom(7000, data));
            Assert.Equal(data, api.ReadEeprom(7000, 4));
            // 650 bytes is refused on both write and read, before any request for the data.
            Exception e = Assert.Throws<Exception>(() => api.WriteEeprom(0, new byte[650]));
            Assert.Equal("data length exceeds 650 hex pairs", e.Message);
            e = Assert.Throws<Exception>(() => api.ReadEeprom(0, 650));
            Assert.Equal("data length exceeds 650 hex pairs", e.Message);
            // The address equal to the EEPROM length is past its end, so the read fails.
            e = Assert.Throws<Exception>(() => api.ReadEeprom(device.Eeprom.Length, 4));
            Assert.Equal("cannot read from eeprom!", e.Message);

            // Nothing listens on a freshly released port, so the HttpApi constructor throws.
            int closed = FreePort();
            e = Assert.Throws<Exception>(() => new HttpApi("127.0.0.1:" + closed));
            Assert.Equal("cannot connect to 127.0.0.1:" + closed, e.Message);
        }

        [Fact]
        public void WriteEepromGivesUpOnWrongChecksum()
        {
            HttpListener wrong = new HttpListener();
            int other = FreePort();
            wrong.Prefixes.Add("http://127.0.0.1:" + other + "/");
            wrong.Start();
            int requests = 0;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = wrong.GetContext();
                        // The counter is raised on the listener thread and read after WriteEeprom
                        // has returned.
                        requests++;
                        // Every request gets the same reply with a checksum that does not match
                        // the written byte. WriteEeprom keeps retrying and returns false after 11
                        // requests.
                        byte[] body = Encoding.ASCII.GetBytes("ok|set|hex|0|1|99");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                Assert.False(new HttpApi("127.0.0.1:" + other).WriteEeprom(0, new byte[] { 1 }));
                Assert.Equal(11, requests);
            }
            finally
            {
                // Closing the listener makes GetContext throw, and the empty catch ends the
                // background loop.
                wrong.Close();
            }
        }

        [Fact]
        public void JntProgProgramsOverHttp()
        {
            string dir = TestFiles.Folder();
            // A 300-byte image with boot address 2000 is programmed over HTTP.
            JntImage image = new JntImage(TestFiles.Hex(dir, 300),
                TestFiles.Params(dir, "app | 5", "pcb | 7", "ver | 2.3.4", "flg | 3", "addr | 2000"));
            Assert.True(new JntProg().Program(image, ip));
            byte[] eeprom = device.Eeprom;
            // Two 256-byte pages, the second padded with 212 zeros, fill 512 bytes from the boot
            // address.
            Assert.Equal(TestFiles.Data(300).Concat(new byte[212]), eeprom.Skip(2000).Take(512));
            // Twelve bytes at 122000, 120000 past the boot address, hold big-endian 16-bit fields.
            // They are 2 (the page count here), app 5, pcb 7, version 0x0234 from "2.3.4", flags
            // 3, then zero.
            Assert.Equal(new byte[] { 0, 2, 0, 5, 0, 7, 0x02, 0x34, 0, 3, 0, 0 }, eeprom.Skip(122000).Take(12));
            // Each page's checksum follows at 122500, then 0xFF.
            Assert.Equal(new byte[] { image.GetPageCksum(0), image.GetPageCksum(1), 0xFF }, eeprom.Skip(122500).Take(3));
        }
    }
}
