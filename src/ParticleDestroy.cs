using UnityEngine;

/// <summary>
/// Destroys its object once lifeTime seconds have passed since Start, telling seq first.
/// </summary>
public class ParticleDestroy : MonoBehaviour {
	
	float startTime;
	public AnimatorSequence seq;

	public float lifeTime = 2f;
	// Use this for initialization
	void Start () {
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.time - startTime > lifeTime)
		{
			
			if(seq != null)
			seq.FinishedSequence();
			Destroy(gameObject);
		}
	}
}
