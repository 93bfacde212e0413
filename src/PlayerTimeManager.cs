/*
 * Runs both chess clocks and the per-move time cap, and ends the game when time runs out. Each
 * frame, Update rebuilds the active clock from the ticks elapsed since timeAbsolute_gameTurnTime,
 * minus time booked while visuals are off, and sets W_TIMEOVER or B_TIMEOVER when a clock or the
 * move cap reaches zero. OnGameStart must run first to pick the clock direction and seed both
 * clocks, and OnGameTurn then snapshots the clocks and resets the turn start at each move.
 * Opponent values come in through OverridePlayersTime and OverrideOpponentMovemax, and
 * GetPlayerMoveTime supplies the local move cap for sending.
 */
using UnityEngine;

public class PlayerTimeManager : MonoBehaviour {

	public ChessManager chessManager;
	public PlayMenuManager playMenuManager;

	/// <summary>
	/// DateTime ticks, in 100 ns units, at the start of the current turn; every elapsed figure here
	/// divides the difference from now by 1e7 to get seconds.
	/// </summary>
	public long timeAbsolute_gameTurnTime;

	public float					timer_initial;
	/// <summary>
	/// Clock per index in seconds: the time remaining when counting down, the time elapsed when
	/// counting up.
	/// </summary>
	public float[]					timer_player = new float[2];
	public float[]					timer_player_addTime = new float[2];
	/// <summary>
	/// Seconds spent with visuals off during the current turn; they are subtracted from elapsed
	/// time and cleared by PlayerTimeMem.
	/// </summary>
	public float[]					timer_player_pausedTime = new float[2];
	/// <summary>
	/// Clock value at turn start; PlayerTimeCalculate rebuilds timer_player from it every frame, so
	/// a direct change to timer_player lasts only if PlayerTimeMem snapshots it.
	/// </summary>
	public float[]					timer_player_initialTime = new float[2];

	private float 					time_passed;
	private float 					time_total;
	/// <summary>
	/// Move-cap seconds used for the opponent in Online games against version 3 or later.
	/// </summary>
	public float					opponent_movemax_time;

	/// <summary>
	/// -1 when a time limit is set, so clocks count down, and 1 otherwise, so they count up; chosen
	/// by OnGameStart.
	/// </summary>
	private int						clock_dir = 1;

	private bool					debug = true;

	public static PlayerTimeManager instance;

	void Awake()
	{
		PlayerTimeManager.instance = this;
	}

	public class TimeControl
	{
		public int time_limit;
		public int time_movemax;
		public int time_move_incr;

		public TimeControl(int time_limit, int time_movemax, int time_move_incr)
		{
			this.time_limit = time_limit;
			this.time_movemax = time_movemax;
			this.time_move_incr = time_move_incr;
		}

	}

