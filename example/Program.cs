using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The start: does Unity's part. Starts the game server's stand-in on this machine, registers the scenes and
	/// prefabs, loads the first scene and runs the player loop, reading typed commands on standard input.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			using (Scenes.Start())
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					if (!Command(line.Trim(), Console.Out))
					{
						break;
					}
				}
			}
			return 0;
		}

		/// <summary>Runs one typed command; false for quit.</summary>
		public static bool Command(string line, System.IO.TextWriter output)
		{
			string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return true;
			}
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "quit":
					return false;
				case "wait":
					EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
					break;
				case "click":
					output.WriteLine(Click(arg) ? "clicked " + arg : "no active button " + arg);
					EngineHost.Frame();
					break;
				case "server":
					// The server stand-in stops (its connections drop) or listens again on its ports.
					if (arg == "stop")
					{
						Scenes.Server.Stop();
					}
					else if (arg == "start")
					{
						Scenes.Server.Start(Scenes.Server.Port, Scenes.Server.HttpPort);
					}
					output.WriteLine("server " + arg);
					break;
				case "screen":
					foreach (string shown in Screen())
					{
						output.WriteLine(shown);
					}
					break;
				default:
					output.WriteLine("commands: click NAME, wait SECONDS, screen, quit");
					break;
			}
			return true;
		}

		/// <summary>Clicks the tk2dUIItem of the active object named NAME (or PARENT/NAME).</summary>
		public static bool Click(string path)
		{
			foreach (tk2dUIItem item in UnityEngine.Object.FindObjectsOfType<tk2dUIItem>())
			{
				if (PathOf(item.transform).EndsWith("/" + path) || PathOf(item.transform) == path)
				{
					try
					{
						if (item.SimulateClick())
						{
							return true;
						}
					}
					catch (Exception e)
					{
						// As the engine does, a handler's exception is logged and the game goes on.
						Debug.LogException(e);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>What the renderer would show: each active text mesh as path: text, each active sprite's name.</summary>
		public static List<string> Screen()
		{
			var shown = new List<string>();
			foreach (tk2dTextMesh text in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
			{
				if (text.enabled)
				{
					shown.Add(PathOf(text.transform) + ": " + text.text);
				}
			}
			foreach (tk2dBaseSprite sprite in UnityEngine.Object.FindObjectsOfType<tk2dBaseSprite>())
			{
				if (sprite.enabled)
				{
					shown.Add(PathOf(sprite.transform) + " [" + sprite.CurrentSprite.name + "]");
				}
			}
			return shown;
		}

		public static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}
	}
}
