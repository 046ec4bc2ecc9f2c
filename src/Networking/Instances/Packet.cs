/*
 * Reads and builds packet bodies for the filter. A received buffer is wrapped and its opcode split
 * into Header and Type; fields are then read in order, each read reporting failure instead of
 * throwing when the data runs out. ToArray serializes the whole body, so a packet that was partly
 * read is sent on unchanged.
 */
using System;
using System.IO;
using System.Text;

using Filter.Handlers.IRC;
using Filter.Handlers.Manager;

namespace Filter.Networking.Instances
{
    /// <summary>
    /// A packet body: a 16-bit little-endian opcode (header << 10 | type), then data. ToArray puts the
    /// length in front: one byte for 1 to 255 bytes, else a 0 byte and 16 bits little-endian.
    /// </summary>
    class Packet
    {
        /// <summary>
        /// Latin1 maps each byte to one char, so byte widths and string lengths match.
        /// </summary>
        private static readonly Encoding TextEncoding = Encoding.Latin1;

        private MemoryStream Body;

        public byte Header;
        public byte Type;

        public Packet(byte[] Buffer)
        {
            this.Body = new MemoryStream();
            this.Body.Write(Buffer, 0, Buffer.Length);
            // Reading starts at the opcode; Header and Type stay 0 until SetHeaderAndType.
            this.Body.Position = 0;
        }

        public Packet(byte Header, byte Type)
        {
            this.Body = new MemoryStream();
            this.Header = Header;
            this.Type = Type;
            // For example header 8, type 1 gives 8193, written as the bytes 01 20.
            this.WriteInt16((short)(Header << 10 | Type));
        }

        public Packet(IRC1TypeServer Type) : this(1, (byte)Type) { }
        public Packet(Manager8TypeServer Type) : this(8, (byte)Type) { }
        public Packet(Manager25TypeServer Type) : this(25, (byte)Type) { }

        public bool SetHeaderAndType()
        {
            short Opcode;
            if (!this.ReadInt16(out Opcode))
                return false;

            // The top 6 bits are the header and the low 10 the type: 8193 gives header 8, type 1.
            this.Header = (byte)((ushort)Opcode >> 10);
            this.Type = (byte)(Opcode & 1023);
            return true;
        }

        public bool ReadByte(out byte Value)
        {
            int Read = this.Body.ReadByte();
            Value = (byte)Read;
            // MemoryStream.ReadByte returns -1 at the end of the body, which is what fails here.
            return Read != -1;
        }

        public bool ReadInt16(out short Value)
        {
            byte[] Data;
            Value = 0;
            if (!this.ReadBytes(2, out Data))
                return false;

            Value = BitConverter.ToInt16(Data, 0);
            return true;
        }

        public bool ReadString(out string Value)
        {
            byte Length;
            Value = null;
            // A length byte of 0 reads an empty string.
            return this.ReadByte(out Length) && this.ReadString(out Value, Length);
        }

        public bool ReadString(out string Value, int Width)
        {
            byte[] Data;
            Value = null;
            if (!this.ReadBytes(Width, out Data))
                return false;

            // A fixed field ends at its first NUL: Bob followed by zero bytes in a 16-byte field
            // reads as Bob.
            Value = TextEncoding.GetString(Data).Split('\0')[0];
            return true;
        }

        private bool ReadBytes(int Count, out byte[] Data)
        {
            Data = new byte[Count];
            return this.Body.Read(Data, 0, Count) == Count;
        }

        public void WriteByte(byte Value)
        {
            this.Body.WriteByte(Value);
        }

        public void WriteInt16(short Value)
        {
            this.Body.Write(BitConverter.GetBytes(Value), 0, 2);
        }

        public void WriteString(string Value, int Width)
        {
            byte[] Data = new byte[Width];
            // Longer text is cut to the width and shorter text padded with zero bytes.
            TextEncoding.GetBytes(Value, 0, Math.Min(Value.Length, Width), Data, 0);
            this.Body.Write(Data, 0, Width);
        }

        public void WriteString(string Value, bool WriteLength)
        {
            if (WriteLength)
                this.WriteByte((byte)Value.Length);
            this.WriteString(Value);
        }

        public void WriteString(string Value)
        {
            byte[] Data = TextEncoding.GetBytes(Value);
            this.Body.Write(Data, 0, Data.Length);
        }

        public void ToArray(out byte[] Data)
        {
            this.ToArray(null, out Data);
        }

        /// <summary>
        /// With a crypto, the body is encrypted; the length never is.
        /// </summary>
        public void ToArray(FiestaCrypto Crypto, out byte[] Data)
        {
            byte[] BodyData = this.Body.ToArray();
            // A 40-byte body gives the byte 40 then the body; a 300-byte body gives 00 2C 01 then
            // the body; an empty body also takes the three-byte form, 00 00 00.
            int LengthSize = BodyData.Length > 0 && BodyData.Length < 256 ? 1 : 3;

            Data = new byte[LengthSize + BodyData.Length];
            if (LengthSize == 1)
                Data[0] = (byte)BodyData.Length;
            else
                BitConverter.GetBytes((ushort)BodyData.Length).CopyTo(Data, 1);

            BodyData.CopyTo(Data, LengthSize);
            if (Crypto != null)
                Crypto.Crypt(Data, LengthSize, BodyData.Length);
        }
    }
}
