/*
 * Runs the serial code over two linked ends of a serial line whose device paths come from SERIAL_A
 * and SERIAL_B. SerialTests passes data between two library Serial objects. JntSerialTests puts a
 * JntDevice from Stubs on end B and drives DeviceApi, SerialApi and SerProg from end A. Each
 * JntSerialTests instance opens both ends in its constructor and closes them in Dispose.
 */
using System;
using System.Linq;
using System.Threading;
using JallaLin;
using Stubs;
using Xunit;

namespace Tests
{
    // the two ends of the serial line that test.sh starts
    static class Line
    {
        public static readonly string A = Environment.GetEnvironmentVariable("SERIAL_A");
        public static readonly string B = Environment.GetEnvironmentVariable("SERIAL_B");

        public static Serial Open(string end)
        {
            Serial com = new Serial();
            Assert.True(com.OpenPort(end, 115200));
            // Flushing right after opening drops any bytes left on the line from an earlier test.
            com.Flush();
            return com;
        }
    }

    public class SerialTests
    {
        [Fact]
        public void SerialSendsReceivesWaitsAndExpects()
        {
            // A path with no device behind it makes OpenPort return false rather than throw.
            Assert.False(new Serial().OpenPort("/dev/no-such-port", 115200));
            Serial a = Line.Open(Line.A), b = Line.Open(Line.B);
            try
            {
                Assert.True(a.SendString("ping"));
                // WaitForResponse returns once data starts to arrive. The sleep lets the remaining
                // bytes come in before ReadString takes everything buffered, which leaves nothing
                // for HasByte.
                b.WaitForResponse();
                Thread.Sleep(50);
                Assert.Equal("ping", b.ReadString());
                Assert.False(b.HasByte());

                b.SendBytes(new byte[] { 0x14, 0x15 });
                a.WaitForResponse();
                Thread.Sleep(50);
                // ExpectResponse with an array reads one byte and returns whichever listed Hex
                // matches, here 0x14. The next byte, 0x15, then fails against 0x10 alone.
                Assert.Equal("14", a.ExpectResponse(new Hex[] { new Hex("0x10"), new Hex("0x14") }).GetPair());
                Exception e = Assert.Throws<Exception>(() => a.ExpectResponse(new Hex("0x10")));
                Assert.Equal("incorrect hex: 0x15", e.Message);

                // With the line now empty, a 50 ms wait ends in an exception.
                e = Assert.Throws<Exception>(() => a.WaitForResponse(50));
                Assert.Equal("response timed out", e.Message);
            }
            finally
            {
                Assert.True(a.ClosePort());
                b.ClosePort();
            }
        }
    }

    // a JNT device stand-in on end B, the library's Serial on end A
    public class JntSerialTests : IDisposable
    {
        JntDevice device = new JntDevice();
        Serial com;

        public JntSerialTests()
        {
            // The device opens end B before the library's Serial opens end A.
            device.OpenSerial(Line.B);
            com = Line.Open(Line.A);
        }

        public void Dispose()
        {
            com.ClosePort();
            device.Stop();
        }

        [Fact]
        public void DeviceApiCommands()
        {
            DeviceApi api = new DeviceApi();
            // ID, version and user mode must match what the device holds. AdvanceMode and
            // NormalMode change the device's User field.
            Assert.Equal(device.Id, api.ReadID(com, 100, 3));
            Assert.Equal(device.Version, api.ReadVer(com, 100, 3));
            Assert.Equal("normal", api.ReadUser(com, 100, 3));
            api.AdvanceMode(com, 100, 3);
            Assert.Equal("advance", device.User);
            api.NormalMode(com, 100, 3);
            Assert.Equal("normal", device.User);

            // A three-pair MAC and a three-part IP are refused with false.
            Assert.True(api.WriteMAC(com, 100, "00-1A-2B-3C-4D-5E", 2));
            Assert.Equal("00-1A-2B-3C-4D-5E", device.Mac);
            Assert.False(api.WriteMAC(com, 100, "00-1A-2B", 2));
            Assert.True(api.WriteIP(com, 100, "10.1.2.3", 2));
            Assert.Equal("10.1.2.3", device.Ip);
            Assert.False(api.WriteIP(com, 100, "10.1.2", 2));

            api.SetDate(com, 100, 3);
            api.SetTime(com, 100, 3);
            api.SetAmPm(com, 100, 3);
            Assert.Equal(Clock.DateCmdStr(), "setdate " + device.Date);
            // device.Time holds hours, minutes and seconds separated by spaces. The check allows
            // it to trail the library Clock by up to 2 seconds.
            int[] t = device.Time.Split(' ').Select(int.Parse).ToArray();
            int now = Clock.GetHour() * 3600 + Clock.GetMinute() * 60 + Clock.GetSecond();
            Assert.InRange(now - (t[0] * 3600 + t[1] * 60 + t[2]), 0, 2);
            Assert.Equal(Clock.IsPm() ? "pm" : "am", device.AmPm);
        }

        [Fact]
        public void SerialApiEeprom()
        {
            SerialApi api = new SerialApi();
            byte[] data = { 0xFF, 0x02, 0x30, 0x00 };
            // Writes four bytes at 5000 and reads them back.
            Assert.True(api.WriteEeprom(com, 5000, data, 100, 3));
            Assert.Equal(data, api.ReadEeprom(com, 5000, 4, 100, 3));

            // Past the EEPROM's end, the read throws once its tries are used up, while the write
            // returns false.
            Exception e = Assert.Throws<Exception>(() => api.ReadEeprom(com, device.Eeprom.Length, 4, 50, 2));
            Assert.Equal("ReadEeprom() tries", e.Message);
            Assert.False(api.WriteEeprom(com, device.Eeprom.Length, data, 50, 2));
        }

        [Fact]
        public void SerProgWritesImageMetadataAndChecksums()
        {
            string dir = TestFiles.Folder();
            JntImage image = new JntImage(TestFiles.Hex(dir, 300),
                TestFiles.Params(dir, "app | 5", "pcb | 7", "ver | 2.3.4", "flg | 0x0003", "addr | 1000"));
            SerProg prog = new SerProg();
            Assert.True(prog.Program(image, com));

            byte[] eeprom = device.Eeprom;
            Assert.Equal(TestFiles.Data(300).Concat(new byte[212]), eeprom.Skip(1000).Take(512));
            // Metadata sits 120000 past the boot address, as on the HTTP path, but here the
            // version field comes before pcb. Page checksums follow at 121500, then 0xFF.
            Assert.Equal(new byte[] { 0, 2, 0, 5, 0x02, 0x34, 0, 7, 0, 3, 0, 0 }, eeprom.Skip(121000).Take(12));
            Assert.Equal(new byte[] { image.GetPageCksum(0), image.GetPageCksum(1), 0xFF }, eeprom.Skip(121500).Take(3));
            // Nothing is written at 122000 on the first run, so that byte stays 0xFF.
            Assert.Equal(0xFF, eeprom[122000]);

            // With force set, the second run leaves the twelve bytes at 122000 zero.
            prog.force = true;
            Assert.True(prog.Program(image, com));
            Assert.Equal(new byte[12], eeprom.Skip(122000).Take(12));
        }
    }
}
