using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	/// <summary>Tests that run the engine share its one player loop, so they run one at a time.</summary>
	[CollectionDefinition("engine")]
	public class EngineCollection
	{
	}

	/// <summary>The program as example/ starts it, on a fresh prefs folder and a free port.</summary>
	public sealed class Game : IDisposable
	{
		readonly IDisposable session;

		public Game(string dataFolder = null)
		{
			DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "telrelor-test-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("TELRELOR_DATA", DataFolder);
			session = Scenes.Start(true);
		}

		public string DataFolder { get; private set; }

		/// <summary>A fresh prefs folder holding these prefs (key, value, key, value ...), as earlier runs left them.</summary>
		public static string Prefs(params string[] prefs)
		{
			string folder = Path.Combine(Path.GetTempPath(), "telrelor-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "playerprefs.xml"), "<prefs>" + string.Concat(Enumerable.Range(0, prefs.Length / 2)
				.Select(i => "<pref key=\"" + prefs[2 * i] + "\">" + prefs[2 * i + 1] + "</pref>")) + "</prefs>");
			return folder;
		}

		public GameServer.Server Server
		{
			get { return Scenes.Server; }
		}

		public void Run(float seconds)
		{
			EngineHost.Run(seconds);
		}

		public bool RunUntil(Func<bool> condition, float seconds = 30f)
		{
			return EngineHost.RunUntil(condition, seconds);
		}

		public bool Click(string name)
		{
			bool clicked = Program.Click(name);
			EngineHost.Frame();
			return clicked;
		}

		/// <summary>Runs a typed command (tap, drag, hold, where ...) as example/ reads it; what it printed.</summary>
		public string Command(string line)
		{
			var output = new StringWriter();
			Program.Command(line, output);
			return output.ToString().Trim();
		}

		/// <summary>The text of the active text mesh whose path ends with the given one, or null.</summary>
		public string Text(string path)
		{
			return Program.Screen().Where(l => l.Contains(": ")).Select(l => l.Split(new[] { ": " }, 2, StringSplitOptions.None))
				.Where(p => p[0] == path || p[0].EndsWith("/" + path)).Select(p => p[1]).FirstOrDefault();
		}

		public T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		public void Dispose()
		{
			session.Dispose();
		}
	}
}
