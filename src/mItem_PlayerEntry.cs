/*
 * Drives one row of an online player list, which holds one player's data or stays as an empty
 * slot. Init sets the row's base look and click target. AddPlayer and RemovePlayer fill or clear
 * the row, and SetBusyState locks a filled row. Each of these sets target_color_a and
 * animation_activated, which Update then uses to fade the main sprite while tinting the
 * background. UpdateStats turns player_data into label text, colours and a flag sprite. IsEmpty
 * steps the fade once and reports a slot as free only after its fade-out has finished.
 */
using System;
using UnityEngine;

public class mItem_PlayerEntry : MonoBehaviour
{
	public MenuOnline menuOnline;

	public NetConnector.PlayerData player_data;

	public AnimationCurve color_curve;

	public UISprite Background;

	public UISprite sprite_main;

	public UIButtonMessage button_message;

	public BoxCollider btn_coll;

	public UISprite flag;

	public UISprite LanguageSprite;

	public UILabel EloLabel;

	public UILabel player_name;

	public UILabel stats;

	public UILabel forcequits;

	public UILabel time_incr;

	public UILabel time_limit;

	public UILabel time_movemax;

	public UILabel city;

	public UIButton btn;

	public Color[] lan_color;

	public Color[] bg_colors;

	public bool animation_pos;

	/// <summary>
	/// Set to true to start a fade of sprite_main's alpha toward target_color_a, and cleared by
	/// Update once the alpha gets there.
	/// </summary>
	private bool animation_color;

	private bool animation_activated;

	private int id;

	/// <summary>
	/// The resting background colour that the fade tint blends away from, refreshed wherever the
	/// background is set.
	/// </summary>
	private Color bg_color_mem = Color.white;

	public float animation_dump = 100f;

	public float animation_offset = -30f;

	public float color_dump = 2f;

	private float target_color_a = 1f;

	/// <summary>
	/// True while no player is held, including right after Init.
	/// </summary>
	private bool empty = true;

	private void Update()
	{
		if (animation_activated)
		{
			if (sprite_main.color.a != target_color_a)
			{
				Color color = sprite_main.color;
				// At 2 alpha units per second, a full fade from 0 to 1 takes about half a second.
				color.a = Mathf.MoveTowards(color.a, target_color_a, Time.deltaTime * 2f);
				sprite_main.color = color;
				Color to = Color.green;
				if (target_color_a == 0f)
				{
					to = Color.red;
				}
				// The curve is fed the alpha distance still to cover. When a fade-in starts at
				// 0.01, the distance is 0.99, and it shrinks to 0 as the fade ends, so the tint
				// moves from curve(0.99) toward curve(0) between bg_color_mem and green (or red
				// when fading out).
				Color tint = Color.Lerp(bg_color_mem, to, color_curve.Evaluate(Mathf.Abs(target_color_a - sprite_main.color.a)));
				// The tint keeps the standard row alpha, whatever the alpha of green or red.
				tint.a = bg_colors[1].a;
				Background.color = tint;
			}
			else
			{
				// MoveTowards lands exactly on the target, so this exact comparison does end the
				// fade.
				animation_activated = false;
			}
		}
	}

	public bool IsEmpty()
	{
		// Advances the fade by one frame's deltaTime as a side effect of the query.
		Update();
		return !animation_activated && empty;
	}

	public void AddPlayer(NetConnector.PlayerData _player_data, bool instant)
	{
		empty = false;
		player_data = _player_data;
		if (!instant)
		{
			target_color_a = 1f;
			Color color = sprite_main.color;
			// The fade-in starts from 0.01 and goes toward 1.
			color.a = 0.01f;
			sprite_main.color = color;
			Background.color = bg_colors[1];
			bg_color_mem = Background.color;
			animation_activated = true;
		}
		else
		{
			Color color = sprite_main.color;
			color.a = 1f;
			sprite_main.color = color;
			animation_activated = false;
		}
		// A filled row becomes clickable, in both the animated and the instant path.
		btn_coll.enabled = true;
		UpdateStats();
	}

	public void SetBusyState(bool state)
	{
		if (state)
		{
			btn_coll.enabled = false;
			// When busy, the row takes bg_colors[2] and can't be clicked; when not busy, it
			// returns to bg_colors[1].
			Background.color = bg_colors[2];
		}
		else
		{
			btn_coll.enabled = true;
			Background.color = bg_colors[1];
		}
		bg_color_mem = Background.color;
	}

	public void RemovePlayer(bool instant)
	{
		if (empty)
		{
			return;
		}
		// This resets the background and bg_color_mem before the fade-out. It also re-enables the
		// collider, so the disable below must come after it.
		SetBusyState(false);
		target_color_a = 0f;
		btn_coll.enabled = false;
		player_data = null;
		// With instant set, the alpha is already at target, so the next Update just clears
		// animation_activated.
		if (instant)
		{
			Color color = sprite_main.color;
			color.a = target_color_a;
			sprite_main.color = color;
		}
		animation_activated = true;
		empty = true;
	}

