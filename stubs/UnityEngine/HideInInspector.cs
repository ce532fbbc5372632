// Stand-in for Unity's HideInInspector: hides a field in the editor; no effect here (Instantiate copies
// such fields like any other).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class HideInInspector : Attribute
	{
	}
}
