/*
 * Holds one friend's name, online flag and room; only the same assembly or subclasses can set
 * them.
 */
using UnityEngine;


public class FriendInfo
{
    public string Name { get; protected internal set; }
    public bool IsOnline { get; protected internal set; }
    public string Room { get; protected internal set; }
    public bool IsInRoom { get { return IsOnline && !string.IsNullOrEmpty(this.Room); } }

    public override string ToString()
    {
        // Offline when not online; otherwise "playing" if IsInRoom, else "on master".
        return string.Format("{0}\t is: {1}", Name, IsOnline ? IsInRoom ? "playing" : "on master" : "offline");
    }
}
