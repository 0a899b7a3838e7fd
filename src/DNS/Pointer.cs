/*
 * Reads big-endian numbers, characters and domain names from a DNS message byte array, moving one
 * shared position forward with each read. ReadDomain follows name compression pointers by jumping
 * a copy of the reader, so the caller's position ends just past the first pointer or the name's
 * closing zero byte.
 */
using System;
using System.Text;

namespace ME.DNS
{
    class Pointer
    {
        byte[] arrMessage;
        int nPosition;

        public Pointer(byte[] arrMessage, int nPosition)
        {
            this.arrMessage = arrMessage;
            this.nPosition = nPosition;
        }

        public Pointer Copy()
        {
            return new Pointer(arrMessage, nPosition);
        }

        public void SetPosition(int nPosition)
        {
            this.nPosition = nPosition;
        }

        public static Pointer operator +(Pointer pointer, int offset)
        {
            return new Pointer(pointer.arrMessage, pointer.nPosition + offset);
        }

        public byte Peek()
        {
            return arrMessage[nPosition];
        }

        public byte ReadByte()
        {
            return arrMessage[nPosition++];
        }

        public short ReadShort()
        {
            // C# evaluates operands left to right, so the first byte read becomes the high byte.
            return (short)((ReadByte() << 8) | ReadByte());
        }

        public int ReadInt()
        {
            // Casting each half to ushort stops sign extension; bytes 00 01 FF FF give 0x0001FFFF.
            return ((ushort)ReadShort() << 16) | (ushort)ReadShort();
        }

        public char ReadChar()
        {
            return (char)ReadByte();
        }

        public string ReadDomain()
        {
            StringBuilder result = new StringBuilder();
            Pointer reader = this;
            int nLimit = nPosition;
            int nLength;
            while ((nLength = reader.ReadByte()) != 0)
            {
                // Top bits 11 mark a pointer; bytes C0 0C jump to offset 12.
                if ((nLength & (3 << 6)) == (3 << 6))
                {
                    int nTarget = ((nLength & ~(3 << 6)) << 8) | reader.ReadByte();
                    // Each jump must land below the previous limit, so pointer chains cannot loop.
                    if (nTarget >= nLimit)
                        throw new FormatException("Invalid DNS name compression pointer: " + nTarget);

                    Pointer pointer;
                    pointer = reader.Copy();
                    pointer.SetPosition(nTarget);
                    reader = pointer;
                    nLimit = nTarget;
                    continue;
                }

                while (nLength-- > 0)
                    result.Append(reader.ReadChar());

                if (reader.Peek() != 0)
                    result.Append('.');
            }
            return result.ToString();
        }
    }
}
