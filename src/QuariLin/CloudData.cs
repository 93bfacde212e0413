/*
 * Two plain data holders with only public fields and no behaviour. OnlineGameInfo describes one
 * online game: who the opponent is, which side the player takes, the identifiers for two separate
 * connection paths, and the time control. cPlayer holds one player's profile: name, version,
 * statistics, preferred time control, location and identifiers.
 */
using UnityEngine;

namespace QuariLin
{
	public class OnlineGameInfo
	{
		/// <summary>
		/// The opponent's data, kept as the NetConnector.PlayerData type.
		/// </summary>
		public NetConnector.PlayerData player_opponent;
		public int                     player_side;
		public int                     tnet_port_id;
		public int                     tnet_channel_id;

        /// <summary>
        /// These identifiers form a second set next to the tnet_* values above, so one game record
        /// can carry either kind of connection.
        /// </summary>
        public int                     ph_port_id;
        public string                  ph_server_id;
        public string                  ph_room_id;

		public int                     time_limit;
		public int                     time_movemax;
		public int                     time_move_incr;
	}

	public class cPlayer
	{
		public string name;
		public int    game_version;
		public string flag_code;
		public string languagle;
		public int    raiting;
		public int    wins;
		public int    draws;
		public int    looses;
		public int    forcequits;

		/// <summary>
		/// This is the same trio of time-control values as OnlineGameInfo, so a player's preference
		/// can be copied field by field into a game.
		/// </summary>
		public int    time_limit;
		public int    time_movemax;
		public int    time_move_incr;

		public string loc_country;
		public float  loc_lat;
		public float  lov_lon;

		public string unique_id;
		public string user_id;
	}
}
