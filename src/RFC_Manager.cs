/*
 * Sends and receives TNet remote function calls for lobby requests, moves, clocks, chat,
 * matchmaking and server registration. Each Do method finds a target player by name substring
 * through GetTargetPlayer and calls tno.Send. Each [RFC] handler first checks that the target uniq
 * in its arguments is the local player's, and only then hands the data to NetConnector or
 * SessionManager. A single instance persists across scene loads and is reached through the static
 * instance field.
 */
using Photon;
using System.Collections.Generic;
using TNet;
using UnityEngine;

public class RFC_Manager : TNBehaviour
{
	public static RFC_Manager instance;

	/// <summary>
	/// The first instance survives scene loads; any later copy destroys its whole GameObject at
	/// once, so instance keeps pointing at the first.
	/// </summary>
	void Awake()
	{
		if (instance)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);

			instance = this;
		}
	}

	void Update()
	{
		// Pressing U logs the name of every connected player.
		if (Input.GetKeyDown(KeyCode.U))
		{
			foreach (TNet.Player current in TNManager.players)
			{
				Debug.Log(current.name);
			}
		}
	}

	/// <summary>
	/// Returns the first non-null player whose name contains target_uniq, or null if none matches;
	/// the alias SERVER is first swapped for a fixed name string. Because matching is by substring,
	/// a short key can match a longer name.
	/// </summary>
	TNet.Player GetTargetPlayer(string target_uniq)
	{
		if (target_uniq == "SERVER")
			target_uniq = "DWBUI144085800010000000020000RUS100ALIENFORCE          ";

		foreach (TNet.Player player in TNManager.players)
		{
			if (player == null)
				continue;

			if (player.name.Contains(target_uniq))
				return player;
		}

		return null;
	}

	public void DoRxRequest(string target_uniq, string state)
	{
		// Sends the local TNet player name as the raw sender; RxRequest2 passes target, sender and
		// state to NetConnector without filtering by target.
		tno.Send("RxRequest2", GetTargetPlayer(target_uniq), target_uniq, TNet.TNManager.playerName, state);
	}

	[RFC]
	void RxRequest2(string target_uniq, string sender_nameraw, string state)
	{
		NetConnector.instance.LobbyRequestIn(target_uniq, sender_nameraw, state, NetConnector.NetType.Tnet);
	}

	public void DoRxMove(bool onlineGame_mode, NetConnector.MoveTransmitt mTransmitt)
	{
		// In an online game the move goes to the opponent with both uniqs for filtering; otherwise
		// the position goes to the SERVER player with engine id and rating, and the reply arrives
		// through MoveAnswer.
		if (onlineGame_mode)
		{
			tno.Send("RxMove2", GetTargetPlayer(SessionManager.GetOtherUniq()), mTransmitt.move_num, mTransmitt.move, mTransmitt.fen, SessionManager.GetPlayerUniq(), SessionManager.GetOtherUniq());
		}
		else
		{
			tno.Send("MoveRequest2", GetTargetPlayer("SERVER"), mTransmitt.engine_id, mTransmitt.elo, mTransmitt.move_num, mTransmitt.fen, SessionManager.GetPlayerUniq(), mTransmitt.fen_threefold);
		}
	}

	[RFC]
	public void RxMove2(int _move_num, string _move, string _fen, string sender_uniq, string target_player_uniqId)
	{
		// Calls carry the intended recipient's uniq, and every other player ignores them.
		if (SessionManager.GetPlayerUniq() != target_player_uniqId)
			return;

		NetConnector.instance.MoveRespondRecieved(_move_num, _move, _fen, sender_uniq, NetConnector.NetType.Tnet);
	}

	[RFC]
	void MoveRequest(int _engineType, int _elo, int _moveNum, string _fen, string _playerID)
	{
	}

	[RFC]
	void MoveRequest2(int _engineType, int _elo, int _moveNum, string _fen, string _playerID, string fen_threefold)
	{
	}

	[RFC]
	void MoveAnswer(int _moveNum, string target_uniq, string answer)
	{
		if (target_uniq != SessionManager.GetPlayerUniq())
			return;

		// Engine reply for move _moveNum, handled only by the player it names.
		NetConnector.instance.MoveRespondAIRecieved(_moveNum, answer, NetConnector.NetType.Tnet);
	}

	public void DoRxMoveConfirmation(int _move_num)
	{
		// Confirms receipt of move _move_num back to the opponent.
		tno.Send("RxMoveConfirmation", GetTargetPlayer(SessionManager.GetOtherUniq()), _move_num, SessionManager.GetOtherUniq());
	}

	[RFC]
	public void RxMoveConfirmation(int _move_num, string target_player_uniqId)
	{
		if (SessionManager.GetPlayerUniq() != target_player_uniqId)
			return;

		NetConnector.instance.SendMoveRespondConfirmed(_move_num, NetConnector.NetType.Tnet);
	}

	public void DoRxMessage(string message)
	{
		tno.Send("RxMessage", GetTargetPlayer(SessionManager.GetOtherUniq()), message, SessionManager.GetOtherUniq());
	}

	[RFC]
	public void RxMessage(string message, string target_player_uniqId)
	{
		if (SessionManager.GetPlayerUniq() != target_player_uniqId)
			return;

		NetConnector.instance.RxMessage(message);
	}

	public void DoRxPlayerTime(float time_value)
	{
		// Older opponents get RxPlayerTime2 without a move cap; version 3 and later also get
		// GetPlayerMoveTime, matching the version test in IsMovemaxActive.
		if (SessionManager.opponent_gamever < 3)
		{
			tno.Send("RxPlayerTime2", GetTargetPlayer(SessionManager.GetOtherUniq()), time_value, SessionManager.GetPlayerUniq(), SessionManager.GetOtherUniq());
		}
		else
		{
			tno.Send("RxPlayerTime3", GetTargetPlayer(SessionManager.GetOtherUniq()), time_value, NetConnector.instance.chessManager.playerTimeManager.GetPlayerMoveTime(), SessionManager.GetPlayerUniq(), SessionManager.GetOtherUniq());
		}
	}

	[RFC]
	public void RxPlayerTime2(float time_value, string sender_uniq, string target_player_uniqId)
	{
		if (SessionManager.GetPlayerUniq() != target_player_uniqId)
			return;

		// Passes -1 as the move cap, since this older call carries none.
		NetConnector.instance.TimeRespondRecieve(NetConnector.NetType.Tnet, time_value, -1);
	}

	[RFC]
	public void RxPlayerTime3(float time_value, float movemax_value, string sender_uniq, string target_player_uniqId)
	{
		if (SessionManager.GetPlayerUniq() != target_player_uniqId)
			return;

		NetConnector.instance.TimeRespondRecieve(NetConnector.NetType.Tnet, time_value, movemax_value);
	}

	public void DoChatMessage(string message, bool global_chat)
	{
		// A banned player may send only while developer state is set; otherwise a banned notice is
		// shown locally.
		if (!SessionManager.GetChatBanState() || SessionManager.GetDeveloperState())
		{
			if (global_chat)
			{
				// Global chat goes to all players, with the sender uniq attached when
				// chat_useServerside is 1.
				if (SessionManager.chat_useServerside == 1)
				{
					tno.Send("ChatMessagesToServer2", Target.All, message, SessionManager.GetPlayerUniq());
				}
				else
				{
					tno.Send("ChatMessage", Target.All, message);
				}
			}
			else
			{
				// Game chat is broadcast to everyone, but ChatMessageGame shows it only to the
				// sender and the opponent named in it.
				tno.Send("ChatMessageGame", Target.All, SessionManager.GetPlayerUniq(), SessionManager.GetOtherUniq(), message);
			}
		}
		else
		{
			NetConnector.instance.ChatShowMessageBanned();
		}
	}

	[RFC]
	void ChatMessage(string message)
	{
		NetConnector.instance.ChatMessageRecieve(message, true, false);
	}

	[RFC]
	void ChatMessagesToServer2(string message, string sender_uniq)
	{
	}

	[RFC]
	void ChatMessageGame(string sender_uniq, string target_uniq, string message)
	{
		if (SessionManager.GetPlayerUniq() == target_uniq || SessionManager.GetPlayerUniq() == sender_uniq)
			NetConnector.instance.ChatMessageRecieve(message, false, false);
	}

	[RFC]
	void ChatMessageFromServer(string message)
	{
		NetConnector.instance.ChatMessageRecieve(message, true, true);
	}

	public void DoChatBan(string target)
	{
		// The ban period is in seconds: 365 * 24 * 60 * 60 = 31,536,000, one year. It is sent to
		// all, but only the named player applies it.
		tno.Send("ChatBan", Target.All, 365 * 24 * 60 * 60f, target);
	}

	[RFC]
	void ChatBan(float _chat_ban_period, string _playerTarget)
	{
		Debug.Log(_playerTarget + " " + _chat_ban_period);

		if (SessionManager.GetPlayerUniq() != _playerTarget)
			return;

		SessionManager.ChatBan(_chat_ban_period);
	}

	[RFC]
	void RequestFenCurrent(string target_uniq, bool broadcast)
	{
		// Answers when addressed directly or when broadcast is set, sending its own uniq, the
		// opponent uniq and the current FEN to all.
		if (SessionManager.GetPlayerUniq() == target_uniq || broadcast)
		{
			if (NetConnector.instance.chessManager)
			{
				// Skipped when no chessManager exists.
				tno.Send("AnswerFenCurrent", Target.All, SessionManager.GetPlayerUniq(), SessionManager.GetOtherUniq(), ChessManager.fen);
			}

			Debug.Log("RequestFenCurrent");
		}
	}

	[RFC]
	void AutomachPcount(string target_uniq, int pCount)
	{
		if (SessionManager.GetPlayerUniq() == target_uniq)
		{
			NetConnector.instance.AutomachUpdatePcount(pCount);
		}
	}

	public void DoAutomachFeedback(string feedback)
	{
		// Feedback is addressed to the SERVER player, with SERVER as the target uniq.
		tno.Send("AutomachFeedback", GetTargetPlayer("SERVER"), SessionManager.GetPlayerUniq(), "SERVER", feedback);
	}

	[RFC]
	void AutomachFeedback(string sender_uniq, string target_uniq, string feedback)
	{
		if (SessionManager.GetPlayerUniq() == target_uniq)
		{
			NetConnector.instance.AutomachFeedback(sender_uniq, feedback);
		}
	}

	[RFC]
	void AutomachStartGame(string target_uniq, string opponent_raw, int tMovemax, int tTotal, int tIncr, int tnet_id, int ph_id, int side, bool ph_alternative)
	{
		// Hands the matched opponent, the time settings and the network ids to NetConnector when
		// addressed to the local player.
		if (SessionManager.GetPlayerUniq() == target_uniq)
		{
			NetConnector.instance.AutomachStartGame(opponent_raw, tMovemax, tTotal, tIncr, tnet_id, ph_id, side, ph_alternative);
		}
	}

	public void DoAutomachRegister(string sender_raw, int tMovemax_min, int tMovemax_max, int tTotal_min, int tTotal_max, int tEloMin, int tEloMax, int tLan, int side, bool premium)
	{
		// Registration is sent only if a SERVER player is connected; otherwise NO SERVER is logged
		// and nothing is sent.
		TNet.Player player = GetTargetPlayer("SERVER");

		if (player != null)
		{
			tno.Send("AutomachRegister", GetTargetPlayer("SERVER"), sender_raw, tMovemax_min, tMovemax_max, tTotal_min, tTotal_max, tEloMin, tEloMax, tLan, side, premium);
		}
		else
		{
			UnityEngine.Debug.Log("NO SERVER");
		}
	}

	[RFC]
	void AutomachRegister(string sender_raw, int tMovemax_min, int tMovemax_max, int tTotal_min, int tTotal_max, int tEloMin, int tEloMax, int tLan, int side, bool premium)
	{
	}

	public void DoEndgameFeedback(string feedback, TNet.List<string> log, TNet.List<string> stackTrace, TNet.List<float> date)
	{
		// Sent only when a player whose name contains ARBITOR is connected; otherwise it is
		// dropped silently.
		TNet.Player player = GetTargetPlayer("ARBITOR");

		if (player != null)
		{
			tno.Send("EndgameFeedback", player, feedback, log, stackTrace, date);
		}
	}

	[RFC]
	void EndgameFeedback(string feedback, TNet.List<string> log, TNet.List<string> stackTrace, TNet.List<float> date)
	{
	}

	public void DoRegisterRequest()
	{
		TNet.Player player = GetTargetPlayer("SERVER");

		if (player == null)
			return;

		string ip = SessionManager.GetIP();

		// When a location code is known, the IP is sent empty.
		if (SessionManager.GetLocationCode() != string.Empty)
			ip = string.Empty;

		// The payload is one string of key=value pairs, each ended by a semicolon, e.g.
		// idxuser=7;device_id=...;
		string strSend = string.Empty;
		strSend += "idxuser=" + SessionManager.idxuser + ";";
		strSend += "device_id=" + SystemInfo.deviceUniqueIdentifier + ";";
		strSend += "loc_code=" + SessionManager.GetLocationCode() + ";";
		strSend += "ip=" + ip + ";";

		strSend += "game_total_starts=" + SessionManager.game_total_starts + ";";
		strSend += "premium_version=" + SessionManager.GetPuser() + ";";
		strSend += "lang=" + SessionManager.lang + ";";

		strSend += "player_uniq=" + SessionManager.GetPlayerUniq() + ";";
		strSend += "playerRaw=" + NetConnector.instance.RawPlayerName() + ";";
		strSend += "user_consent_acceptance=" + PlayerPrefs.GetString("user_consent_acceptance") + ";";

		// The object array supplies two arguments: the payload and true.
		tno.Send("RegisterRequestUniversal", player, new object[] { strSend, true});
		Debug.Log("RegisterRequestUniversal");
	}

	[RFC]
	void RegisterAnswerUniveral(string target_player_uniqId, string rdat)
	{
		if (SessionManager.GetPlayerUniq() != target_player_uniqId)
			return;

		// Passes the server's reply data to SessionManager with false as the second argument.
		SessionManager.OnServerRegistered(rdat, false);
	}

}
