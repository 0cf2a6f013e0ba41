/*
 * Converts between hex text and bytes or 16-bit integers using two parallel lookup tables: a
 * char's index in hex_chars gives its nibble at the same index in hex_nibs. Parsing goes from char
 * to nibble, then from pair to byte, then from string to byte array or integer. Formatting runs
 * the same tables in reverse. Both letter cases parse, but formatting yields uppercase because the
 * first matching nibble wins.
 */
using System;
using System.Text;

namespace JallaLin
{
    public class Binary
    {

        public Binary()
        {
        }
        /// <summary>
        /// Upper and lower case letters both map to 10..15, so the table has 22 entries rather than
        /// 16.
        /// </summary>
        private static char[] hex_chars = new char[]
        {
            '0',
            '1',
            '2',
            '3',
            '4',
            '5',
            '6',
            '7',
            '8',
            '9',
            'A',
            'B',
            'C',
            'D',
            'E',
            'F',
            'a',
            'b',
            'c',
            'd',
            'e',
            'f'
        };
        private static byte[] hex_nibs = new byte[]
        {
            0x0,
            0x1,
            0x2,
            0x3,
            0x4,
            0x5,
            0x6,
            0x7,
            0x8,
            0x9,
            0xa,
            0xb,
            0xc,
            0xd,
            0xe,
            0xf,
            0xa,
            0xb,
            0xc,
            0xd,
            0xe,
            0xf
        };

        public static bool IsHexChar(char chr)
        {
            for (int i = 0; i < hex_chars.Length; ++i)
            {
                if (hex_chars[i] == chr)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Any char not in the table yields 0 rather than an error, so a non-hex char reads as a
        /// zero nibble.
        /// </summary>
        public static byte CharToNib(char chr)
        {
            for (int i = 0; i < hex_chars.Length; ++i)
            {
                if (hex_chars[i] == chr)
                    return hex_nibs[i];
            }

            return 0x0;
        }

        /// <summary>
        /// Searches hex_nibs from the start, so 0xA returns 'A', never 'a'; a value above 15 gives
        /// '?'.
        /// </summary>
        public static char NibToChar(byte nib)
        {
            for (int i = 0; i < hex_nibs.Length; ++i)
            {
                if (hex_nibs[i] == nib)
                    return hex_chars[i];
            }

            return '?';
        }

        public static byte HexPairToByte(string hex)
        {
            if (hex.Length != 2)
                throw new Exception("cannot parse hex pair " + hex);

            byte hi = CharToNib(hex[0]);
            byte lo = CharToNib(hex[1]);

            return (new Nibs(hi, lo)).ToNumber();
        }

        public static string ByteToHexPair(byte num)
        {
            Nibs nibs = new Nibs(num);

            char hi = NibToChar(nibs.hi_nib);
            char lo = NibToChar(nibs.lo_nib);

            return "" + hi + lo;
        }

        /// <summary>
        /// Odd-length input throws. Each two chars become one byte, in order, so "1A2b" gives two
        /// bytes.
        /// </summary>
        public static byte[] HexStrToBytes(string hexstr)
        {
            if (hexstr.Length % 2 != 0)
                throw new Exception("cannot parse hexstr: " + hexstr);

            byte[] bytes = new byte[hexstr.Length / 2];

            int index = 0;
            for (int i = 0; i < hexstr.Length; i += 2)
            {
                string pair = hexstr.Substring(i, 2);
                bytes[index++] = HexPairToByte(pair);
            }

            return bytes;
        }

        /// <summary>
        /// Drops a leading "0x", then reads up to four hex digits as a high byte and a low byte,
        /// left-padding odd lengths with '0': "0x1A3" becomes hi "01" and lo "A3". If nothing is
        /// left after the prefix, both bytes stay 0; more than four digits throws.
        /// </summary>
        public static int HexToInt(string hexstr)
        {
            byte hi = 0x00;
            byte lo = 0x00;

            if (hexstr.IndexOf("0x") == 0)
                hexstr = hexstr.Substring(2);

            if (hexstr.Length > 4)
                throw new Exception("HexToInt(): 16-bit max");

            if (hexstr.Length == 4)
            {
                hi = HexPairToByte("" + hexstr[0] + hexstr[1]);
                hexstr = hexstr.Substring(2);
            }
            else if (hexstr.Length == 3)
            {
                hi = HexPairToByte("0" + hexstr[0]);
                hexstr = hexstr.Substring(1);
            }

            if (hexstr.Length == 2)
            {
                lo = HexPairToByte("" + hexstr[0] + hexstr[1]);
            }
            else if (hexstr.Length == 1)
            {
                lo = HexPairToByte("0" + hexstr[0]);
            }

            Pair pair = new Pair(hi, lo);

            return pair.ToNumber();
        }

        /// <summary>
        /// Emits two digits for 0..255 and four for larger values up to 65535: 7 gives "07" and 300
        /// gives "012C". Values above 65535 throw.
        /// </summary>
        public static string IntToHex(int num)
        {
            string hexstr = "";

            if (num > ushort.MaxValue)
                throw new Exception("IntToHex(): 16-bit max");

            if (num > byte.MaxValue)
            {
                byte hi = (byte)((num >> 8) & byte.MaxValue);

                byte hi_hi = (byte)((hi >> 4) & 0x0F);
                byte hi_lo = (byte)(hi & 0x0F);

                hexstr += NibToChar(hi_hi);
                hexstr += NibToChar(hi_lo);
            }

            byte lo = (byte)(num & byte.MaxValue);

            byte lo_hi = (byte)((lo >> 4) & 0x0F);
            byte lo_lo = (byte)(lo & 0x0F);

            hexstr += NibToChar(lo_hi);
            hexstr += NibToChar(lo_lo);

            return hexstr;
        }

        public static string BytesToString(byte[] bytes)
        {
            return System.Text.Encoding.UTF8.GetString(bytes); 
        }
    }
}