	void Update()
	{
		if (SessionManager.GetGameMode() == SessionManager.GameMode.PGN_replay)
			return;

		if (chessManager.GetVisualsState())
		{
			PlayerTimeCalculate(chessManager.GetActiveSide());

			// An exact 0 is reachable because PlayerTimeCalculate floors both clocks at 0; without
			// a limit both clocks start at 0, so the opt_time_limit check prevents a false
			// timeout.
			if (timer_player[0] == 0 || timer_player[1] == 0)
			{
				if (SessionManager.opt_time_limit != 0)
					if (!chessManager.GetGameOver())
					{
						NetConnector.instance.TimeRespondSend();

						// Index 0 is judged against the local side: with side 1 White ran out,
						// otherwise Black.
						if (SessionManager.GetGameMode() != SessionManager.GameMode.TwoP)
						{
							if (timer_player[0] == 0)
							{
								if (SessionManager.GetSide() == 1)
								{
									chessManager.SetGameConditions(ChessManager.GameCondition.W_TIMEOVER);
								}
								else
								{
									chessManager.SetGameConditions(ChessManager.GameCondition.B_TIMEOVER);
								}
							}
							else
							{
								if (SessionManager.GetSide() == 1)
								{
									chessManager.SetGameConditions(ChessManager.GameCondition.B_TIMEOVER);
								}
								else
								{
									chessManager.SetGameConditions(ChessManager.GameCondition.W_TIMEOVER);
								}
							}
						}
						else
						{
							// Hot-seat play forces side 1, so here index 0 maps to White.
							SessionManager.SetSide(1);

							if (timer_player[0] == 0)
							{
								chessManager.SetGameConditions(ChessManager.GameCondition.W_TIMEOVER);
							}
							else
							{
								chessManager.SetGameConditions(ChessManager.GameCondition.B_TIMEOVER);
							}
						}

						chessManager.SetGameOver(true);
						playMenuManager.OnGameOver(false);
					}
			}

			// GetPlayerCurrentMoveTime floors the remaining cap at 0, so equality marks an expired
			// move cap.
			if (!chessManager.GetGameOver() && IsMovemaxActive() && GetPlayerCurrentMoveTime() == 0)
			{
				NetConnector.instance.TimeRespondSend();

				if (SessionManager.GetGameMode() == SessionManager.GameMode.TwoP)
					SessionManager.SetSide(1);

				if (!chessManager.GetActiveSide())
				{
					if (SessionManager.GetSide() == 1)
					{
						chessManager.SetGameConditions(ChessManager.GameCondition.W_TIMEOVER);
					}
					else
					{
						chessManager.SetGameConditions(ChessManager.GameCondition.B_TIMEOVER);
					}
				}
				else
				{
					if (SessionManager.GetSide() == 1)
					{
						chessManager.SetGameConditions(ChessManager.GameCondition.B_TIMEOVER);
					}
					else
					{
						chessManager.SetGameConditions(ChessManager.GameCondition.W_TIMEOVER);
					}
				}

				chessManager.SetGameOver(true);
				playMenuManager.OnGameOver(false);
			}
		}
		else
		{
			// While visuals are off, frame time is booked as paused so it is later subtracted;
			// which index receives it flips with camera_intro.
			if (!chessManager.dragMouseOrbit.camera_intro)
			{
				if (chessManager.GetActiveSide())
				{
					timer_player_pausedTime[0] += Time.deltaTime;
				}
				else
				{
					timer_player_pausedTime[1] += Time.deltaTime;
				}
			}
			else
			{
				if (!chessManager.GetActiveSide())
				{
					timer_player_pausedTime[0] += Time.deltaTime;
				}
				else
				{
					timer_player_pausedTime[1] += Time.deltaTime;
				}
			}

		}
	}

	public bool IsMovemaxActive()
	{
		// Needs a nonzero move cap and is off in OneP; in Online it also requires the opponent's
		// game version 3 or later.
		return (SessionManager.GetTimeMoveMax() != 0) && (SessionManager.GetGameMode() != SessionManager.GameMode.Online || SessionManager.opponent_gamever >= 3) && (SessionManager.GetGameMode() != SessionManager.GameMode.OneP);
	}

	/// <summary>
	/// Folds pending added time into the clock, snapshots it as the new turn-start value floored at
	/// 0, and clears paused and added time. Pair it with a reset of timeAbsolute_gameTurnTime, or
	/// the next calculation adds the old elapsed time onto the new snapshot.
	/// </summary>
	void PlayerTimeMem(int player_id)
	{
		timer_player[player_id] += timer_player_addTime[player_id];

		timer_player_initialTime[player_id] = timer_player[player_id];

		if (timer_player_initialTime[player_id] < 0)
		{
			timer_player_initialTime[player_id] = 0;
		}

		timer_player_pausedTime[player_id] = 0;
		timer_player_addTime[player_id] = 0;
	}

