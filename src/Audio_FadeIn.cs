/*
 * Fades the attached AudioSource in while the distance set from outside is above 0.7 and out
 * otherwise, starting silent on every enable.
 */
using UnityEngine;

public class Audio_FadeIn : MonoBehaviour {

    public float distance;
    float distance_tolerance = 0.7f;
    float speed = 3f;

    // Use this for initialization
    void OnEnable () {
        GetComponent<AudioSource>().volume = 0f;
	}
	
	// Update is called once per frame
	void Update () {
        if (distance > distance_tolerance)
        {
            // At speed 3, volume rises from 0 to 1 in about a third of a second.
            GetComponent<AudioSource>().volume += Time.deltaTime * speed;
        }
        else
        {
            GetComponent<AudioSource>().volume -= Time.deltaTime * speed;
        }
	}
}
