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
				case "tap":
				case "drag":
					float[] p = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
					Touch(new Vector2(p[0], p[1]), p.Length > 3 ? new Vector2(p[2], p[3]) : new Vector2(p[0], p[1]), p.Length > 3 ? 10 : 0);
					output.WriteLine((words[0] == "tap" ? "tapped " : "dragged ") + arg);
					break;
				case "hold":
					string[] held = arg.Split(' ');
					output.WriteLine(Hold(held[0], float.Parse(held[1], CultureInfo.InvariantCulture)) ? "held " + arg : "no active button " + held[0]);
					break;
				case "where":
					Transform found = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => Named(t, arg));
					output.WriteLine(found == null ? "no active object " + arg : arg + " at " + ScreenPoint(found).x.ToString("0", CultureInfo.InvariantCulture) + " " + ScreenPoint(found).y.ToString("0", CultureInfo.InvariantCulture));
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
					output.WriteLine("commands: click NAME, tap X Y, drag X1 Y1 X2 Y2, hold NAME SECONDS, where NAME, wait SECONDS, server stop|start, screen, quit");
					break;
			}
			return true;
		}

		/// <summary>Clicks the tk2dUIItem of the active object named NAME (or PARENT/NAME).</summary>
		public static bool Click(string path)
		{
			foreach (tk2dUIItem item in UnityEngine.Object.FindObjectsOfType<tk2dUIItem>())
			{
				if (Named(item.transform, path) && Handled(item.SimulateClick))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>A finger down at a screen point for a frame, moved to another over the given frames, lifted there the frame after.</summary>
		public static void Touch(Vector2 from, Vector2 to, int frames)
		{
			Input.SetTouch(from, true);
			EngineHost.Frame();
			for (int i = 1; i <= frames; i++)
			{
				Input.SetTouch(Vector3.Lerp(from, to, (float)i / frames), true);
				EngineHost.Frame();
			}
			Input.SetTouch(to, false);
			EngineHost.Frame();
			Input.touches = new Touch[0];
		}

		/// <summary>Presses the tk2dUIItem of the active object named NAME with a finger on its screen point, holds it for that many seconds of frames, then releases it.</summary>
		public static bool Hold(string path, float seconds)
		{
			foreach (tk2dUIItem item in UnityEngine.Object.FindObjectsOfType<tk2dUIItem>())
			{
				if (Named(item.transform, path) && Handled(item.SimulateDown))
				{
					Vector2 point = ScreenPoint(item.transform);
					float end = Time.time + seconds;
					do
					{
						Input.SetTouch(point, true);
						EngineHost.Frame();
					}
					while (Time.time < end - EngineHost.FrameTime / 2);
					Handled(() => { item.SimulateUp(); return true; });
					Input.SetTouch(point, false);
					EngineHost.Frame();
					Input.touches = new Touch[0];
					return true;
				}
			}
			return false;
		}

		/// <summary>Where the camera that draws the object shows it on the screen.</summary>
		public static Vector2 ScreenPoint(Transform t)
		{
			Camera view = UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && (c.cullingMask & (1 << t.gameObject.layer)) != 0) ?? Camera.main;
			return view.WorldToScreenPoint(t.position);
		}

		// As the engine does, a handler's exception is logged and the game goes on.
		static bool Handled(Func<bool> press)
		{
			try
			{
				return press();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return true;
			}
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
					// A clipped sprite (a progress bar) shows the part of its width that is drawn.
					shown.Add(PathOf(sprite.transform) + " [" + sprite.CurrentSprite.name + "]" + (sprite is tk2dClippedSprite ? " " + ((tk2dClippedSprite)sprite).ClipRect.width.ToString("0.00", CultureInfo.InvariantCulture) : ""));
				}
			}
			return shown;
		}

		/// <summary>The object is named NAME, or stands at the end of the path PARENT/NAME.</summary>
		static bool Named(Transform t, string path)
		{
			return PathOf(t).EndsWith("/" + path) || PathOf(t) == path;
		}

		public static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}
	}
}
