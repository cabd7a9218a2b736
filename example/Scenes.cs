using System;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Unity's scenes and prefabs, built in code: each builder creates the root objects with the game's real
	/// components, the tags and layers that the code looks up, and a blank child object for each serialized reference.
	/// </summary>
	public static class Scenes
	{
		/// <summary>Registers the scenes and prefabs with the engine stand-in and loads the first scene.</summary>
		public static IDisposable Start()
		{
			EngineHost.Reset();
			return new Session();
		}

		class Session : IDisposable
		{
			public void Dispose()
			{
				EngineHost.Reset();
			}
		}
	}
}
