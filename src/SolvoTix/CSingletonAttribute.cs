using System;

namespace SolvoTix
{
	/// <summary>
	/// True keeps the singleton across scene loads.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CSingletonAttribute : Attribute
	{
		public bool DontDestroy { get; private set; }

		public CSingletonAttribute(bool dontDestroy)
		{
			DontDestroy = dontDestroy;
		}
	}
}
