/*
 * Converts between MessagePack data and plain boxed .NET values. On the way out it handles null,
 * the listed primitive types, dictionaries and arrays; on the way in it returns null, numbers,
 * booleans, byte arrays, object arrays and object-keyed dictionaries. Each public Pack overload
 * ends in a private recursive Pack that writes through a MsgPackWriter. Each public Unpack
 * overload ends in a private recursive Unpack that reads one value per MsgPackReader.Read call.
 * Length prefixes read from the input are checked against the bytes left before any array or
 * dictionary is allocated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace MsgPack
{
    /// <summary>
    ///  Provides serializing/deserializing primitive types, Dictionary and Object[] basis functionality.
    /// </summary>
    public class BoxingPacker
    {
        static BoxingPacker()
        {
            KeyValuePairDefinitionType = typeof(KeyValuePair<,>).GetGenericTypeDefinition();
        }

        /// <summary>
        /// Open generic KeyValuePair&lt;,&gt; definition, set once by the static constructor; Pack
        /// compares an array's closed element type against it to decide whether to write the array
        /// as a map.
        /// </summary>
        private static Type KeyValuePairDefinitionType;


        /// <summary>
        ///  Serializes the value into the specified stream.
        /// </summary>
        /// <param name="strm"> The stream of serialize output destination. </param>
        /// <param name="o"> The value to be serialized. </param>
        public void Pack(Stream strm, object o)
        {
            MsgPackWriter writer = new MsgPackWriter(strm);
            Pack(writer, o);
        }

        /// <summary>
        ///  Serializes the value.
        /// </summary>
        /// <param name="o"> The value to be serialized. </param>
        /// <returns> Serialized byte array of the value. </returns>
        public byte[] Pack(object o)
        {
            using (MemoryStream msgpack = new MemoryStream())
            {
                Pack(msgpack, o);
                return msgpack.ToArray();
            }
        }

        /// <summary>
        /// Writes one value and recurses depth first for containers: a map or array header carries
        /// the element count, then each element (or each key then its value) follows in enumeration
        /// order, so a reader must consume them in that same order.
        /// </summary>
        private void Pack(MsgPackWriter writer, object o)
        {
            if (o == null)
            {
                writer.WriteNil();
                return;
            }

            Type type = o.GetType();

            if (type.IsPrimitive)
            {
                if (type.Equals(typeof(int)))
                {
                    writer.Write((int)o);
                }
                else if (type.Equals(typeof(uint)))
                {
                    writer.Write((uint)o);
                }
                else if (type.Equals(typeof(float)))
                {
                    writer.Write((float)o);
                }
                else if (type.Equals(typeof(double)))
                {
                    writer.Write((double)o);
                }
                else if (type.Equals(typeof(long)))
                {
                    writer.Write((long)o);
                }
                else if (type.Equals(typeof(ulong)))
                {
                    writer.Write((ulong)o);
                }
                else if (type.Equals(typeof(bool)))
                {
                    writer.Write((bool)o);
                }
                else if (type.Equals(typeof(byte)))
                {
                    writer.Write((byte)o);
                }
                else if (type.Equals(typeof(sbyte)))
                {
                    writer.Write((sbyte)o);
                }
                else if (type.Equals(typeof(short)))
                {
                    writer.Write((short)o);
                }
                else if (type.Equals(typeof(ushort)))
                {
                    writer.Write((ushort)o);
                }
                else
                {
                    // char, IntPtr and UIntPtr are primitive types too but have no branch above,
                    // so they end here.
                    throw new NotSupportedException();
                }

                return;
            }

            // Dictionaries are tested before arrays; any IDictionary, generic or not, becomes a
            // map whose header count is dict.Count.
            IDictionary dict = o as IDictionary;

            if (dict != null)
            {
                writer.WriteMapHeader(dict.Count);

                IDictionaryEnumerator e = dict.GetEnumerator();

                while (e.MoveNext())
                {
                    Pack(writer, e.Key);
                    Pack(writer, e.Value);
                }

                return;
            }

            if (type.IsArray)
            {
                Array a = (Array)o;
                Type elementType = type.GetElementType();

                // An array of KeyValuePair<K,V> of any K and V is written as a map rather than as
                // an array of pairs, e.g. two pairs give a map header of 2 followed by key1,
                // value1, key2, value2.
                if (elementType.IsGenericType && 
                    elementType.GetGenericTypeDefinition().Equals(KeyValuePairDefinitionType))
                {
                    // The pair type is only known at run time, so Key and Value are read through
                    // reflection on each element.
                    PropertyInfo pKey = elementType.GetProperty("Key");
                    PropertyInfo pValue = elementType.GetProperty("Value");

                    writer.WriteMapHeader(a.Length);

                    for (int i = 0; i < a.Length; i++)
                    {
                        object kvPair = a.GetValue(i);

                        Pack(writer, pKey.GetValue(kvPair, null));
                        Pack(writer, pValue.GetValue(kvPair, null));
                    }
                    return;
                }
                else
                {
                    // Every other array, byte[] included, goes element by element through Pack, so
                    // a byte[] is written as an array of integers rather than as a raw block.
                    writer.WriteArrayHeader(a.Length);

                    for (int i = 0; i < a.Length; i++)
                    {
                        Pack(writer, a.GetValue(i));
                    }
                    return;
                }
            }

            // Any other type (a string or an object) throws, as an unsupported primitive does.
            throw new NotSupportedException();
        }

        /// <summary>
        ///  Deserializes a value from the specified stream.
        /// </summary>
        /// <param name="strm"> The stream of deserialize input source. </param>
        /// <returns> Deserialized value. </returns>
        public object Unpack(Stream strm)
        {
            MsgPackReader reader = new MsgPackReader(strm);
            // On a seekable stream the bytes left after the current position bound every length
            // prefix; on a non-seekable one the bound is long.MaxValue, so only the int range
            // limits allocations.
            long remaining = strm.CanSeek ? strm.Length - strm.Position : long.MaxValue;
            return Unpack(reader, remaining);
        }

        /// <summary>
        ///  Deserializes a value from the specified byte array region.
        /// </summary>
        /// <param name="buf"> The byte array from which deserialize. </param>
        /// <param name="offset"> The offset of region which be deserialized. </param>
        /// <param name="size"> The size of region which be deserialized. </param>
        /// <returns> Deserialized value. </returns>
        public object Unpack(byte[] buf, int offset, int size)
        {
            // The MemoryStream covers only the given region, so reading stops at its end; an
            // offset or size outside buf throws from the constructor.
            using (MemoryStream strm = new MemoryStream(buf, offset, size))
            {
                return Unpack(strm);
            }
        }

        /// <summary>
        ///  Deserializes a value from specified byte array.
        /// </summary>
        /// <param name="buf"> The byte array from which deserialize. </param>
        /// <returns> Deserialized value. </returns>
        public object Unpack(byte[] buf)
        {
            return Unpack(buf, 0, buf.Length);
        }

        private object Unpack(MsgPackReader reader)
        {
            return Unpack(reader, long.MaxValue);
        }

        /// <summary>
        /// A length prefix must be non-negative and fit an int. With bytesPerItem as the minimum
        /// size of each item, it must also fit in remaining. Example: remaining 10 and a map of 6
        /// pairs gives 6 &gt; 10 / 2 = 5, so FormatException is thrown before the dictionary is
        /// created.
        /// </summary>
        private static int CheckedLength(long length, long remaining, long bytesPerItem)
        {
            if (length < 0 || length > int.MaxValue || length > remaining / bytesPerItem)
            {
                throw new System.FormatException();
            }
            return (int)length;
        }

        /// <summary>
        /// Reads one complete value, recursing into array elements and map entries. Nested calls
        /// receive the same remaining bound rather than one reduced by what was already read, so
        /// each container is capped against the whole input.
        /// </summary>
        private object Unpack(MsgPackReader reader, long remaining)
        {
            if (!reader.Read())
            {
                throw new System.FormatException();
            }

            switch (reader.Type)
            {
                case TypePrefixes.Nil:
                    {
                        return null;
                    }
                case TypePrefixes.Int8:
                case TypePrefixes.Int16:
                case TypePrefixes.Int32:
                case TypePrefixes.NegativeFixNum:
                case TypePrefixes.PositiveFixNum:
                    {
                        // Every signed form up to 32 bits and both fixnum forms come back as
                        // ValueSigned; only Int64 uses the 64-bit property, so the boxed type
                        // depends on the wire form, not on the numeric value.
                        return reader.ValueSigned;
                    }
                case TypePrefixes.Int64:
                    {
                        return reader.ValueSigned64;
                    }
                case TypePrefixes.UInt8:
                case TypePrefixes.UInt16:
                case TypePrefixes.UInt32:
                    {
                        return reader.ValueUnsigned;
                    }
                case TypePrefixes.UInt64:
                    {
                        return reader.ValueUnsigned64;
                    }
                case TypePrefixes.True:
                    {
                        return true;
                    }
                case TypePrefixes.False:
                    {
                        return false;
                    }
                case TypePrefixes.Float:
                    {
                        return reader.ValueFloat;
                    }
                case TypePrefixes.Double:
                    {
                        return reader.ValueDouble;
                    }
                case TypePrefixes.Raw16:
                case TypePrefixes.Raw32:
                case TypePrefixes.FixRaw:
                    {
                        // Raw data becomes a byte[] of exactly Length bytes, counted at one byte
                        // each against the bound; strings are not decoded here.
                        byte[] buf = new byte[CheckedLength((long)reader.Length, remaining, 1)];

                        reader.ReadValueRaw(buf, 0, buf.Length);

                        return buf;
                    }
                case TypePrefixes.Array16:
                case TypePrefixes.Array32:
                case TypePrefixes.FixArray:
                    {
                        // Each element needs at least one byte, hence a per-item size of 1;
                        // elements are filled in order by recursive calls.
                        object[] l = new object[CheckedLength((long)reader.Length, remaining, 1)];

                        for (int i = 0; i < l.Length; i++)
                        {
                            l[i] = Unpack(reader, remaining);
                        }

                        return l;
                    }
                case TypePrefixes.Map16:
                case TypePrefixes.Map32:
                case TypePrefixes.FixMap:
                    {
                        // A pair needs at least one key byte and one value byte, hence 2 per item;
                        // the checked count also pre-sizes the dictionary.
                        int count = CheckedLength((long)reader.Length, remaining, 2);
                        IDictionary<object, object> map = new Dictionary<object, object>(count);

                        for (int i = count; i-- > 0 ; )
                        {
                            object key = Unpack(reader, remaining);
                            object value = Unpack(reader, remaining);
                            // Dictionary.Add throws on a duplicate key or a null key, so such maps
                            // fail instead of overwriting.
                            map.Add(key, value);
                        }
                        
                        return map;
                    }
                default:
                    {
                        // Any prefix not listed above is rejected as malformed input.
                        throw new System.FormatException();
                    }
            }
        }
    }
}
