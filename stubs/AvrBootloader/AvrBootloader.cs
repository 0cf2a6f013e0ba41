// Stand-in for an AVR serial bootloader (not its firmware): it answers the STK500-style bytes that AvrProg
// and JntProg send on one end of stubs/serial-line, and keeps what they program in memory.
// Start it with libptyioctl.so preloaded: mono AvrBootloader.exe PATH
using System;
using System.Linq;
using System.Threading;

namespace Stubs
{
    public class AvrBootloader : SerialEnd
    {
        // 128 KiB each, 0xFF where unwritten: target 'F', target 'E', any other target
        public byte[] Flash = Blank(), Eeprom = Blank(), Other = Blank();
        // the loaded address, in 16-bit words
        public int Address = 0;

        private static byte[] Blank()
        {
            return Enumerable.Repeat((byte)0xFF, 128 * 1024).ToArray();
        }

        private void Reply(params byte[] bytes)
        {
            port.Write(bytes, 0, bytes.Length);
        }

        protected override void Serve()
        {
            int command = Next();
            if (command == 'u' && Next() == ' ')
            {
                Reply(0x14, 0x1E, 0x97, 0x05, 0x10);
                return;
            }
            if (command == 0x55)
            {
                int address = Next() | Next() << 8;
                if (Next() == 0x20)
                {
                    Address = address;
                    Reply(0x14, 0x10);
                    return;
                }
            }
            if (command == 0x64)
            {
                int length = Next() << 8 | Next();
                int target = Next();
                byte[] data = new byte[length];
                for (int i = 0; i < length; i++) data[i] = (byte)Next();
                byte[] memory = target == 'F' ? Flash : target == 'E' ? Eeprom : Other;
                if (Next() == 0x20 && Address * 2 + length <= memory.Length)
                {
                    Array.Copy(data, 0, memory, Address * 2, length);
                    Reply(0x14, 0x10);
                    return;
                }
            }
            Reply(0x15);
        }

        public static void Main(string[] args)
        {
            new AvrBootloader().OpenSerial(args[0]);
            Console.WriteLine("AVR bootloader stand-in on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
