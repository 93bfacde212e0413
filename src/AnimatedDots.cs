/*
 * Makes a label show a looping row of dots: every 0.3 seconds the dot count steps up by one, and
 * after 3 dots it resets to none.
 */
using UnityEngine;

public class AnimatedDots : MonoBehaviour {

    private UILabel lbl;
    private string lText = string.Empty;
    
    float threshold = 0.3f;
    float value;
    int id;


    int max_id = 3;
    // Use this for initialization
    void Start () {
        lbl = this.gameObject.GetComponent<UILabel>();	
	}
	
	// Update is called once per frame
	void Update () {
        value += Time.deltaTime;
        if (value > threshold)
        {
            value = 0;

            lText = string.Empty;

            id++;
            // With max_id 3 the text cycles through ".", "..", "..." and "".
            if (id > max_id)
            {
                id = 0;
            }

            for (int i = 0; i < id; i++)
            {
                lText += ".";
            }
            lbl.text = lText;
        }
	}
}
