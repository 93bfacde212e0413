// Stand-in for TNet's Player, List<T> and Target.
namespace TNet
{
	/// <summary>Another client in the channel; its name is the one it gave as TNManager.playerName.</summary>
	public class Player
	{
		/// <summary>Given by the server, unique among everyone connected to it.</summary>
		public int id;
		public string name = "Guest";
	}

	public class List<T> : System.Collections.Generic.List<T> { }

	/// <summary>Who a TNObject.Send reaches: everyone in the channel, or everyone and saved for later joiners.</summary>
	public enum Target
	{
		All,
		AllSaved,
	}
}
