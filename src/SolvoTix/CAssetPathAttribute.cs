using System;

namespace SolvoTix
{
	/// <summary>
	/// The Resources path a CScriptableSingleton is loaded from.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CAssetPathAttribute : Attribute
	{
		public string Path { get; private set; }

		public CAssetPathAttribute(string path)
		{
			Path = path;
		}
	}
}
