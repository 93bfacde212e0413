using UnityEngine;

/// <summary>
/// Time-control screen for two-player and online games. Each slider runs 0..1 over a list of
/// options, one stop per option: the game time limit in minutes, the time for one move in minutes
/// and the increment per move in seconds, 0 meaning none. MenuAutomatch uses the same converters
/// for its range sliders.
/// </summary>
public class MenuTimeControl : MonoBehaviour
{
	public UISlider opt_time_limit;
	public UISlider opt_time_movemax;
	public UISlider opt_time_incr;
	public UILabel lable_time_limit;
	public UILabel lable_time_movemax;
	public UILabel lable_time_incr;

	bool menu_opened;

	// Time limit and move time travel in two digits of the online profile, so they stay below
	// 100; the increment too.
	int[] time_limit_options = new int[] { 0, 1, 3, 5, 10, 15, 20, 30, 45, 60, 90 };
	int[] time_movemax_options = new int[] { 0, 1, 2, 3, 5, 10, 15, 20, 30 };
	int[] time_incr_options = new int[] { 0, 1, 2, 3, 5, 10, 15, 20, 30 };

	void Update()
	{
		if (!menu_opened) return;

		UpdateLabels();
	}

	public void OnMenuOpened()
	{
		// The menu shows its own last choice, not the time an online match may have set since.
		opt_time_limit.value = SetTimeLimitOption(SessionManager.timeControl_menu.time_limit);
		opt_time_movemax.value = SetTimeMovemaxOption(SessionManager.timeControl_menu.time_movemax);
		opt_time_incr.value = SetOption(time_incr_options, SessionManager.timeControl_menu.time_move_incr);

		UpdateLabels();
		menu_opened = true;
	}

	/// <summary>
	/// The chosen values become the menu's time control, which online requests offer.
	/// SaveGameOptions(true), called by MenuManager, makes them the game's time options and keeps
	/// them.
	/// </summary>
	public void OnMenuClosed()
	{
		menu_opened = false;

		SessionManager.timeControl_menu = new PlayerTimeManager.TimeControl(
			GetTimeLimitOption(opt_time_limit.value),
			GetTimeMovemaxOption(opt_time_movemax.value),
			GetOption(time_incr_options, opt_time_incr.value));
	}

	/// <summary>
	/// Same wording as the lobby entries: "--" for none, then minutes or seconds.
	/// </summary>
	void UpdateLabels()
	{
		lable_time_limit.text = OptionText(GetTimeLimitOption(opt_time_limit.value), "m");
		lable_time_movemax.text = OptionText(GetTimeMovemaxOption(opt_time_movemax.value), "m");
		lable_time_incr.text = OptionText(GetOption(time_incr_options, opt_time_incr.value), "s");
	}

	string OptionText(int value, string unit)
	{
		if (value == 0)
		{
			return "--";
		}
		return value.ToString() + unit;
	}

	public int GetTimeMovemaxOption(float _val)
	{
		return GetOption(time_movemax_options, _val);
	}

	public int GetTimeLimitOption(float _val)
	{
		return GetOption(time_limit_options, _val);
	}

	public float SetTimeMovemaxOption(int _val)
	{
		return SetOption(time_movemax_options, _val);
	}

	public float SetTimeLimitOption(int _val)
	{
		return SetOption(time_limit_options, _val);
	}

	/// <summary>
	/// The nearest stop wins. For example, with 11 options 0.5 is stop 5, 15 minutes of time limit.
	/// </summary>
	int GetOption(int[] options, float _val)
	{
		int id = Mathf.RoundToInt(Mathf.Clamp01(_val) * (options.Length - 1));
		return options[id];
	}

	/// <summary>
	/// Inverse of GetOption. A value between two options goes to the lower one, so 7 minutes of
	/// time limit shows as 5; anything below the first option goes to 0.
	/// </summary>
	float SetOption(int[] options, int _val)
	{
		int id = 0;
		for (int i = 0; i < options.Length; i++)
		{
			if (options[i] <= _val)
			{
				id = i;
			}
		}
		return id / (float)(options.Length - 1);
	}
}
