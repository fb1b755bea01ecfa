// Stand-in for msgpack-unity's MsgPackWriter: writes MessagePack values to a stream, each number in its
// smallest format, as BoxingPacker calls it.
using System.Buffers.Binary;
using System.IO;

namespace MsgPack
{
	public class MsgPackWriter
	{
		Stream _strm;
		byte[] _tmp = new byte[9];

		public MsgPackWriter(Stream strm)
		{
			_strm = strm;
		}

		public void Write(byte x)
		{
			if (x < 128)
			{
				_strm.WriteByte(x);
			}
			else
			{
				_tmp[0] = 0xcc;
				_tmp[1] = x;
				_strm.Write(_tmp, 0, 2);
			}
		}

		public void Write(ushort x)
		{
			if (x < 0x100)
			{
				Write((byte)x);
				return;
			}
			_tmp[0] = 0xcd;
			BinaryPrimitives.WriteUInt16BigEndian(new System.Span<byte>(_tmp, 1, 2), x);
			_strm.Write(_tmp, 0, 3);
		}

		public void Write(uint x)
		{
			if (x < 0x10000)
			{
				Write((ushort)x);
				return;
			}
			_tmp[0] = 0xce;
			BinaryPrimitives.WriteUInt32BigEndian(new System.Span<byte>(_tmp, 1, 4), x);
			_strm.Write(_tmp, 0, 5);
		}

		public void Write(ulong x)
		{
			if (x < 0x100000000)
			{
				Write((uint)x);
				return;
			}
			_tmp[0] = 0xcf;
			BinaryPrimitives.WriteUInt64BigEndian(new System.Span<byte>(_tmp, 1, 8), x);
			_strm.Write(_tmp, 0, 9);
		}

		public void Write(sbyte x)
		{
			if (x >= -32 && x <= -1)
			{
				_strm.WriteByte((byte)(0xe0 | (x & 0x1f)));
			}
			else if (x >= 0)
			{
				_strm.WriteByte((byte)x);
			}
			else
			{
				_tmp[0] = 0xd0;
				_tmp[1] = (byte)x;
				_strm.Write(_tmp, 0, 2);
			}
		}

		public void Write(short x)
		{
			if (x >= sbyte.MinValue && x <= sbyte.MaxValue)
			{
				Write((sbyte)x);
				return;
			}
			_tmp[0] = 0xd1;
			BinaryPrimitives.WriteInt16BigEndian(new System.Span<byte>(_tmp, 1, 2), x);
			_strm.Write(_tmp, 0, 3);
		}

		public void Write(int x)
		{
			if (x >= short.MinValue && x <= short.MaxValue)
			{
				Write((short)x);
				return;
			}
			_tmp[0] = 0xd2;
			BinaryPrimitives.WriteInt32BigEndian(new System.Span<byte>(_tmp, 1, 4), x);
			_strm.Write(_tmp, 0, 5);
		}

		public void Write(long x)
		{
			if (x >= int.MinValue && x <= int.MaxValue)
			{
				Write((int)x);
				return;
			}
			_tmp[0] = 0xd3;
			BinaryPrimitives.WriteInt64BigEndian(new System.Span<byte>(_tmp, 1, 8), x);
			_strm.Write(_tmp, 0, 9);
		}

		public void Write(bool x)
		{
			_strm.WriteByte(x ? (byte)TypePrefixes.True : (byte)TypePrefixes.False);
		}

		public void Write(float x)
		{
			_tmp[0] = 0xca;
			BinaryPrimitives.WriteSingleBigEndian(new System.Span<byte>(_tmp, 1, 4), x);
			_strm.Write(_tmp, 0, 5);
		}

		public void Write(double x)
		{
			_tmp[0] = 0xcb;
			BinaryPrimitives.WriteDoubleBigEndian(new System.Span<byte>(_tmp, 1, 8), x);
			_strm.Write(_tmp, 0, 9);
		}

		public void WriteNil()
		{
			_strm.WriteByte((byte)TypePrefixes.Nil);
		}

		public void WriteArrayHeader(int N)
		{
			WriteHeader(N, (byte)TypePrefixes.FixArray, (byte)TypePrefixes.Array16, (byte)TypePrefixes.Array32);
		}

		public void WriteMapHeader(int N)
		{
			WriteHeader(N, (byte)TypePrefixes.FixMap, (byte)TypePrefixes.Map16, (byte)TypePrefixes.Map32);
		}

		void WriteHeader(int N, byte fix, byte prefix16, byte prefix32)
		{
			if (N < 16)
			{
				_strm.WriteByte((byte)(fix | N));
			}
			else if (N < 0x10000)
			{
				_tmp[0] = prefix16;
				BinaryPrimitives.WriteUInt16BigEndian(new System.Span<byte>(_tmp, 1, 2), (ushort)N);
				_strm.Write(_tmp, 0, 3);
			}
			else
			{
				_tmp[0] = prefix32;
				BinaryPrimitives.WriteUInt32BigEndian(new System.Span<byte>(_tmp, 1, 4), (uint)N);
				_strm.Write(_tmp, 0, 5);
			}
		}
	}
}