	public void Init(GameObject target, bool player, bool persistent)
	{
		Color color = Color.white;
		button_message.target = target;
		btn_coll.enabled = false;
		if (player)
		{
			// The local player's row uses bg_colors[0] and is always visible. Other rows start
			// hidden unless persistent is set.
			Background.color = bg_colors[0];
			color.a = 1f;
			target_color_a = 1f;
		}
		else
		{
			Background.color = bg_colors[1];
			if (!persistent)
			{
				color.a = 0f;
				target_color_a = 0f;
			}
			else
			{
				color.a = 1f;
				target_color_a = 1f;
			}
		}
		if (btn == null)
		{
			btn = Background.GetComponent<UIButton>();
		}
		// The button's default and disabled colours match the background, so that state change
		// keeps the row's colour.
		btn.defaultColor = Background.color;
		btn.disabledColor = Background.color;
		btn.hover = Color.white;
		btn.pressed = Color.white;
		sprite_main.color = color;
		// Placeholder data is created only when none is present, so UpdateStats has an object to
		// read.
		if (player_data == null)
		{
			player_data = new NetConnector.PlayerData();
			player_data.flagCode = "_u";
			player_data.draws = 0;
			player_data.wins = 0;
			player_data.looses = 0;
		}
		bg_color_mem = Background.color;
		animation_activated = true;
		empty = true;
	}

	public void UpdateStats()
	{
		EloLabel.text = player_data.elo.ToString();
		EloLabel.gameObject.SetActive(true);
		// NGUI [RRGGBB]...[-] tags colour wins, draws and losses separately, joined by grey
		// slashes.
		stats.text = "[5FB404]" + player_data.wins.ToString() + "[-][585858]/[-][FE9A2E]" + player_data.draws.ToString() + "[-][585858]/[-][DF3A01]" + player_data.looses.ToString() + "[-]";
		// A value of zero is shown as "--"; otherwise the number is shown with its unit suffix.
		if (player_data.time_move_incr == 0)
		{
			time_incr.text = "--";
		}
		else
		{
			time_incr.text = player_data.time_move_incr.ToString() + "s";
		}
		if (player_data.time_limit == 0)
		{
			time_limit.text = "--";
		}
		else
		{
			time_limit.text = player_data.time_limit.ToString() + "m";
		}
		if (player_data.gameversion >= 2)
		{
			forcequits.text = player_data.forcequits + "%";
		}
		else
		{
			forcequits.text = "?";
			// A gameversion of 0 also hides the Elo label that was shown above.
			if (player_data.gameversion == 0)
			{
				EloLabel.gameObject.SetActive(false);
			}
		}
		if (player_data.gameversion >= 3 && player_data.loc_city != null)
		{
			if (player_data.time_movemax == 0)
			{
				time_movemax.text = "--";
			}
			else
			{
				time_movemax.text = player_data.time_movemax.ToString() + "m";
			}
			if (player_data.loc_city.Trim() != string.Empty)
			{
				city.text = player_data.loc_city;
			}
			else
			{
				city.text = "---";
			}
		}
		else
		{
			city.text = "---";
			time_movemax.text = "--";
		}
		// forcequits above 90 uses lan_color[0], 71 to 90 uses lan_color[1], and 70 or less uses
		// lan_color[2]. For example, 80 takes lan_color[1].
		Color color = lan_color[0];
		if (player_data.forcequits <= 90)
		{
			color = lan_color[1];
		}
		if (player_data.forcequits <= 70)
		{
			color = lan_color[2];
		}
		LanguageSprite.color = color;
		player_name.text = player_data.name;
		// This overrides the city set above, so a city is shown only from gameversion 4. Older
		// versions also get a dimmed name.
		if (player_data.gameversion < 4)
		{
			city.text = "---";
			player_name.color = new Color(player_name.color.r, player_name.color.g, player_name.color.b, 0.6f);
		}
		else
		{
			player_name.color = new Color(player_name.color.r, player_name.color.g, player_name.color.b, 1f);
		}
		// A non-empty flagCode wins and is lowercased. Otherwise lang picks the sprite, and a lang
		// not listed leaves spriteName unchanged.
		if (!string.IsNullOrEmpty(player_data.flagCode))
		{
			flag.spriteName = player_data.flagCode.ToLower();
			return;
		}
		switch (player_data.lang)
		{
		case "BEL":
			flag.spriteName = "by";
			break;
		case "BUL":
			flag.spriteName = "bg";
			break;
		case "CHI":
			flag.spriteName = "cn";
			break;
		case "CZE":
			flag.spriteName = "cz";
			break;
		case "DAN":
			flag.spriteName = "dk";
			break;
		case "DUT":
			flag.spriteName = "nl";
			break;
		case "ENG":
			flag.spriteName = "uk";
			break;
		case "EST":
			flag.spriteName = "ee";
			break;
		case "FIN":
			flag.spriteName = "fi";
			break;
		case "FRE":
			flag.spriteName = "fr";
			break;
		case "GER":
			flag.spriteName = "de";
			break;
		case "GRE":
			flag.spriteName = "gr";
			break;
		case "IND":
			flag.spriteName = "id";
			break;
		case "ITA":
			flag.spriteName = "it";
			break;
		case "JAP":
			flag.spriteName = "jp";
			break;
		case "KOR":
			flag.spriteName = "kr";
			break;
		case "LAT":
			flag.spriteName = "lv";
			break;
		case "LIT":
			flag.spriteName = "lt";
			break;
		case "NOR":
			flag.spriteName = "no";
			break;
		case "POL":
			flag.spriteName = "pl";
			break;
		case "POR":
			flag.spriteName = "pt";
			break;
		case "ROM":
			flag.spriteName = "ro";
			break;
		case "RUS":
			flag.spriteName = "ru";
			break;
		case "SLO":
			flag.spriteName = "sk";
			break;
		case "SPA":
			flag.spriteName = "es";
			break;
		case "SWE":
			flag.spriteName = "se";
			break;
		case "THA":
			flag.spriteName = "th";
			break;
		case "TUR":
			flag.spriteName = "tr";
			break;
		case "UKR":
			flag.spriteName = "ua";
			break;
		case "HUN":
			flag.spriteName = "hu";
			break;
		}
	}
}
