/*
 * Keeps one persistent instance that saves finished games as replays in an XML file under the
 * app's persistent data folder. SavePgnReplay turns one game's details into a PgnReplay, reads the
 * whole saved list, puts the new game at the front and writes the full list back.
 * DeserializeFromXML returns null when no file exists yet. Awake must run before a save, because
 * it sets the file path.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class ReplayManager : MonoBehaviour {

	/// <summary>
	/// One saved game, written by XmlSerializer with each public field as an element. The implicit
	/// parameterless constructor is what lets the serializer create it.
	/// </summary>
	public class PgnReplay
	{
		public string p1_raw;				// Your NickName
		public string p2_raw;				// Opponent Nickname
		public string fen_final;
		public long	  timestamp;			// Time of the game
		public string gamecond	;			// Time and Level when game finished
		public int player_side;		        // Your side
		public string p2_name;			    // Opponent NickName
		public string p2_flag;				// Opponent flag
		public string p2_loc;				// Opponent location
		public string p1_time;              // TimeBlitz game result
		public string p2_time;

		public SessionManager.GameMode game_mode;
 
		public int elo_delta;		        // Elo change
		public float game_outcome;			// Game outcome: 1 Win, 0.5 Draw, 0 Loose (-1 not used)
		/// <summary>
		/// The list is created up front so that SavePgnReplay can call AddRange on it directly.
		/// </summary>
		public List<string> pgn_moves = new List<string>();
	}

	/// <summary>
	/// The full path of the replay file, set in Awake and null until then.
	/// </summary>
	string path;
	public static ReplayManager instance;
	/// <summary>
	/// Because this field is static, it outlives scene loads along with the instance.
	/// </summary>
	public static PgnReplay pgnReplay_loaded;

	void Awake()
	{
		// A second ReplayManager destroys its own GameObject. The first one is kept across scene
		// loads and becomes the shared instance.
		if(instance)
		{
			DestroyImmediate(gameObject);
		}else
		{
			DontDestroyOnLoad(gameObject);

			instance = this;
		}

		path = Application.persistentDataPath + "/SavedReplays.xml";

		Debug.Log(path);
	}

	public void SavePgnReplay(
		string p1_raw, string p2_raw, string fen_final, long timestamp, 
		string[] pgn_replay, string gamecond, 
		string p2_name, string p2_flag, string p2_loc, string p1_time, string p2_time,
		SessionManager.GameMode game_mode, 
		int player_side, float game_outcome, int elo_delta
	)
	{
		// A game with no moves is not saved, and the file stays untouched.
		if (pgn_replay.Length == 0)
			return;

		Debug.Log("SavePgnReplay: " + pgn_replay.Length);

		// For any mode other than Online, the opponent's raw id and location are cleared and the
		// flag is set to "_u"; p2_name is still kept.
		if (game_mode != SessionManager.GameMode.Online) {
			p2_raw = string.Empty;
			p2_flag = "_u";
			p2_loc = string.Empty;
		}

		PgnReplay nPgnReplay = new PgnReplay();
		nPgnReplay.p1_raw = p1_raw;
		nPgnReplay.p2_raw = p2_raw;
		nPgnReplay.fen_final = fen_final;
		nPgnReplay.timestamp = timestamp;

		nPgnReplay.pgn_moves.AddRange(pgn_replay);

		nPgnReplay.player_side = player_side;
		nPgnReplay.p2_name     = p2_name;
		nPgnReplay.p2_flag     = p2_flag;
		nPgnReplay.elo_delta   = elo_delta;
		nPgnReplay.game_outcome = game_outcome;
		
		nPgnReplay.game_mode   = game_mode;
		
		nPgnReplay.p1_time   = p1_time;
		nPgnReplay.p2_time   = p2_time;
		nPgnReplay.p2_loc   = p2_loc;
		nPgnReplay.gamecond   = gamecond;

		// Each save rereads and rewrites every stored replay, so the file only grows. For example,
		// a saved list [A, B] becomes [C, A, B] after saving C.
		List<PgnReplay> savedReplays = DeserializeFromXML();

		// A null result means the file does not exist yet, so the first save starts a new list.
		if(savedReplays == null)
			savedReplays = new List<PgnReplay>();
		
		savedReplays.Insert(0, nPgnReplay);
		SerializeToXML(savedReplays);
	}
		
	public void SerializeToXML(List<PgnReplay> replays)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(List<PgnReplay>));
		// StreamWriter creates the file or overwrites any existing one, replacing the whole
		// previous content.
		TextWriter textWriter = new StreamWriter(path);
		serializer.Serialize(textWriter, replays);
		textWriter.Close();
	}

	public List<PgnReplay> DeserializeFromXML()
	{
		if(File.Exists(path))
		{
			XmlSerializer deserializer = new XmlSerializer(typeof(List<PgnReplay>));

			string str = File.ReadAllText(path);
			TextReader textReader = new StringReader(str);
			XmlReaderSettings settings = new XmlReaderSettings();
			// With XmlResolver set to null, external entities and DTDs in the file are not
			// resolved while reading.
			settings.XmlResolver = null;
			XmlReader xmlReader = XmlReader.Create(textReader, settings);
			// A malformed file makes Deserialize throw, and the exception passes up through
			// SavePgnReplay.
			List<PgnReplay> replays = (List<PgnReplay>)deserializer.Deserialize(xmlReader);
			textReader.Close();

			return replays;
		}
		
		return null;
	}
}
