// Stand-in for Unity's Resources. There are no asset files: the host registers each asset under its name
// (Resources.Register) and Load returns it, or null for a name nobody registered, as Unity does for a
// missing asset. A registered GameObject (or a component's GameObject) becomes a prefab
// (EngineHost.MakePrefab). Load<T> of a component type on a prefab returns that component.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

		public static void Register(string name, Object asset)
		{
			s_Assets[name] = asset;
			GameObject go = asset as GameObject;
			if ((object)go == null && asset is Component) go = ((Component)asset).gameObject;
			if ((object)go != null) EngineHost.MakePrefab(go);
		}

		public static Object Load(string path)
		{
			Object asset;
			return s_Assets.TryGetValue(path, out asset) && asset ? asset : null;
		}

		public static T Load<T>(string path) where T : Object
		{
			Object asset = Load(path);
			if (asset is T) return (T)asset;
			GameObject go = asset as GameObject;
			if ((object)go == null && asset is Component) go = ((Component)asset).gameObject;
			if ((object)go == null) return null;
			if (typeof(T) == typeof(GameObject)) return (T)(Object)go;
			return go.GetComponent<T>();
		}

		internal static void ResetState()
		{
			s_Assets.Clear();
		}
	}
}
