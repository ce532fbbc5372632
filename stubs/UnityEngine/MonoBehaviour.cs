// Stand-in for Unity's MonoBehaviour: the base of the game's scripts. The player loop (EngineHost) calls
// the messages Awake, Start, Update and LateUpdate, found by name as Unity does: any access (private,
// `new`), no parameters, the most-derived declaration only. No other messages, no coroutines, no Invoke.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly string[] s_MessageNames = { "Awake", "Start", "Update", "LateUpdate" };
		static readonly Dictionary<Type, MethodInfo[]> s_Messages = new Dictionary<Type, MethodInfo[]>();

		// Gives the component delegates for the messages its class declares.
		internal static void BindMessages(MonoBehaviour mb)
		{
			MethodInfo[] methods = FindMessages(mb.GetType());
			mb.m_Awake = Bind(mb, methods[0]);
			mb.m_Start = Bind(mb, methods[1]);
			mb.m_Update = Bind(mb, methods[2]);
			mb.m_LateUpdate = Bind(mb, methods[3]);
		}

		static Action Bind(MonoBehaviour mb, MethodInfo method)
		{
			return method == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), mb, method);
		}

		static MethodInfo[] FindMessages(Type type)
		{
			MethodInfo[] methods;
			if (s_Messages.TryGetValue(type, out methods)) return methods;
			methods = new MethodInfo[s_MessageNames.Length];
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (int i = 0; i < s_MessageNames.Length; i++)
			{
				for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo m = t.GetMethod(s_MessageNames[i], flags, null, Type.EmptyTypes, null);
					if (m != null && m.ReturnType == typeof(void) && !m.IsGenericMethodDefinition)
					{
						methods[i] = m;
						break;
					}
				}
			}
			s_Messages[type] = methods;
			return methods;
		}
	}
}
