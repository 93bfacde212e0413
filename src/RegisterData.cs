/*
 * A flat, serializable record of settings and flags with no behaviour. It covers server addresses,
 * chat, ads, timeouts, app version, location and engine options.
 */
using UnityEngine;


/// <summary>
/// Unity and JsonUtility map public fields by name, so renaming a field changes the key it reads or
/// writes, and a key that is missing leaves the field at its type's default value.
/// </summary>
[System.Serializable]
public class RegisterData
{
	/// <summary>
	/// The main and backup server addresses are both kept here as plain strings.
	/// </summary>
	public string server_main_ip;
	public string server_backup_ip;
	public bool ostat_res;


	public bool chat_requre_fb;
	public bool chat_ingame_disabled;
	public int nettype_priority;
	public bool chat_sessioned_ban;
	public int penalty_points;
	public bool ads_fs2_beforeGO_enabled;
	public bool automach_available;
	public float automach_tWait;
	public bool notificationRate_skipAds;
	public bool gameversion_production;
	public bool report_short_mode;
	public string location_country;
	public string location_city;
	public int location_lang_id;
	public float location_lat;
	public float location_lon;
	public bool ads_fs1_cache_cb;
	public bool ads_fs1_cache_admob;
	public bool ads_fs1_cache_unityAds;
	public bool ads_fs2_cache_cb;
	public bool ads_fs2_cache_admob;
	public bool ads_fs2_cache_unityAds;
	/// <summary>
	/// Several separate disconnection timeouts exist: the tn, self and opponent cases each have
	/// their own, plus a general one further down.
	/// </summary>
	public float disconnection_timeout_tn;
	public float disconnection_timeout_self;
	public float disconnection_timeout_opponent;
	public float backup_timeout;
	public float time_startup_delay;
	public float rate_notification_period;
	public int chat_useServerside;
	public float lobby_list_timeout;
	/// <summary>
	/// The latest app version is stored twice: as a number for comparing and as a preformatted
	/// string for display.
	/// </summary>
	public int appVersion_latest;
	public string appVersion_latest_formated;
	public float disconnection_timeout;
	public int powersave_framerate;
	/// <summary>
	/// The ad switches are ints rather than bools, unlike the ads_*_cache_* flags above, so their
	/// allowed values are set wherever they are read.
	/// </summary>
	public int ads_fs1_enabled;
	public int ads_fs1_type;
	public int ads_fs1_interval;
	public int ads_fs2_enabled;
	public int ads_fs2_type;
	public int ads_fs2_interval;
	public int ads_banner_enabled;
	public int engine_shredder_ok;
	public int engine_valil_ok;
	public int engine_default_overrideLevel;
	public bool enable_log_feedback;
	public int lobby_chan_override;
	
	public bool tn_separate_online_channel;
}
