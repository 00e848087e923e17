/*
 * Holds a fixed-length binary packet in a MemoryStream and gives derived packet types helpers to
 * read and write integers, longs and strings at byte offsets. Byte 0 carries the 0xAA header and
 * byte 1 the command type. When HasCheckSum is true, the last byte carries a checksum over every
 * byte in between. A packet is either parsed from a stream, checking length, header, type and
 * checksum in that order, or built blank with header and type filled in. Every write helper
 * recomputes the checksum afterwards, so the stored checksum stays consistent after any field
 * update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Dormeren.MpptF.TcpProtocol
{
    public abstract class Package : IPackage, IDisposable
    {
        /// <summary>
        /// Maps each listed command type to a byte count; being static, one table serves every
        /// derived package type.
        /// </summary>
        static protected Dictionary<CommandType, int> PackageDataLength = new Dictionary<CommandType, int>
        {
            {CommandType.ControlRequest, 6 },
            {CommandType.ControlResponse, 6 },
            {CommandType.MPPTDataRequest, 6 },
            {CommandType.MPPTDataResponse, 20 },
            {CommandType.INVDataRequest, 6 },
            {CommandType.INVDataResponse, 31 },
            {CommandType.ResetWifiRequest, 6 },
            {CommandType.ResetWifiResponse, 6 },
            {CommandType.ParamFixRequest, 9 },
            {CommandType.ParamResponse, 6 },
        };
        protected const byte Header = 0XAA;
        protected abstract bool HasCheckSum { get; }
        protected MemoryStream Buffer { get; set; }
        /// <summary>
        /// Sums bytes 1 through Length-2, which is everything between the header and the checksum
        /// byte, and keeps the low byte of the int sum. Example: the 5-byte packet AA 10 F0 20 xx
        /// sums 0x10+0xF0+0x20 = 0x120, giving checksum 0x20. Without a checksum it returns 0,
        /// which matches the CheckSum getter, so validation in Init still passes.
        /// </summary>
        protected byte CalcCheckSum()
        {
            if (HasCheckSum)
            {
                var buffer = new byte[Length - 2];
                Buffer.Position = 1;
                Buffer.Read(buffer, 0, buffer.Length);
                buffer = BitConverter.GetBytes(buffer.Sum(b => b));
                // GetBytes follows machine byte order, so on a big-endian machine the bytes are
                // reversed to make index 0 the least significant byte.
                if (buffer.Length > 1 && !BitConverter.IsLittleEndian)
                    buffer = buffer.Reverse().ToArray();
                return buffer[0];
            }
            return 0;
        }
        /// <summary>
        /// 读取数据，如果数据大于可用流，则返回0
        /// </summary>
        protected int ReadInt(int offset, int count = 2, bool isLittleEndian = true)
        {
            // Only 1, 2 and 4 byte widths are supported. Any other count, or a read running past
            // the end of the stream, yields 0, so a stored 0 cannot be told apart from a missing
            // field.
            if (new[] { 1, 2, 4 }.Contains(count))
            {
                var buffer = new byte[count];
                Buffer.Position = offset;
                if (Buffer.Read(buffer, 0, count) == count)
                {
                    // Bytes are swapped only when the requested wire order differs from the
                    // machine order.
                    if (count > 1 && isLittleEndian != BitConverter.IsLittleEndian)
                        buffer = buffer.Reverse().ToArray();
                    switch (count)
                    {
                        case 1:
                            return buffer[0];
                        case 2:
                            // Two-byte values are sign-extended: bytes FF FF read as -1 here,
                            // whereas ReadUInt gives 65535.
                            return BitConverter.ToInt16(buffer, 0);
                        case 4:
                            return BitConverter.ToInt32(buffer, 0);
                        default:
                            break;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Unsupported widths are ignored without writing anything. The value is truncated to the
        /// width by a cast, so 70000 written in 2 bytes stores 4464 (70000 - 65536).
        /// </summary>
        protected void WriteInt(int value, int offset, int count = 2, bool isLittleEndian = true)
        {
            byte[] buffer;
            switch (count)
            {
                case 1:
                    buffer = new[] { (byte)value };
                    break;
                case 2:
                    buffer = BitConverter.GetBytes((short)value);
                    break;
                case 4:
                    buffer = BitConverter.GetBytes(value);
                    break;
                default:
                    return;
            }
            if (count > 1 && isLittleEndian != BitConverter.IsLittleEndian)
                buffer = buffer.Reverse().ToArray();
            // Buffer.Position is shared by all helpers, so each one sets it explicitly rather than
            // relying on where a previous call left it.
            Buffer.Position = offset;
            Buffer.Write(buffer, 0, count);
            // Refreshing the checksum after every write keeps the last byte valid; assigning
            // CheckSum directly does not recompute anything.
            CheckSum = CalcCheckSum();
        }
        /// <summary>
        /// Returns 0 when fewer than 8 bytes remain after offset.
        /// </summary>
        protected long ReadLong(int offset, bool isLittleEndian = true)
        {
            var buffer = new byte[8];
            Buffer.Position = offset;
            if (Buffer.Read(buffer, 0, 8) == 8)
            {
                if (isLittleEndian != BitConverter.IsLittleEndian)
                    buffer = buffer.Reverse().ToArray();
                return BitConverter.ToInt64(buffer, 0);
            }
            return 0;
        }
        protected void WriteLong(long value, int offset, bool isLittleEndian = true)
        {
            byte[] buffer = BitConverter.GetBytes(value);
            if (isLittleEndian != BitConverter.IsLittleEndian)
                buffer = buffer.Reverse().ToArray();
            Buffer.Position = offset;
            Buffer.Write(buffer, 0, 8);
            CheckSum = CalcCheckSum();
        }

        /// <summary>
        /// Unsigned counterpart of ReadInt with zero-extension, the same 1, 2 and 4 byte widths,
        /// and 0 for unsupported widths or short reads.
        /// </summary>
        protected uint ReadUInt(int offset, int count = 2, bool isLittleEndian = true)
        {
            if (new[] { 1, 2, 4 }.Contains(count))
            {
                var buffer = new byte[count];
                Buffer.Position = offset;
                if (Buffer.Read(buffer, 0, count) == count)
                {
                    if (count > 1 && isLittleEndian != BitConverter.IsLittleEndian)
                        buffer = buffer.Reverse().ToArray();
                    switch (count)
                    {
                        case 1:
                            return buffer[0];
                        case 2:
                            return BitConverter.ToUInt16(buffer, 0);
                        case 4:
                            return BitConverter.ToUInt32(buffer, 0);
                        default:
                            break;
                    }
                }
            }
            return 0;
        }
        protected void WriteUInt(uint value, int offset, int count = 2, bool isLittleEndian = true)
        {
            byte[] buffer;
            switch (count)
            {
                case 1:
                    buffer = new[] { (byte)value };
                    break;
                case 2:
                    buffer = BitConverter.GetBytes((ushort)value);
                    break;
                case 4:
                    buffer = BitConverter.GetBytes(value);
                    break;
                default:
                    return;
            }
            if (count > 1 && isLittleEndian != BitConverter.IsLittleEndian)
                buffer = buffer.Reverse().ToArray();
            Buffer.Position = offset;
            Buffer.Write(buffer, 0, count);
            CheckSum = CalcCheckSum();
        }
        protected ulong ReadULong(int offset, bool isLittleEndian = true)
        {
            var buffer = new byte[8];
            Buffer.Position = offset;
            if (Buffer.Read(buffer, 0, 8) == 8)
            {
                if (isLittleEndian != BitConverter.IsLittleEndian)
                    buffer = buffer.Reverse().ToArray();
                return BitConverter.ToUInt64(buffer, 0);
            }
            return 0;
        }
        protected void WriteULong(ulong value, int offset, bool isLittleEndian = true)
        {
            byte[] buffer = BitConverter.GetBytes(value);
            if (isLittleEndian != BitConverter.IsLittleEndian)
                buffer = buffer.Reverse().ToArray();
            Buffer.Position = offset;
            Buffer.Write(buffer, 0, 8);
            CheckSum = CalcCheckSum();
        }
        /// <summary>
        /// 读取固定长度的字符串数据
        /// </summary>
        protected string ReadString(int offset, int count, Encoding encoding = null)
        {
            encoding = encoding ?? Encoding.ASCII;
            var buffer = new byte[count];
            Buffer.Position = offset;
            Buffer.Read(buffer, 0, count);
            return encoding.GetString(buffer);
        }
        protected void WriteString(string value, int offset, int count, Encoding encoding = null)
        {
            encoding = encoding ?? Encoding.ASCII;
            Buffer.Position = offset;
            // Zero-filling the whole field first clears leftovers from a longer earlier value. The
            // encoded text is then cut to count bytes, so an over-long string is truncated rather
            // than spilling into the next field.
            Buffer.Write(new byte[count], 0, count);
            var buffer = encoding.GetBytes(value);
            Buffer.Position = offset;
            Buffer.Write(buffer, 0, Math.Min(count, buffer.Length));
            CheckSum = CalcCheckSum();
        }
        protected void Init(Stream stream)
        {
            if (stream != null)
            {
                stream.Position = 0;
                // The rest of the stream from position 0 is copied, with Length used only as the
                // copy buffer size; a stream shorter than Length fails the check below.
                stream.CopyTo(Buffer = new MemoryStream(Length), Length);
                if (Buffer.Length < Length)
                    throw new InvalidDataException("数据长度不够");
                // Each check throws InvalidDataException with its own message, so the first
                // failing rule decides the error.
                if (ReadUInt(0, 1) != Header)
                    throw new InvalidDataException("不是有效的数据包");
                if (ReadUInt(1, 1) != (uint)Type)
                    throw new InvalidDataException("指定的数据流与当前包定义不匹配");
                if (CalcCheckSum() != CheckSum)
                    throw new InvalidDataException("校验和验证失败");
            }
            else
                throw new ArgumentNullException("stream", "无效的数据流");
        }
        protected void Init()
        {
            // Built over a fixed byte array, so the stream cannot grow and writing past Length
            // throws NotSupportedException. Header and type fill bytes 0 and 1, and every other
            // byte starts at zero.
            Buffer = new System.IO.MemoryStream(new byte[Length]);
            WriteUInt(Header, 0, 1);
            WriteUInt((uint)Type, 1, 1);
            CheckSum = CalcCheckSum();
        }
        /// <summary>
        /// Length, Type and HasCheckSum are called from here, the base constructor, before any
        /// derived constructor body runs, so their overrides must not depend on state a derived
        /// constructor sets.
        /// </summary>
        public Package(Stream stream)
        {
            Init(stream);
        }
        public Package()
        {
            Init();
        }

        public virtual uint CheckSum
        {
            // Only the low byte of a set value is stored in the last byte. Without a checksum the
            // getter returns 0 and the setter does nothing.
            get => HasCheckSum ? ReadUInt(Length - 1, 1) : 0;
            protected set
            {
                if (HasCheckSum)
                {
                    Buffer.Position = Length - 1;
                    Buffer.Write(new[] { (byte)value }, 0, 1);
                }
            }
        }
        public abstract CommandType Type { get; }
        public abstract int Length { get; }
        public virtual byte[] RawData
        {
            get
            {
                // Returns a fresh copy of the first Length bytes, so changing the array does not
                // alter the packet.
                var buffer = new byte[Length];
                Buffer.Position = 0;
                Buffer.Read(buffer, 0, Length);
                return buffer;
            }
        }
        /// <summary>
        /// Both the finalizer and Dispose only dispose Buffer; after that, any read or write on the
        /// package throws ObjectDisposedException.
        /// </summary>
        ~Package()
        {
            Dispose();
        }
        #region IDisposable Support
        public void Dispose()
        {
            Buffer?.Dispose();
        }
        #endregion
    }
}
