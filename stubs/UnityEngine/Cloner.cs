// Stand-in for the game engine (UnityEngine): Instantiate. It copies an object with its children and
// components; references to objects inside the original point into the copy, as the engine's copy does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly stubs = typeof(Cloner).Assembly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			// Anything but a GameObject or Component, such as a Material, is returned itself
			// rather than copied, whereas Unity's Instantiate returns a new copy.
			if (!(original is GameObject) && !(original is Component))
				return original;
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component from, Component to)>();
			bool asset = Engine.MakingAsset;
			GameObject root = CloneTree(src, null, map, pairs, asset);
			foreach (var p in pairs) CopyFields(p.from, p.to, map);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = rotation ?? src.transform.rotation;
			root.transform.localScale = src.transform.localScale;
			foreach (var p in pairs) Engine.ComponentAdded(p.to);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map,
			List<(Component, Component)> pairs, bool asset)
		{
			GameObject go = new GameObject(src.name, asset);
			go.activeSelfFlag = src.activeSelfFlag;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			Transform t = go.transform;
			map[src.transform] = t;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AddComponentInternal(copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (Transform child in src.transform.children.ToArray())
				if (!child.destroyed) CloneTree(child.gameObject, t, map, pairs, asset);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			for (Type k = from.GetType(); k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f, k)) continue;
					if (TryCopy(f.GetValue(from), f.FieldType, map, k.Assembly == stubs, 0, out object v)) f.SetValue(to, v);
				}
		}

		/// <summary>The engine copies public and [SerializeField] fields of scripts; its own components keep all their state.</summary>
		static bool Serialized(FieldInfo f, Type owner)
		{
			if (f.IsInitOnly || f.IsLiteral) return false;
			if (owner.Assembly == stubs) return true;
			if (f.IsNotSerialized) return false;
			return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
		}

		static bool TryCopy(object value, Type type, Dictionary<object, object> map, bool keepAll, int depth, out object result)
		{
			result = value;
			// A null field stays null, while after Unity's copy a null field of a Serializable
			// class, array or List type holds a new empty value instead.
			if (value == null) return true;
			if (value is Object u) { result = map.TryGetValue(u, out object m) ? m : u; return true; }
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return true;
			if (depth > 7) return keepAll;
			if (value is Array arr)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					if (TryCopy(arr.GetValue(i), t.GetElementType(), map, keepAll, depth + 1, out object e)) copy.SetValue(e, i);
				result = copy;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					if (TryCopy(item, t.GetGenericArguments()[0], map, keepAll, depth + 1, out object e)) list.Add(e);
				result = list;
				return true;
			}
			if (t.IsSerializable && !(value is Delegate) && !(value is IDictionary) && !(value is ICollection))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
					foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (TryCopy(f.GetValue(value), f.FieldType, map, keepAll, depth + 1, out object e)) f.SetValue(copy, e);
				result = copy;
				return true;
			}
			return keepAll;
		}
	}
}
