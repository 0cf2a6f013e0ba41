// Part of the serial stand-ins (stubs/JntDevice, stubs/AvrBootloader): the device's end of the serial line,
// served on a thread of its own, one byte at a time.
using System;
using System.IO.Ports;
using System.Threading;

namespace Stubs
{
    public abstract class SerialEnd
    {
        protected SerialPort port;
        private Thread thread;
        private volatile bool running;

        public void OpenSerial(string path)
        {
            port = new SerialPort(path, 115200);
            port.ReadTimeout = 100;
            port.Open();
            port.DiscardInBuffer();
            running = true;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            running = false;
            if (thread != null) thread.Join();
        }

        // the next byte from the line; throws OperationCanceledException once stopped
        protected int Next()
        {
            while (running)
            {
                try { return port.ReadByte(); } catch (TimeoutException) { }
            }
            throw new OperationCanceledException();
        }

        private void Run()
        {
            try
            {
                while (true) Serve();
            }
            catch (OperationCanceledException) { }
            port.Close();
        }

        // reads one command from the line and answers it
        protected abstract void Serve();
    }
}
