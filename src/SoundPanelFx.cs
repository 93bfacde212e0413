using UnityEngine;

/// <summary>
/// Game-over effect: after a delay shows the panel and plays the sound of the outcome. Index 0 is
/// a loss, 1 a draw and 2 a win. Needs an AudioSource on this GameObject.
/// </summary>
public class SoundPanelFx : MonoBehaviour
{
	public GameObject[] panel = new GameObject[3];
	public AudioClip[] sound = new AudioClip[3];

	private int fx_index = -1;
	private float fx_time;
	private bool fx_pending;

	// The panels show only while an effect runs.
	void Start()
	{
		HidePanels();
	}

	void Update()
	{
		if (!fx_pending)
		{
			return;
		}
		fx_time -= Time.deltaTime;
		if (fx_time <= 0)
		{
			fx_pending = false;
			ShowFx(fx_index);
		}
	}

	/// <summary>
	/// A second call replaces an effect that is still waiting; a delay of 0 shows it on the next
	/// frame.
	/// </summary>
	public void RunFx(int index, float delay)
	{
		HidePanels();
		fx_index = index;
		fx_time = delay;
		fx_pending = true;
	}

	/// <summary>
	/// Drops a waiting effect and hides a shown one, as when the last move is undone after the
	/// game ended.
	/// </summary>
	public void Cancel()
	{
		fx_pending = false;
		fx_index = -1;
		HidePanels();
	}

	void ShowFx(int index)
	{
		if (index < 0 || index >= panel.Length)
		{
			return;
		}
		if (panel[index] != null)
		{
			panel[index].SetActive(true);
		}
		if (index < sound.Length && sound[index] != null)
		{
			GetComponent<AudioSource>().PlayOneShot(sound[index], 1f);
		}
	}

	void HidePanels()
	{
		for (int i = 0; i < panel.Length; i++)
		{
			if (panel[i] != null)
			{
				panel[i].SetActive(false);
			}
		}
	}
}
