// Stand-in for PUN's enums PhotonTargets, LobbyType, EventCaching and ReceiverGroup (the values the scripts use).
/// <summary>Who an RPC reaches: everyone in the room, or everyone and buffered for later joiners.</summary>
public enum PhotonTargets { All, AllBuffered }

public enum LobbyType : byte { Default = 0 }

public enum EventCaching : byte { DoNotCache = 0 }

public enum ReceiverGroup : byte { Others = 0 }
