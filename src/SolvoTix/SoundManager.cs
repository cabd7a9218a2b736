using UnityEngine;

namespace SolvoTix
{
	/// <summary>
	/// Applies the sounds setting to the listener for the part of the game being loaded.
	/// </summary>
	[CSingleton(true)]
	public class SoundManager : CSingleton<SoundManager>
	{
		public enum LoadMode
		{
			home,
			game
		}

		public void InitSoundManager(LoadMode mode)
		{
			AudioListener.volume = TELRELOR.Utils.GetBoolPref("settings_sounds", true) ? 1 : 0;
		}
	}
}
