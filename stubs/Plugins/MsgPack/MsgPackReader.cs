// Stand-in for msgpack-unity's MsgPackReader: reads MessagePack values from a stream one at a time. Read()
// takes the next value's header (false at the end of the stream): Type, then its number, or Length for
// raw, array and map; raw bytes follow through ReadValueRaw. A value cut short throws FormatException.
using System;
using System.Buffers.Binary;
using System.IO;

namespace MsgPack
{
	public class MsgPackReader
	{
		Stream _strm;
		byte[] _tmp = new byte[8];

		public MsgPackReader(Stream strm)
		{
			_strm = strm;
		}

		public TypePrefixes Type { get; private set; }
		public uint Length { get; private set; }
		public uint ValueUnsigned { get; private set; }
		public ulong ValueUnsigned64 { get; private set; }
		public int ValueSigned { get; private set; }
		public long ValueSigned64 { get; private set; }
		public float ValueFloat { get; private set; }
		public double ValueDouble { get; private set; }

		public bool Read()
		{
			int x = _strm.ReadByte();
			if (x < 0)
			{
				return false;
			}

			if (x <= 0x7f)
			{
				Type = TypePrefixes.PositiveFixNum;
			}
			else if (x >= 0xe0)
			{
				Type = TypePrefixes.NegativeFixNum;
			}
			else if (x >= 0xa0 && x <= 0xbf)
			{
				Type = TypePrefixes.FixRaw;
			}
			else if (x >= 0x90 && x <= 0x9f)
			{
				Type = TypePrefixes.FixArray;
			}
			else if (x >= 0x80 && x <= 0x8f)
			{
				Type = TypePrefixes.FixMap;
			}
			else
			{
				Type = (TypePrefixes)x;
			}

			switch (Type)
			{
				case TypePrefixes.Nil:
				case TypePrefixes.False:
				case TypePrefixes.True:
					break;
				case TypePrefixes.PositiveFixNum:
					ValueSigned = x & 0x7f;
					break;
				case TypePrefixes.NegativeFixNum:
					ValueSigned = (x & 0x1f) - 0x20;
					break;
				case TypePrefixes.Float:
					ValueFloat = BinaryPrimitives.ReadSingleBigEndian(Fill(4));
					break;
				case TypePrefixes.Double:
					ValueDouble = BinaryPrimitives.ReadDoubleBigEndian(Fill(8));
					break;
				case TypePrefixes.UInt8:
					ValueUnsigned = Fill(1)[0];
					break;
				case TypePrefixes.UInt16:
					ValueUnsigned = BinaryPrimitives.ReadUInt16BigEndian(Fill(2));
					break;
				case TypePrefixes.UInt32:
					ValueUnsigned = BinaryPrimitives.ReadUInt32BigEndian(Fill(4));
					break;
				case TypePrefixes.UInt64:
					ValueUnsigned64 = BinaryPrimitives.ReadUInt64BigEndian(Fill(8));
					break;
				case TypePrefixes.Int8:
					ValueSigned = (sbyte)Fill(1)[0];
					break;
				case TypePrefixes.Int16:
					ValueSigned = BinaryPrimitives.ReadInt16BigEndian(Fill(2));
					break;
				case TypePrefixes.Int32:
					ValueSigned = BinaryPrimitives.ReadInt32BigEndian(Fill(4));
					break;
				case TypePrefixes.Int64:
					ValueSigned64 = BinaryPrimitives.ReadInt64BigEndian(Fill(8));
					break;
				case TypePrefixes.FixRaw:
					Length = (uint)(x & 0x1f);
					break;
				case TypePrefixes.FixArray:
				case TypePrefixes.FixMap:
					Length = (uint)(x & 0x0f);
					break;
				case TypePrefixes.Raw16:
				case TypePrefixes.Array16:
				case TypePrefixes.Map16:
					Length = BinaryPrimitives.ReadUInt16BigEndian(Fill(2));
					break;
				case TypePrefixes.Raw32:
				case TypePrefixes.Array32:
				case TypePrefixes.Map32:
					Length = BinaryPrimitives.ReadUInt32BigEndian(Fill(4));
					break;
				default:
					throw new FormatException();
			}
			return true;
		}

		/// <summary>
		/// Reads count bytes of the current raw value into buf at offset.
		/// </summary>
		public int ReadValueRaw(byte[] buf, int offset, int count)
		{
			int done = 0;
			while (done < count)
			{
				int n = _strm.Read(buf, offset + done, count - done);
				if (n <= 0)
				{
					throw new FormatException();
				}
				done += n;
			}
			return done;
		}

		ReadOnlySpan<byte> Fill(int count)
		{
			ReadValueRaw(_tmp, 0, count);
			return new ReadOnlySpan<byte>(_tmp, 0, count);
		}
	}
}
