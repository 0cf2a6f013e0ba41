/*
 * Small byte-value holders. Hex keeps one byte together with its two-character hex text and prints
 * it as a character plus the pair. Nibs, Quad and Pair split a number into 4-bit or 8-bit fields,
 * most significant first, and join them back.
 */
using System;

namespace JallaLin {

    public class Hex : IHex {

        /// <summary>
        /// Every constructor sets byteval and hexpair together, and neither changes afterwards.
        /// </summary>
        private Byte byteval;
        private String hexpair;
        
        public Hex(string pair) {
            // An optional 0x prefix is stripped. The string must be at least two characters long,
            // or Substring throws.
            if (pair.Substring(0, 2).Equals("0x"))
                pair = pair.Substring(2);
            byteval = Binary.HexPairToByte(pair);
            hexpair = pair;
        }

        public Hex(Byte num) {
            hexpair = Binary.ByteToHexPair(num);
            this.byteval = num;
        }

        /// <summary>
        /// The cast keeps only the low 8 bits of the char.
        /// </summary>
        public Hex(char ascii) {
            hexpair = Binary.ByteToHexPair((byte) ascii);
            this.byteval = (byte) ascii;
        }

        public String GetPair() {
            return hexpair;
        }

        public Byte GetByte() {
            return byteval;
        }

        public string ToHexStr() {
            return "0x" + GetPair();
        }

        public override String ToString() {
            char char_val = '.';
            // Printable ASCII from 32 to 126 shows as itself and anything else as a dot, followed
            // by the pair in brackets.
            if (byteval >= 32 && byteval <= 126)
                char_val = (char) byteval;
            return "" + char_val + " [" + hexpair + "]";
        }

        /// <summary>
        /// Both the byte and the pair text must match. Two Hex values with the same byte but
        /// differently written pair text are therefore not equal.
        /// </summary>
        public bool Equals(Hex hex) {
            if (hex.GetByte() == GetByte() && hex.GetPair().Equals(GetPair()))
                return true;
            return false;
        }

        public static byte[] ToByteArray(Hex[] array) {
            byte[] bytes = new byte[array.Length];
            for (int i = 0; i < array.Length; i++)
                bytes[i] = array[i].GetByte();
            return bytes;
        }

    }

    public class Nibs {
        public byte hi_nib;
        public byte lo_nib;

        public Nibs(int hi_nib, int lo_nib) {
            this.hi_nib = (byte) hi_nib;
            this.lo_nib = (byte) lo_nib;
        }

        public Nibs(int num) {
            // Example: 0xAB gives hi_nib 10 and lo_nib 11. Bits above the low byte are dropped.
            hi_nib = (byte) ((num >> 4) & 0xf);
            lo_nib = (byte) (num & 0xf);
        }

        public byte ToNumber() {
            return (byte) ((hi_nib << 4) | lo_nib);
        }

        public override string ToString() {
            return hi_nib + ", " + lo_nib;
        }

    }

    public class Quad {
        public byte byte3;
        public byte byte2;
        public byte byte1;
        public byte byte0;

        public Quad(int byte3, int byte2, int byte1, int byte0) {
            this.byte3 = (byte) byte3;
            this.byte2 = (byte) byte2;
            this.byte1 = (byte) byte1;
            this.byte0 = (byte) byte0;
        }

        /// <summary>
        /// Example: 0x01020304 gives byte3 to byte0 as 1, 2, 3 and 4. ToNumber reassembles the same
        /// int, negative values included.
        /// </summary>
        public Quad(int num) {
            byte3 = (byte) ((num >> 24) & 0xff);
            byte2 = (byte) ((num >> 16) & 0xff);
            byte1 = (byte) ((num >> 8) & 0xff);
            byte0 = (byte) (num & 0xff);
        }

        public int ToNumber() {
            int num = 0;
            num |= byte3 << 24;
            num |= byte2 << 16;
            num |= byte1 << 8;
            num |= byte0;
            return num;
        }

        public override string ToString() {
            return byte3 + ", " + byte2 + ", " + byte1 + ", " + byte0;
        }

    }

    public class Pair {
        public byte byte1;
        public byte byte0;

        public Pair(int byte1, int byte0) {
            this.byte1 = (byte) byte1;
            this.byte0 = (byte) byte0;
        }

        public Pair(int num) {
            byte1 = (byte) ((num >> 8) & 0xff);
            byte0 = (byte) (num & 0xff);
        }

        /// <summary>
        /// Returns an unsigned 16-bit value, so Pair(-1) rebuilds as 65535.
        /// </summary>
        public UInt16 ToNumber() {
            return (UInt16) ((byte1 << 8) | byte0);
        }

        public override string ToString() {
            return byte1 + ", " + byte0;
        }

    }

}
