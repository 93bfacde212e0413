/*
 * Options for raising a Photon event, kept as mutable public fields with no behaviour.
 */
using ExitGames.Client.Photon;

public class RaiseEventOptions
{
	/// <summary>
	/// Default is one shared instance, so a caller that changes its fields changes them for every
	/// later user of Default.
	/// </summary>
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();

	public EventCaching CachingOption;

	public byte InterestGroup;

	public int[] TargetActors;

	public ReceiverGroup Receivers;

	public byte SequenceChannel;

	public bool ForwardToWebhook;

	public int CacheSliceIndex;

	public bool Encrypt;
}
