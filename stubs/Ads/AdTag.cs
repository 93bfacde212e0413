// Stand-in for the ad SDK's AdTag placements: the placement numbers AdManager.AdShowFullscreen takes.
public static class AdTag
{
	// The fullscreen placement shown on the way between the home menu and a game (AdManager's fs1).
	public const int HomeTransition = 1;
}
