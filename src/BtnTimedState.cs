using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Has no behaviour; adding this component changes nothing.
/// </summary>
public class BtnTimedState : MonoBehaviour{

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
