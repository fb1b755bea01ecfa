// Stand-in for the Unity engine: what the engine's serializer does for scripts (not Unity API).
// AddComponent: serialized fields (public ones not [NonSerialized], or [SerializeField]) that are null get Unity's
// defaults: "" for strings, empty arrays and lists, a new instance of a [Serializable] class.
// Instantiate: a copy of the game object tree; each component is a new instance whose serialized fields (and
// auto-property backing fields) are copied from the original (arrays, lists and [Serializable] objects copied,
// references to objects inside the copied tree pointed to the copies); other fields keep their initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

// NotSerialized / Serializable are read as the marks Unity's serializer goes by.
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	internal static class Serialization
	{
		const int MaxDepth = 7;

		sealed class FieldSpec
		{
			public FieldInfo Field;
			public bool Serialized;
		}

		static readonly Dictionary<Type, FieldSpec[]> s_Fields = new Dictionary<Type, FieldSpec[]>();

		static FieldSpec[] Fields(Type type)
		{
			FieldSpec[] specs;
			if (s_Fields.TryGetValue(type, out specs)) return specs;
			List<FieldSpec> list = new List<FieldSpec>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					bool marked = f.IsPublic ? (f.Attributes & FieldAttributes.NotSerialized) == 0 : f.IsDefined(typeof(SerializeField), false);
					if (marked && IsSerializable(f.FieldType))
					{
						list.Add(new FieldSpec { Field = f, Serialized = true });
					}
					else if (f.Name.EndsWith(">k__BackingField", StringComparison.Ordinal))
					{
						list.Add(new FieldSpec { Field = f, Serialized = false });
					}
				}
			}
			specs = list.ToArray();
			s_Fields[type] = specs;
			return specs;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsSerializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			if (IsList(t)) return IsSerializableElement(t.GetGenericArguments()[0]);
			return IsSerializableElement(t);
		}

		static bool IsSerializableElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return (t.Attributes & TypeAttributes.Serializable) != 0 && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && IsSerializableElement(t);
		}

		static object NewInstance(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		// ---- AddComponent defaults ----

		internal static void ApplyDefaults(object target) { ApplyDefaults(target, 0); }

		static void ApplyDefaults(object target, int depth)
		{
			foreach (FieldSpec spec in Fields(target.GetType()))
			{
				if (!spec.Serialized) continue;
				FieldInfo f = spec.Field;
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (value != null)
				{
					if (IsSerializableClass(t) && depth < MaxDepth) ApplyDefaults(value, depth + 1);
					continue;
				}
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
				else if (IsSerializableClass(t) && depth < MaxDepth)
				{
					object inner = NewInstance(t);
					ApplyDefaults(inner, depth + 1);
					f.SetValue(target, inner);
				}
			}
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || !original.IsNativeAlive)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if (source == null && original is Component) source = ((Component)original).gameObject;
			if (source == null)
			{
				Object copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				CopyFields(pair.Key, pair.Value, map, 0);
			}
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				MonoBehaviour mb = pair.Value as MonoBehaviour;
				if (mb != null) Engine.AddBehaviour(mb);
			}
			if (placed)
			{
				root.transform.localPosition = position;
				root.transform.localRotation = rotation;
			}
			if (root.activeInHierarchy)
			{
				foreach (GameObject go in Engine.Subtree(root))
				{
					if (go.IsNativeAlive && go.activeInHierarchy) Engine.Activated(go);
				}
			}
			Object result;
			map.TryGetValue(original, out result);
			return result;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.m_ActiveSelf = source.m_ActiveSelf;
			map[source] = copy;
			Transform st = source.transform;
			Transform ct = copy.transform;
			map[st] = ct;
			if (parent != null)
			{
				ct.m_Parent = parent;
				parent.m_Children.Add(ct);
			}
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_GameObject = copy;
				copy.m_Components.Add(cc);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)cc).m_Enabled = b.m_Enabled;
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in st.m_Children.ToArray())
			{
				CopyTree(child.gameObject, ct, map, pairs);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldSpec spec in Fields(from.GetType()))
			{
				object value = spec.Field.GetValue(from);
				spec.Field.SetValue(to, spec.Serialized ? CopyValue(value, map, depth) : MapReference(value, map));
			}
		}

		static object MapReference(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			return o != null && map.TryGetValue(o, out mapped) ? mapped : value;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null value stays null here, whereas Unity's serializer turns a null field of a
			// [Serializable] class into a new instance and a null array, list or string into an
			// empty one.
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Object) return MapReference(value, map);
			Type t = value.GetType();
			if (t.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), map, depth), i);
				return copy;
			}
			if (IsList(t))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth));
				return copy;
			}
			if (IsSerializableClass(t) && depth < MaxDepth)
			{
				// The copy takes the value's own runtime type, whereas Unity's serializer goes by
				// the field's declared type, so a subclass instance comes back as the base class
				// there.
				object copy = NewInstance(t);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}
	}
}