	void PlayerTimeCalculate(bool opponent_move)
	{
		// In Online games the opponent clock is not computed here.
		if (SessionManager.GetGameMode() == SessionManager.GameMode.Online)
		{
			if (opponent_move)
			{
				return;
			}
		}

		int id;

		// true selects index 1, false index 0.
		if (opponent_move)
		{
			id = 1;
		}
		else
		{
			id = 0;
		}
		
		time_passed = (System.DateTime.Now.Ticks - timeAbsolute_gameTurnTime) / 1e+7f;
		// Example: a 5-minute limit gives 300 and clock_dir -1; after 12 s with 2 s paused and
		// nothing added, 300 + (12 - 2) * -1 = 290.
		time_total = (timer_player_initialTime[id] + (time_passed - timer_player_pausedTime[id] + timer_player_addTime[id]) * clock_dir);
		timer_player[id] = time_total;

		if (timer_player[0] < 0)
		{
			timer_player[0] = 0;
		}

		if (timer_player[1] < 0)
		{
			timer_player[1] = 0;
		}
	}

	public float GetPlayerTimePassed(int side)
	{
		float res;

		// Counting up, the clock already holds the elapsed time; counting down, elapsed is the
		// limit minus what remains, e.g. 300 - 290 = 10 s.
		if (clock_dir > 0)
		{
			res = timer_player[side];
		}
		else
		{
			res = SessionManager.opt_time_limit * 60 - timer_player[side];
		}

		return res;
	}

	public void OnGameStart()
	{
		if (SessionManager.opt_time_limit != 0)
		{
			clock_dir = -1;
		}
		else
		{
			clock_dir = 1;
		}

		// With no limit this is 0, so both clocks count up from zero.
		timer_initial = SessionManager.opt_time_limit * 60;
		timer_player[0] = timer_initial;
		timer_player[1] = timer_initial;
		timer_player_initialTime[0] = timer_initial;
		timer_player_initialTime[1] = timer_initial;

		OverrideOpponentMovemax(0);

		if (IsMovemaxActive())
		{
			OverrideOpponentMovemax(SessionManager.GetTimeMoveMax() * 60);
		}

		// Set last so that move and clock timing start from this moment.
		timeAbsolute_gameTurnTime = System.DateTime.Now.Ticks;
	}

	public void OnGameTurn()
	{
		// The increment must be added before PlayerTimeMem snapshots the clock; added afterwards,
		// it would be overwritten by the next PlayerTimeCalculate.
		AddPTimeIncrement();

		PlayerTimeMem(0);

		// Online, the opponent clock is not snapshotted locally.
		if (SessionManager.GetGameMode() != SessionManager.GameMode.Online)
		{
			PlayerTimeMem(1);
		}

		timeAbsolute_gameTurnTime = System.DateTime.Now.Ticks;

		// The turn start was just reset, so less than 10 s has passed and the 0 is replaced by the
		// full cap, e.g. a 2-minute cap gives 120.
		OverrideOpponentMovemax(0);

		if (IsMovemaxActive())
		{
			OverrideOpponentMovemax(SessionManager.GetTimeMoveMax() * 60);
		}
	}

	public void OverridePlayersTime(float t0, float t1, bool network, bool moveUndoRedo)
	{
		// A negative argument leaves that clock unchanged.
		if (t0 >= 0)
			timer_player[0] = t0;

		if (t1 >= 0)
			timer_player[1] = t1;

		if (moveUndoRedo)
		{
			this.timeAbsolute_gameTurnTime = System.DateTime.Now.Ticks;
		}

		// Snapshots index 1 so the injected value becomes its turn-start value; in Online games
		// the calculation after it returns at once, so the value stands as given.
		PlayerTimeMem(1);
		PlayerTimeCalculate(true);

		// Index 0 is snapshotted and recomputed only for local overrides.
		if (!network)
		{
			PlayerTimeMem(0);
			PlayerTimeCalculate(false);
		}
	}

