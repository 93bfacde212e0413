/*
 * Names a lobby by name and type; IsDefault holds only when the type is Default and the name is
 * null or empty, so a named Default-type lobby is not the default one.
 */
using System;

public class TypedLobby
{ /** The default lobby. **/
    public static readonly TypedLobby Default = new TypedLobby();

    public string Name;
    public LobbyType Type;

    public TypedLobby()
    {
        this.Name = string.Empty;
        this.Type = LobbyType.Default;
    }

    public TypedLobby(string name, LobbyType type)
    {
        this.Name = name;
        this.Type = type;
    }

    public bool IsDefault { get { return this.Type == LobbyType.Default && string.IsNullOrEmpty(this.Name); } }

    public override string ToString()
    {
        return string.Format("Lobby '{0}'[{1}]", this.Name, this.Type);
    }
}
