// Stand-in for Unity's UnityEngine.Object: the base of every engine object. It keeps a writable name,
// Unity's null rules (a destroyed object == null, `if (obj)`), Instantiate (a deep copy of a GameObject
// with its children and components), Destroy (at the end of the frame), DontDestroyOnLoad and
// FindObjectsOfType. It has no instance IDs, HideFlags or native side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;

		// Creation order, used to order components within an execution order.
		internal int m_Id;
		internal bool m_Destroyed;
		string m_Name = "";

		public Object()
		{
			m_Id = ++s_NextId;
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_Name;
		}

		internal virtual void SetName(string value)
		{
			m_Name = value;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null;
			bool bNull = (object)b == null;
			if (aNull && bNull) return true;
			if (bNull) return a.m_Destroyed;
			if (aNull) return b.m_Destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return (object)o != null && !o.m_Destroyed;
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return m_Id;
		}

		public override string ToString()
		{
			return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, false, default(Vector3), default(Quaternion));
		}

		// An all-zero quaternion (new Quaternion(), default(Quaternion)) counts as no rotation.
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, true, position, rotation);
		}

		// Takes effect at the end of the frame (see EngineHost); a GameObject takes its children with it.
		public static void Destroy(Object obj)
		{
			if (!obj) return;
			EngineHost.QueueDestroy(obj);
		}

		// Keeps the object's whole hierarchy (from its root) across SceneManager.LoadScene.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if (!go) return;
			go.transform.root.gameObject.m_KeepOnLoad = true;
		}

		// Components (or GameObjects) of active objects in the loaded scene, in creation order.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in EngineHost.s_Objects)
			{
				if (go.m_Destroyed || !go.m_InScene || !go.activeInHierarchy) continue;
				if (go is T) found.Add((T)(object)go);
				foreach (Component c in go.m_Components)
				{
					if (!c.m_Destroyed && c is T) found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] found = FindObjectsOfType<T>();
			return found.Length > 0 ? found[0] : null;
		}

		// ---- Instantiate ----

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");

			GameObject srcRoot = original as GameObject;
			if ((object)srcRoot == null && original is Component) srcRoot = ((Component)original).gameObject;
			if ((object)srcRoot == null)
			{
				// A plain asset (material, sprite...): a shallow copy.
				Object copy = (Object)original.MemberwiseClone();
				copy.m_Id = ++s_NextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> sources = new List<GameObject>();
			List<GameObject> clones = new List<GameObject>();

			// 1. The objects, their transforms and empty components, in depth-first order.
			CloneShell(srcRoot, null, map, sources, clones);
			GameObject root = clones[0];
			root.name = srcRoot.name + "(Clone)";

			// 2. Every field of every component, with references into the hierarchy pointed at the copies.
			for (int i = 0; i < sources.Count; i++)
			{
				List<Component> src = sources[i].m_Components;
				List<Component> dst = clones[i].m_Components;
				for (int j = 1; j < src.Count; j++)
				{
					if (src[j] is Behaviour) ((Behaviour)dst[j]).m_Enabled = ((Behaviour)src[j]).m_Enabled;
					foreach (FieldInfo f in ComponentFields(src[j].GetType()))
					{
						f.SetValue(dst[j], CopyValue(f.GetValue(src[j]), map));
					}
				}
			}

			// 3. The root keeps the source's world placement unless one is given.
			Transform rt = root.m_Transform;
			Transform st = srcRoot.m_Transform;
			rt.m_LocalPosition = place ? position : st.position;
			if (place)
				rt.m_LocalRotation = (rotation.x == 0 && rotation.y == 0 && rotation.z == 0 && rotation.w == 0) ? Transform.Identity() : rotation;
			else
				rt.m_LocalRotation = st.rotation;
			rt.m_LocalScale = st.m_LocalScale;

			// 4. Awake on the copies that are active, in the same order.
			foreach (GameObject go in clones)
			{
				if (!go.m_Destroyed && go.activeInHierarchy) EngineHost.AwakeObject(go);
			}

			return (Object)map[original];
		}

		static void CloneShell(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> sources, List<GameObject> clones)
		{
			GameObject go = new GameObject(src.name);
			go.m_Tag = src.m_Tag;
			go.m_Layer = src.m_Layer;
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			sources.Add(src);
			clones.Add(go);

			Transform t = go.m_Transform;
			Transform s = src.m_Transform;
			t.m_LocalPosition = s.m_LocalPosition;
			t.m_LocalRotation = s.m_LocalRotation;
			t.m_LocalScale = s.m_LocalScale;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}

			for (int j = 1; j < src.m_Components.Count; j++)
			{
				Component c = (Component)Activator.CreateInstance(src.m_Components[j].GetType(), true);
				go.Attach(c, false);
				map[src.m_Components[j]] = c;
			}

			foreach (Transform child in s.m_Children)
			{
				if (!child.m_Destroyed) CloneShell(child.m_GameObject, t, map, sources, clones);
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string) return v;

			object done;
			if (map.TryGetValue(v, out done)) return done;

			if (v is Object) return v;

			Type type = v.GetType();
			if (type.IsValueType)
			{
				if (IsPlain(type) || IsSystemType(type)) return v;
				object box = RuntimeHelpers.GetUninitializedObject(type);
				foreach (FieldInfo f in AllFields(type)) f.SetValue(box, CopyValue(f.GetValue(v), map));
				return box;
			}

			Array array = v as Array;
			if (array != null)
			{
				if (array.Rank != 1) return array.Clone();
				Type elem = type.GetElementType();
				Array copy = Array.CreateInstance(elem, array.Length);
				map[v] = copy;
				if (IsPlain(elem))
					Array.Copy(array, copy, array.Length);
				else
					for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}

			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)v;
				IList copy = (IList)Activator.CreateInstance(type, list.Count);
				map[v] = copy;
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}

			if (type.IsDefined(typeof(SerializableAttribute), false) && !IsSystemType(type) && !typeof(Delegate).IsAssignableFrom(type))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[v] = copy;
				foreach (FieldInfo f in AllFields(type)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
				return copy;
			}

			return v;
		}

		static bool IsSystemType(Type type)
		{
			return type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System."));
		}

		static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();

		// A type whose values hold no references to remap (numbers, enums, strings, structs of those).
		static bool IsPlain(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
			if (!type.IsValueType) return false;
			bool plain;
			if (s_Plain.TryGetValue(type, out plain)) return plain;
			s_Plain[type] = true;
			plain = true;
			foreach (FieldInfo f in AllFields(type))
			{
				if (!IsPlain(f.FieldType)) { plain = false; break; }
			}
			s_Plain[type] = plain;
			return plain;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_AllFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> s_ComponentFields = new Dictionary<Type, FieldInfo[]>();

		const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static FieldInfo[] AllFields(Type type)
		{
			FieldInfo[] fields;
			if (!s_AllFields.TryGetValue(type, out fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
					list.AddRange(t.GetFields(DeclaredInstance));
				fields = list.ToArray();
				s_AllFields[type] = fields;
			}
			return fields;
		}

		// The fields of a component class chain, less the engine's own bookkeeping in Object, Component,
		// Behaviour and MonoBehaviour.
		static FieldInfo[] ComponentFields(Type type)
		{
			FieldInfo[] fields;
			if (!s_ComponentFields.TryGetValue(type, out fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					list.AddRange(t.GetFields(DeclaredInstance));
				fields = list.ToArray();
				s_ComponentFields[type] = fields;
			}
			return fields;
		}
	}
}
