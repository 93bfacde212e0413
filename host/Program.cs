// The start: does the Unity player's part. Builds the scenes in code, runs frames in real time and
// applies typed commands from standard input, one a line, at the start of a frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Host
{
	// The game-server address given with --server (null: none given). The online phase points the
	// transports at it in one place: HostProgram.PointNetworkAtServer.
	public static string server;
	public static string dataDir;
	// --scene samples: the networking samples' scene (SamplesScene) in place of the game's.
	public static string scene;
}

public static class Program
{
	public static int Main(string[] args)
	{
		string data = "./userdata";
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--server") Host.server = args[++i];
			else if (args[i] == "--scene") Host.scene = args[++i];
		}
		HostProgram host = HostProgram.Start(data, Host.server, Host.scene);

		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		while (!StandInPlayer.quitRequested)
		{
			string cmd;
			if (lines.TryTake(out cmd))
			{
				if (cmd.Trim() == "quit") break;
				string shown = host.Run(cmd);
				if (shown.Length > 0) { Console.Out.Write(shown); Console.Out.Flush(); }
			}
			else if (lines.IsCompleted) break;
			else host.Frames(0);
		}
		host.Quit();
		return 0;
	}
}

public class HostProgram
{
	public const float FrameTime = 1f / 30f;
	public const double BusyMax = 2.0;
	readonly Stopwatch clock = Stopwatch.StartNew();
	double nextFrame;

	/// <summary>A fresh program on dataDir (created): engine reset, scene 0 (or the samples scene) loaded, frames run until idle.</summary>
	public static HostProgram Start(string dataDir, string server = null, string scene = null)
	{
		TNManager.Disconnect();	// the last program's link to the server goes with it
		PhotonNetwork.Disconnect();
		Statics.Restore();
		Directory.CreateDirectory(dataDir);
		Host.dataDir = Path.GetFullPath(dataDir);
		Host.server = server;
		Host.scene = scene;
		StandInPlayer.dataPath = Host.dataDir;
		StandInPlayer.Reset();
		Scenes.Forget();
		StandInPlayer.sceneBuilder = scene == "samples" ? SamplesScene.Build : Scenes.Build;
		HostProgram h = new HostProgram();
		StandInPlayer.LoadSceneNow(scene == "samples" ? SamplesScene.Level : 0);
		h.Frame();
		PointNetworkAtServer();
		h.Settle();
		return h;
	}

	/// <summary>The one place where the transports are pointed at the stand-in server (--server): TNet through
	/// NetworkManager.SetServerIpPredefined (after its Awake), Photon through the stand-in's server address.</summary>
	public static void PointNetworkAtServer()
	{
		PhotonNetwork.PhotonServerSettings.ServerAddress = Host.server ?? string.Empty;
		if (string.IsNullOrEmpty(Host.server)) return;
		if (NetworkManager.instance != null) NetworkManager.instance.SetServerIpPredefined(Host.server, Host.server);
	}

	/// <summary>Applies one typed command, lets frames run until fades and moves are done, and returns what show printed.</summary>
	public string Run(string command)
	{
		string shown = Commands.Apply(this, command);
		Settle();
		return shown;
	}

	/// <summary>One frame at the real-time pace (about 30 a second).</summary>
	public void Frame()
	{
		double now = clock.Elapsed.TotalSeconds;
		if (nextFrame > now) Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
		nextFrame = Math.Max(nextFrame, now) + FrameTime;
		StandInPlayer.Frame();
	}

	/// <summary>Lets frames run for the given seconds (at least one frame).</summary>
	public void Frames(double seconds)
	{
		double end = clock.Elapsed.TotalSeconds + seconds;
		do { Frame(); } while (clock.Elapsed.TotalSeconds < end && !StandInPlayer.quitRequested);
	}

	/// <summary>Frames until three in a row find nothing fading or moving and no new scene starting, at most BusyMax seconds.</summary>
	public void Settle()
	{
		double end = clock.Elapsed.TotalSeconds + BusyMax;
		int quiet = 0, builds = Scenes.builds;
		while (quiet < 3 && clock.Elapsed.TotalSeconds < end && !StandInPlayer.quitRequested)
		{
			Frame();
			quiet = (Scenes.Busy() || Scenes.builds != builds) ? 0 : quiet + 1;
			builds = Scenes.builds;
		}
	}

	public void Quit()
	{
		StandInPlayer.Quit();
	}
}

/// <summary>A fresh program in the same process (tests): the scripts' and stand-ins' static fields go back
/// to the values they had before the first start, as in a new process. The engine's own (UnityEngine)
/// are reset by StandInPlayer.Reset; the start's own are left alone.</summary>
static class Statics
{
	static List<KeyValuePair<FieldInfo, object>> initial;

	public static void Restore()
	{
		if (initial == null)
		{
			initial = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type t in typeof(Statics).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters || t.Namespace == "UnityEngine" || Array.IndexOf(Own, t.Name) >= 0) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsLiteral) initial.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
			}
			return;
		}
		foreach (KeyValuePair<FieldInfo, object> kv in initial) kv.Key.SetValue(null, Copy(kv.Value));
	}

	static readonly string[] Own = { "Host", "HostProgram", "Program", "Statics", "Scenes", "Filler", "Commands", "Board" };

	// Arrays and collections are copied, so what a run adds to them is not in the next run's.
	static object Copy(object v)
	{
		if (v is Array a) return a.Clone();
		if (v is ICollection)
		{
			foreach (ConstructorInfo c in v.GetType().GetConstructors())
			{
				ParameterInfo[] ps = c.GetParameters();
				if (ps.Length == 1 && ps[0].ParameterType.IsGenericType && ps[0].ParameterType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
					&& ps[0].ParameterType.IsInstanceOfType(v))
					return c.Invoke(new[] { v });
			}
		}
		return v;
	}
}
