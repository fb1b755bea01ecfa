// Stand-in for msgpack-unity's ObjectPacker: packs an object as a MessagePack map of its public instance
// fields by name (properties and [NonSerialized] fields are left out), and unpacks such a map into a new
// object of the asked type (keys without a field are skipped; fields without a key keep their default).
// Numbers, strings, arrays, lists, dictionaries and enums are written by the MessagePack package.
using System;
using System.Collections.Generic;
using System.Reflection;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;

namespace MsgPack
{
	public class ObjectPacker
	{
		static readonly MessagePackSerializerOptions Options = MessagePackSerializerOptions.Standard.WithResolver(
			CompositeResolver.Create(
				BuiltinResolver.Instance,
				DynamicEnumResolver.Instance,
				DynamicGenericResolver.Instance,
				PrimitiveObjectResolver.Instance,
				PublicFieldsResolver.Instance));

		public byte[] Pack(object o)
		{
			return MessagePackSerializer.Serialize((o != null) ? o.GetType() : typeof(object), o, Options);
		}

		public T Unpack<T>(byte[] buf)
		{
			return MessagePackSerializer.Deserialize<T>(buf, Options);
		}

		sealed class PublicFieldsResolver : IFormatterResolver
		{
			public static readonly PublicFieldsResolver Instance = new PublicFieldsResolver();

			public IMessagePackFormatter<T> GetFormatter<T>()
			{
				return Cache<T>.Formatter;
			}

			static class Cache<T>
			{
				public static readonly IMessagePackFormatter<T> Formatter = Make();

				static IMessagePackFormatter<T> Make()
				{
					Type t = typeof(T);
					if (t.IsAbstract || t.IsInterface || t.IsPrimitive || t.IsPointer || t == typeof(string))
					{
						return null;
					}
					return new PublicFieldsFormatter<T>();
				}
			}
		}

		sealed class PublicFieldsFormatter<T> : IMessagePackFormatter<T>
		{
			readonly List<FieldInfo> fields = new List<FieldInfo>();
			readonly Dictionary<string, FieldInfo> byName = new Dictionary<string, FieldInfo>();

			public PublicFieldsFormatter()
			{
				foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					if (Attribute.IsDefined(f, typeof(NonSerializedAttribute)))
					{
						continue;
					}
					fields.Add(f);
					byName[f.Name] = f;
				}
			}

			public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options)
			{
				if (value == null)
				{
					writer.WriteNil();
					return;
				}
				object boxed = value;
				writer.WriteMapHeader(fields.Count);
				foreach (FieldInfo f in fields)
				{
					writer.Write(f.Name);
					MessagePackSerializer.Serialize(f.FieldType, ref writer, f.GetValue(boxed), options);
				}
			}

			public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
			{
				if (reader.TryReadNil())
				{
					return default(T);
				}
				object boxed = Activator.CreateInstance(typeof(T), true);
				int count = reader.ReadMapHeader();
				for (int i = 0; i < count; i++)
				{
					FieldInfo f = null;
					if (reader.NextMessagePackType == MessagePackType.String)
					{
						byName.TryGetValue(reader.ReadString(), out f);
					}
					else
					{
						reader.Skip();
					}
					if (f != null)
					{
						f.SetValue(boxed, MessagePackSerializer.Deserialize(f.FieldType, ref reader, options));
					}
					else
					{
						reader.Skip();
					}
				}
				return (T)boxed;
			}
		}
	}
}
