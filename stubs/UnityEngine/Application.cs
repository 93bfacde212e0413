// Stand-in for Unity's Application, Time, Screen, SystemInfo, Debug and Social (the sign-in service:
// nobody is signed in).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class Application
	{
		internal static int s_LoadedLevel;

		public static string persistentDataPath { get { return StandInPlayer.dataPath; } }
		public static int loadedLevel { get { return s_LoadedLevel; } }

		// Kept only: the host sets the frame pace.
		public static int targetFrameRate { get; set; } = -1;

		// The level is loaded at the end of the current frame.
		public static void LoadLevel(int index) { StandInPlayer.s_PendingLevel = index; }

		public static void Quit() { StandInPlayer.quitRequested = true; }

		// The machine's user interface language, by its English name.
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				while (c.Parent != null && c.Parent != CultureInfo.InvariantCulture && c.Parent.Name.Length > 0) c = c.Parent;
				string english = c.EnglishName.Split(' ', '(')[0];
				SystemLanguage lang;
				return Enum.TryParse(english, out lang) ? lang : SystemLanguage.Unknown;
			}
		}
	}

	public static class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static double s_Last = -1;
		static float s_Time, s_DeltaTime;
		static int s_FrameCount;
		static float s_TimeScale = 1f;

		// Scaled time at the start of this frame.
		public static float time { get { return s_Time; } }
		// Scaled seconds since the last frame, at most a third of a second as in Unity.
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
		public static int frameCount { get { return s_FrameCount; } }

		internal static void BeginFrame()
		{
			double now = s_Clock.Elapsed.TotalSeconds;
			float raw = s_Last < 0 ? 0.02f : (float)(now - s_Last);
			s_Last = now;
			s_DeltaTime = Math.Min(raw, 1f / 3f) * s_TimeScale;
			s_Time += s_DeltaTime;
			s_FrameCount++;
		}

		internal static void Reset()
		{
			s_Last = -1;
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_FrameCount = 0;
			s_TimeScale = 1f;
		}
	}

	// A fixed landscape screen.
	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		// The screen stays landscape: a request to turn it is ignored.
		public static ScreenOrientation orientation { get { return ScreenOrientation.LandscapeLeft; } set { } }
	}

	public static class SystemInfo
	{
		internal static string s_DeviceId;

		// Made once and kept in the data folder.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId != null) return s_DeviceId;
				string file = Path.Combine(StandInPlayer.dataPath, "deviceUniqueIdentifier.txt");
				try
				{
					if (File.Exists(file)) s_DeviceId = File.ReadAllText(file).Trim();
					if (string.IsNullOrEmpty(s_DeviceId))
					{
						s_DeviceId = Guid.NewGuid().ToString("N");
						Directory.CreateDirectory(StandInPlayer.dataPath);
						File.WriteAllText(file, s_DeviceId);
					}
				}
				catch (IOException e) { Debug.LogException(e); }
				catch (UnauthorizedAccessException e) { Debug.LogException(e); }
				if (string.IsNullOrEmpty(s_DeviceId)) s_DeviceId = Guid.NewGuid().ToString("N");
				return s_DeviceId;
			}
		}
	}

	// Messages go to standard error.
	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("", exception); }
		public static void LogException(Exception exception, Object context) { Write("", exception); }

		static void Write(string kind, object message)
		{
			Console.Error.WriteLine(kind + (message == null ? "Null" : message.ToString()));
		}
	}

	public static class Social
	{
		static readonly LocalUser s_User = new LocalUser();
		public static SocialPlatforms.ILocalUser localUser { get { return s_User; } }

		// Nobody is signed in, so a score is not reported and no leaderboard is shown.
		public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
		public static void ShowLeaderboardUI() { }

		sealed class LocalUser : SocialPlatforms.ILocalUser
		{
			public bool authenticated { get { return false; } }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
	}
}