	public void OverrideOpponentMovemax(float value)
	{
		// Within the first 10 s of a turn, a non-positive value is replaced by the full cap, in
		// minutes times 60.
		if ((System.DateTime.Now.Ticks - timeAbsolute_gameTurnTime) / 1e+7f < 10 && value <= 0)
		{
			value = SessionManager.GetTimeMoveMax() * 60;
		}

		this.opponent_movemax_time = value;
	}

	public float GetPlayerTime(int side)
	{
		return timer_player[side];
	}

	public float GetPlayerCurrentMoveTime()
	{
		// Here a true active side selects index 0.
		int id = 1;

		if (chessManager.GetActiveSide())
		{
			id = 0;
		}

		float res;
		if (SessionManager.GetGameMode() != SessionManager.GameMode.Online)
		{
			if (!IsMovemaxActive())
			{
				res = (System.DateTime.Now.Ticks - timeAbsolute_gameTurnTime) / 1e+7f - timer_player_pausedTime[id];
			}
			else
			{
				// Remaining cap, floored at 0: a 1-minute cap with 45 s elapsed and 5 s paused
				// gives 60 - 45 - 5 = 10.
				res = Mathf.Clamp(SessionManager.GetTimeMoveMax() * 60 - (System.DateTime.Now.Ticks - timeAbsolute_gameTurnTime) / 1e+7f - timer_player_pausedTime[id], 0, float.PositiveInfinity);
			}
		}
		else
		{
			if (id == 0)
			{
				// Version 3 or later uses the value last set through OverrideOpponentMovemax.
				if (SessionManager.opponent_gamever >= 3)
				{
					res = opponent_movemax_time;
				}
				else
				{
					res = (System.DateTime.Now.Ticks - timeAbsolute_gameTurnTime) / 1e+7f - timer_player_pausedTime[id];
				}
			}
			else
			{
				if (!IsMovemaxActive())
				{
					res = (System.DateTime.Now.Ticks - timeAbsolute_gameTurnTime) / 1e+7f - timer_player_pausedTime[id];
				}
				else
				{
					res = Mathf.Clamp(SessionManager.GetTimeMoveMax() * 60 - (System.DateTime.Now.Ticks - timeAbsolute_gameTurnTime) / 1e+7f - timer_player_pausedTime[id], 0, float.PositiveInfinity);
				}
			}
		}

		return res;
	}

	public float GetPlayerMoveTime()
	{
		// Without a cap, returns the elapsed turn time minus the paused time of index 0.
		if (!IsMovemaxActive())
		{
			return (System.DateTime.Now.Ticks - timeAbsolute_gameTurnTime) / 1e+7f - timer_player_pausedTime[0];
		}

		int id = 1;

		if (chessManager.GetActiveSide())
		{
			id = 0;
		}

		// Counts down only while index 1 is active and visuals are on; otherwise it reports the
		// full cap.
		if (id == 1 && chessManager.GetVisualsState())
		{
			return UnityEngine.Mathf.Clamp(SessionManager.GetTimeMoveMax() * 60 - (System.DateTime.Now.Ticks - timeAbsolute_gameTurnTime) / 1e+7f - timer_player_pausedTime[0], 0, float.PositiveInfinity);
		}
		else
		{
			return SessionManager.GetTimeMoveMax() * 60;
		}
	}

	public void AddPTimeIncrement()
	{
		// Needs both a time limit and a positive increment; the increment goes to index 0 when the
		// active side is true.
		if (SessionManager.opt_time_limit == 0)
			return;

		if (SessionManager.opt_time_move_incr <= 0)
			return;

		Debug.Log("AddPTimeIncrement " + chessManager.GetActiveSide());

		if (chessManager.GetActiveSide())
		{
			timer_player[0] += SessionManager.opt_time_move_incr;
		}
		else
		{
			timer_player[1] += SessionManager.opt_time_move_incr;
		}
	}
}
