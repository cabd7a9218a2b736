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

		public LoadMode Mode { get; private set; }

		public void InitSoundManager(LoadMode mode)
		{
			Mode = mode;
			AudioListener.volume = TELRELOR.Utils.GetBoolPref("settings_sounds", true) ? 1 : 0;
		}
	}
}
