using UnityEngine;

/// <summary>
/// The view-options button of the game panel and the group of buttons it opens. PlayMenuManager
/// closes the group once a view or orientation change has been applied.
/// </summary>
public class ViewGroupButton : MonoBehaviour
{
	public GameObject group;

	public void Close()
	{
		group.SetActive(false);
	}
}
