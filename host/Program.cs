// The start: does the Unity player's part. Builds the scenes in code, runs frames in real time and
// applies typed commands from standard input, one a line, at the start of a frame.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Host
{
	// The game-server address given with --server (null: none given). The online phase points the
	// transports at it in one place: HostProgram.PointNetworkAtServer.
	public static string server;
	public static string dataDir;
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
		}
		HostProgram host = HostProgram.Start(data, Host.server);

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

	/// <summary>A fresh program on dataDir (created): engine reset, scene 0 loaded, frames run until idle.</summary>
	public static HostProgram Start(string dataDir, string server = null)
	{
		Directory.CreateDirectory(dataDir);
		Host.dataDir = Path.GetFullPath(dataDir);
		Host.server = server;
		StandInPlayer.dataPath = Host.dataDir;
		StandInPlayer.Reset();
		Scenes.Forget();
		StandInPlayer.sceneBuilder = Scenes.Build;
		HostProgram h = new HostProgram();
		StandInPlayer.LoadSceneNow(0);
		h.Frame();
		PointNetworkAtServer();
		h.Settle();
		return h;
	}

	/// <summary>The one place where the transports are pointed at the stand-in server (--server): TNet through
	/// NetworkManager.SetServerIpPredefined (after its Awake), Photon through the stand-in's server address.</summary>
	public static void PointNetworkAtServer()
	{
		if (string.IsNullOrEmpty(Host.server)) return;
		if (NetworkManager.instance != null) NetworkManager.instance.SetServerIpPredefined(Host.server, Host.server);
		PhotonNetwork.PhotonServerSettings.ServerAddress = Host.server;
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

	/// <summary>A few frames, then frames until nothing fades or moves, at most BusyMax seconds.</summary>
	public void Settle()
	{
		double end = clock.Elapsed.TotalSeconds + BusyMax;
		for (int i = 0; i < 3; i++) Frame();
		while (Scenes.Busy() && clock.Elapsed.TotalSeconds < end && !StandInPlayer.quitRequested) Frame();
	}

	public void Quit()
	{
		StandInPlayer.Quit();
	}
}
