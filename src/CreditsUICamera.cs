/*
 * Sets the camera to a 4:3 aspect and loads the main menu scene on request, ignoring the argument.
 */
using UnityEngine;

public class CreditsUICamera : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
        GetComponent<Camera>().aspect = 1.333333333f;
	}

    public void ReturnToMainMenu(string arg)
    {
        Application.LoadLevel("main_menu");
    }
}
