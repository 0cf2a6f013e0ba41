/*
 * Reads and writes device EEPROM over the text link. It sends api/eep/r/addr/count or
 * api/eep/w/addr/len/hex, sleeps for wait milliseconds, and parses the reply's second line. A read
 * reply must echo the address and count and carry two hex characters per byte. A write reply must
 * carry the byte sum of the data as its fifth field. After each failure the retrying forms pause
 * 100 ms and add 10 ms to the wait; when tries run out, the read form throws and the write form
 * returns false.
 */
using System;
using System.Threading;

namespace JallaLin 
{
    public class SerialApi : ISerialApi 
    {
        public byte[] ReadEeprom(Serial com, int addrs, int count, int wait, int tries) {
            while (tries > 0) {
                byte[] recv;
                try {
                    recv = ReadEeprom(com, addrs, count, wait);
                } catch {
                    tries--;
                    wait += 10;
                    System.Threading.Thread.Sleep(100);
                    continue;
                }
                return recv;
            }
            throw new System.Exception("ReadEeprom() tries");
        }
        
        public byte[] ReadEeprom(Serial com, int addrs, int count, int wait) {
            // Example: address 16 and count 2 send "api/eep/r/16/2" followed by CR LF.
            string cmd = "api/eep/r/" + addrs + "/" + count + "\r\n";
            
            com.SendString(cmd);
            System.Threading.Thread.Sleep(wait);
            string recv = com.ReadString().Trim();
            
            recv = recv.Replace("\r", "");
            // If the reply has more than one line, the second is kept, dropping the echoed
            // command.
            if (recv.IndexOf("\n") > 0)
                recv = recv.Split('\n')[1].Trim();
            
            if (recv.IndexOf("api/eep_r/") == 0) {
                // Fields split by '/': 0 is api, 1 is eep_r, 2 the address, 3 the count and 4 the
                // hex data.
                string[] parts = recv.Split('/');
                if (int.Parse(parts[2]) != addrs || int.Parse(parts[3]) != count) {
                    throw new System.Exception("ReadEeprom() param");
                }
                if (parts[4].Length != (count * 2)) {
                    throw new System.Exception("ReadEeprom() dlen");
                }
                string data_parts = parts[4];
                
                byte[] data = new byte[count];
                int index = 0;
                // Consumes the hex text two characters at a time. The first character of each
                // pair, converted by Binary.CharToNib, becomes the high nibble.
                for (; data_parts.Length > 1; data_parts = data_parts.Substring(2)) {
                    byte first = Binary.CharToNib(data_parts[0]);
                    byte second = Binary.CharToNib(data_parts[1]);
                    data[index] = (byte) ((first << 4) | second);
                    index++;
                }
                return data;
            } else {
                throw new System.Exception("ReadEeprom() resp");
            }
        }
        
        /// <summary>
        /// A false result and an exception from one attempt both count as a failure.
        /// </summary>
        public bool WriteEeprom(Serial com, int addr, byte[] data, int wait, int tries) {
            while (tries > 0) {
                try {
                    if (WriteEeprom(com, addr, data, wait))
                        return true;
                    else
                        throw new System.Exception("WriteEeprom() try");
                } catch {
                    tries--;    
                    wait += 10;
                    Thread.Sleep(100);
                }
            }
            return false;
        }

        public bool WriteEeprom(Serial com, int addr, byte[] data, int wait) {
            try {
                // Computed before sending so it can be compared with the device's reply.
                byte checksum = this.checksum(data);
                
                string cmd = MakeWriteCommand(addr, data);
                
                com.SendString(cmd);
                Thread.Sleep(wait);
                string recv = com.ReadString().Trim();
                
                recv = recv.Replace("\r", "");
                if (recv.IndexOf("\n") > 0)
                    recv = recv.Split('\n')[1].Trim();
                    
                // An err/ reply, or any reply not starting with api/eep_w/, fails the attempt
                // without further parsing.
                if (recv.IndexOf("err/") == 0) {
                    Console.WriteLine("recv: " + recv);
                    return false;
                }
                    
                if (recv.IndexOf("api/eep_w/") != 0) {
                    Console.WriteLine("recv: " + Helper.Shorten(recv)); 
                    return false;
                }
                    
                try {
                    // The fifth slash field must equal the 8-bit byte sum. A missing or
                    // non-numeric field fails the attempt through the inner catch.
                    if (int.Parse(recv.Split('/')[4]) != checksum) {
                        Console.WriteLine("recv: " + Helper.Shorten(recv));
                        return false;
                    }
                } catch {
                    return false;
                }
                Console.WriteLine("recv: " + recv);
                return true;
            } catch { 
                // After an unexpected error it waits 100 ms and empties the receive queue, so late
                // bytes do not leak into the next attempt's reply.
                try {
                    Thread.Sleep(100);
                    com.Flush();
                } catch (Exception ex) {
                    Console.WriteLine(ex.ToString());
                }
                return false;
            }
        }

        /// <summary>
        /// Sums the bytes in a byte, wrapping modulo 256: 200 + 100 gives 44.
        /// </summary>
        private byte checksum(byte[] data) {
            byte checksum = 0;
            for (int i = 0; i < data.Length; i++) {
                Hex hex = new Hex(data[i]);
                checksum += hex.GetByte();
            }
            return checksum;
        }

        private static string to_hex_stream(byte[] data)
        {
            string str = "";
            for (int i = 0; i < data.Length; i++)
            {
                Hex hex = new Hex(data[i]);
                str += hex.GetPair();
            }
            return str;
        }

        public static string MakeWriteCommand(int addr, byte[] data)
        {
            // Example: address 16 with two bytes builds "api/eep/w/16/2/", then each byte's pair
            // text from Hex.GetPair, then CR LF.
            return "api/eep/w/" + addr + "/" + data.Length + "/" + to_hex_stream(data) + "\r\n";
        }
    }
}
