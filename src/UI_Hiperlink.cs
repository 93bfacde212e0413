/*
 * Holds a MenuOnline reference; its OnClick handler has an empty body.
 */
using UnityEngine;

public class UI_Hiperlink : MonoBehaviour {

    public MenuOnline Menu;

    void OnClick(){
    }
}
