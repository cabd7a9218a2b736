using UnityEngine;

namespace SolvoTix
{
	/// <summary>
	/// Debug switches; both are off unless the asset sets them.
	/// </summary>
	[CAssetPath("ConfigDebug")]
	public class ConfigDebug : CScriptableSingleton<ConfigDebug>
	{
		public bool debugMode;
		public bool casinosAndMachinesUnlocked;
	}
}
