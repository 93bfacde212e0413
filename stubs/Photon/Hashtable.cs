// Stand-in for Photon's ExitGames.Client.Photon.Hashtable: a Dictionary<object, object> whose indexer answers null for a missing key.
namespace ExitGames.Client.Photon
{
	public class Hashtable : System.Collections.Generic.Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object value; TryGetValue(key, out value); return value; }
			set { base[key] = value; }
		}
	}
}
