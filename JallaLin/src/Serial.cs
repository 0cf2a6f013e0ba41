/*
 * Wraps a SerialPort. OpenPort opens it and subscribes ReceivedInterrupt, which drains the port's
 * buffer into a linked list of Hex values. Every read method checks that list through HasByte and
 * takes from its head. Writes go straight to the port and report false when it is not open.
 * ReadString and Flush empty the queue, while the wait methods poll it about once per millisecond.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace JallaLin {
    /// <summary>
    /// Received bytes are queued by the DataReceived handler (under Mono, by HasByte) and read off the head
    /// of the queue.
    /// </summary>
    public class Serial : ISerial {

        private SerialPort port = new SerialPort();
        /// <summary>
        /// The DataReceived handler adds at the tail while the reading methods remove from the
        /// head.
        /// </summary>
        private LinkedList<Hex> list = new LinkedList<Hex>();
        /// <summary>
        /// Detects the Mono runtime once, by probing for its Mono.Runtime type.
        /// </summary>
        private static bool mono = Type.GetType("Mono.Runtime") != null;
        
        public string GetPort() {
            return port.PortName;
        }

        public int GetBaud() {
            return port.BaudRate;
        }

        private void ReceivedInterrupt(object sender, SerialDataReceivedEventArgs e) {
            // Errors while draining are swallowed, and bytes already queued stay in place.
            try {
                while (port.BytesToRead > 0) {
                    Hex num = new Hex((byte) port.ReadByte());
                    list.AddToTail(num);
                }
            } catch {
            }
        }
        
        public bool OpenPort(string com, int baud) {
            // Closes the previous port before creating a new SerialPort.
            ClosePort();
            port = new SerialPort(com);
            port.BaudRate = baud;

            try {
                port.Open();
            } catch {
                return false;
            }
            
            if (port.IsOpen) {
                // The handler is attached only after a successful open, and to the newly created
                // port object.
                port.DataReceived += ReceivedInterrupt;
                return true;
            } else {
                return false;        
            }
        
        }

        public bool ClosePort() {
            if (port.IsOpen) {
                port.Close();
                return true;
            } else {
                return false;
            }
        }

        public bool SendByte(byte data) {
            if (port.IsOpen) {
                byte[] bytes = new byte[1];
                bytes[0] = data;
                port.Write(bytes, 0, bytes.Length);
                return true;
            } else {
                return false;
            }
        }
        
        public bool SendBytes(byte[] bytes) {
            if (port.IsOpen) {
                port.Write(bytes, 0, bytes.Length);
                return true;
            } else {
                return false;
            }
        }
        
        public bool SendString(string my_str) {
            // Characters outside ASCII become '?' in the encoded bytes.
            byte[] bytes = Encoding.ASCII.GetBytes(my_str);
            return SendBytes(bytes);
        }

        public bool HasByte() {
          // Mono never raises DataReceived, so the waiting bytes are queued here instead.
          if (mono) ReceivedInterrupt(port, null);
          return list.Size() > 0;
        }
        
        public Hex NextHex() {
            if (!HasByte()) {
                // An empty queue yields a Hex of 0 rather than an error, so a caller cannot tell
                // it from a received zero byte.
                return new Hex((byte) 0);
            }
            return list.RemoveFromHead();
        }

        public string ReadString() {
            string str = "";
            // Reads only what is queued now and does not wait for more.
            while (HasByte()) {
                Hex hex = NextHex();
                // Each byte becomes the char with the same code, so bytes above 127 become Latin-1
                // characters.
                char c = Convert.ToChar(hex.GetByte());
                str += c;
            }
            return str;
        }

        public void Flush() {
            while (HasByte()) {
                NextHex();
            }
        }
        
        public void WaitForResponse() {
            WaitForResponse(5000);
        }
        
        /// <summary>
        /// Polls about once per millisecond, so ms is an approximate timeout. Thread.Sleep(1) can
        /// last longer, which stretches the real wait.
        /// </summary>
        public void WaitForResponse(int ms) {
            while (ms > 0) {
                ms--;
                if (HasByte()) {
                    return;
                }
                Thread.Sleep(1);
            }
            throw new Exception("response timed out");
        }

        public Hex WaitGetResponse() {
            WaitForResponse();
            Hex hex = NextHex();
            return hex;
        }

        /// <summary>
        /// Consumes one byte whether or not it matches. A mismatch throws with the byte's hex text,
        /// and an empty queue gives the 0 Hex from NextHex.
        /// </summary>
        public Hex ExpectResponse(Hex[] expected) {
            Hex hex = NextHex();
            for (int i = 0; i < expected.Length; i++) {
                if (expected[i].Equals(hex)) {
                    return hex;
                }
            }
            throw new Exception("incorrect hex: " + hex.ToHexStr());
        }
        
        public void ExpectResponse(Hex hex) {
            Hex[] hexs = new Hex[1];
            hexs[0] = hex;
            ExpectResponse(hexs);
        }

    }
    
}
