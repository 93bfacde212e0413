// Stand-in for PUN's PhotonPlayer and PhotonMessageInfo.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	public readonly bool isLocal;
	public string name;
	/// <summary>The player's custom properties as this client knows them.</summary>
	public readonly Hashtable customProperties = new Hashtable();

	public PhotonPlayer (bool isLocal, int actorID, string name)
	{
		this.isLocal = isLocal;
		ID = actorID;
		this.name = name;
	}

	/// <summary>Given by the room; the local player's changes as it joins and leaves rooms.</summary>
	public int ID { get; internal set; }

	/// <summary>Merges the given properties (a null value removes its key); in a room the server passes them to the others.</summary>
	public void SetCustomProperties (Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		foreach (var pair in propertiesToSet) Merge(pair.Key, pair.Value);
		if (PhotonNetwork.room != null) PhotonNetwork.SendProperties(this, propertiesToSet);
	}

	internal void Merge (object key, object value)
	{
		if (value == null) customProperties.Remove(key);
		else customProperties[key] = value;
	}

	/// <summary>The local player or the room's player with this ID, else null.</summary>
	public static PhotonPlayer Find (int ID)
	{
		if (PhotonNetwork.player.ID == ID) return PhotonNetwork.player;
		foreach (PhotonPlayer p in PhotonNetwork.playerList) if (p.ID == ID) return p;
		return null;
	}
}

/// <summary>Who sent the RPC or serialized view being received.</summary>
public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;

	public PhotonMessageInfo (PhotonPlayer sender)
	{
		this.sender = sender;
	}
}
