/*
 * Checks the static Telnet client against a one-shot TCP peer on a loopback port. It also runs
 * Minifier.MinJS on a small script written to a temp folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JallaLin;
using Xunit;

namespace Tests
{
    public class TelnetMinifierTests
    {
        [Fact]
        public void TelnetConnectsSendsReceivesCloses()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            string got = null;
            // The peer accepts one client, reads a single line, replies "pong\r\n" and closes. got
            // is read only after Join.
            Thread peer = new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    got = new StreamReader(stream).ReadLine();
                    byte[] reply = Encoding.UTF8.GetBytes("pong\r\n");
                    stream.Write(reply, 0, reply.Length);
                }
            });
            peer.Start();

            Assert.True(Telnet.Connect("127.0.0.1", port));
            Assert.True(Telnet.SendString("ping\r\n"));
            byte[] buffer = new byte[64];
            // Receive fills the buffer and returns how many bytes it read.
            int count = Telnet.Receive(buffer);
            Assert.Equal("pong\r\n", Encoding.UTF8.GetString(buffer, 0, count));
            Telnet.Close();
            peer.Join();
            Assert.Equal("ping", got);

            listener.Stop();
            // Once the listener stops, nothing accepts on that port, so Connect returns false.
            Assert.False(Telnet.Connect("127.0.0.1", port));
        }

        [Fact]
        public void MinJSWritesMinifiedScript()
        {
            string dir = TestFiles.Folder();
            // The input name contains a space, and the output file already holds "old", which must
            // be replaced. Line and block comments and the spaces around tokens are removed.
            string input = TestFiles.Write(dir, "in put.js", "// add two numbers", "function add ( a, b ) {", "    /* sum */", "    return a + b;", "}");
            string output = TestFiles.Write(dir, "out.js", "old");
            Minifier.MinJS(input, output);
            Assert.Equal("function add(a,b){return a+b;}", File.ReadAllText(output).Trim());
        }
    }
}
