/*
 * Fades music in: Awake mutes the source, Start plays it unless the "Music" setting is -1, and
 * FixedUpdate raises the volume until it reaches maxVolume.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class IncreasingVolume : MonoBehaviour
{
    AudioSource asource;
    public float maxVolume = 0.3f;
    // Use this for initialization
    void Awake()
    {
        asource = gameObject.GetComponent<AudioSource>();
        asource.volume = 0;
    }

    void Start()
    {
        if (PlayerPrefs.GetInt("Music") == -1)
        {
            return;
        }

        asource.Play();
    }

    void FixedUpdate()
    {
        if (PlayerPrefs.GetInt("Music") == -1)
        {
            return;
        }

        if (asource.volume < maxVolume)
        {
            // At a 0.02 s fixed step, reaching 0.3 takes 1500 steps, or 30 s.
            asource.volume += 0.0002f;
        }
    }
}
