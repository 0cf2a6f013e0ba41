// Stand-in for the ALMS20L device (not its firmware): it listens on 127.0.0.1, port 23 or the port given
// as the first argument, and answers one telnet command a connection from the device name, six scene
// names and six scenes' data that it keeps in memory.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class Alms20lDevice
    {
        public string Name = "ALMS20L";
        public string[] SceneNames = new string[6];
        // per scene: the four levels in the order the tool sends them, then the seconds
        public string[][] Scenes = new string[6][];
        public int ActiveScene = 0;

        private TcpListener listener;

        public Alms20lDevice()
        {
            for (int i = 0; i < 6; i++)
            {
                SceneNames[i] = "Scene " + (i + 1);
                Scenes[i] = new string[] { "0", "0", "0", "0", "0" };
            }
        }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        string command = new StreamReader(stream, Encoding.ASCII).ReadLine();
                        Console.WriteLine("command: " + command);
                        byte[] reply = Encoding.ASCII.GetBytes(Answer(command ?? "") + "\r\n");
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        public string Answer(string command)
        {
            string[] parts = command.Split('|');
            try
            {
                if (command == "get|setup|name")
                    return "get/setup/name/" + Name;
                if (command.StartsWith("get|scene|name|"))
                {
                    int n = int.Parse(parts[3]);
                    return "get/scene/name/" + n + "," + SceneNames[n - 1];
                }
                if (command.StartsWith("get|scene|data|"))
                    return "get/scene/data/" + SceneData(int.Parse(parts[3]));
                if (command.StartsWith("set|scene|data|"))
                {
                    string[] fields = parts[3].Split(',');
                    int n = int.Parse(fields[0]);
                    if (fields.Length != 6)
                        return "err/" + command;
                    Array.Copy(fields, 1, Scenes[n - 1], 0, 5);
                    return "set/scene/data/" + SceneData(n);
                }
                if (command.StartsWith("scene"))
                {
                    int n = int.Parse(command.Substring(5));
                    if (n >= 1 && n <= 6)
                    {
                        ActiveScene = n;
                        return "scene/" + n;
                    }
                }
            }
            catch (FormatException) { }
            catch (IndexOutOfRangeException) { }
            return "err/" + command;
        }

        private string SceneData(int n)
        {
            return n + "," + string.Join(",", Scenes[n - 1]);
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 23;
            new Alms20lDevice().Start(port);
            Console.WriteLine("ALMS20L stand-in listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
