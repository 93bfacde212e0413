/*
 * Quits the application on the frame Escape is pressed.
 */
using UnityEngine;

public class QuitOnEscapeOrBack : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
