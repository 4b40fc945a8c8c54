/*
 * Forces the attached camera to a 4:3 aspect ratio (1.3333334) when it starts.
 */
using UnityEngine;



public class LevelSelectUICamera : MonoBehaviour {

    public GameObject movie0;



    public GameObject movie1;



    public GameObject movie2;



    // Use this for initialization

    private void Start() {

        camera.aspect = 1.3333334f;

    }

}
