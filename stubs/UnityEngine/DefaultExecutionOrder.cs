// Stand-in for Unity's DefaultExecutionOrder: components of a class with a lower order run first in each
// phase of EngineHost.RunFrame (default 0).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public class DefaultExecutionOrder : Attribute
	{
		public DefaultExecutionOrder(int order)
		{
			this.order = order;
		}

		public int order { get; private set; }
	}
}
