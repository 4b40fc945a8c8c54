using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Floating combat texts and battle effects. Effects are the prefabs under Resources/Effects/,
/// placed where they happen and removed when their time is over.
/// </summary>
public class ScrollTextManager : MonoBehaviour
{
	static ScrollTextManager instance;

	public static ScrollTextManager Instance {
		get {
			return instance;
		}
	}

	public GUISkin skin;
	// How long a text floats, and how long an effect lasts when its prefab has no particle system.
	public float textTime = 1.5f;
	public float effectTime = 1f;
	public float textSpacing = 0.25f;

	List<Vector3> shownTexts = new List<Vector3>();

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// A text shown where another still floats starts a little higher, so the two don't overlap.
	/// </summary>
	public void ShowText(Vector3 position, string text) {
		while (shownTexts.Contains(position)) {
			position += new Vector3(0, textSpacing, 0);
		}
		shownTexts.Add(position);
		GameObject label = new GameObject("ScrollText");
		label.transform.position = position;
		ScrollerTest scroller = label.AddComponent<ScrollerTest>();
		scroller.message = text;
		scroller.time = textTime;
		scroller.skin = skin;
		Debug.Log("[text] " + text);
	}

	public void Remove(Vector3 position) {
		shownTexts.Remove(position);
	}

	/// <summary>
	/// Places Resources/Effects/effectName at the position, turned by angle degrees around z, and
	/// returns how long it lasts.
	/// </summary>
	float ShowEffect(string effectName, Vector3 position, float angle) {
		GameObject effect = (GameObject)Instantiate(Resources.Load("Effects/" + effectName), position, Quaternion.Euler(new Vector3(0, 0, angle)));
		ParticleSystem particles = effect.GetComponentInChildren<ParticleSystem>();
		float length = particles != null ? particles.duration : effectTime;
		Destroy(effect, length);
		return length;
	}

	public void ShowFlakShoot(Vector3 position) {
		ShowEffect("Flak", position, 0);
	}

	public float ShowShrapnel(Vector3 position) {
		return ShowEffect("Shrapnel", position, 0);
	}

	public float ShowFireEffect(Vector3 position, float angle, float speed, string effectName, int variant) {
		return ShowEffect(variant == 0 ? effectName : effectName + variant, position, angle);
	}

	public float ShowFireEffectNonRotation(Vector3 position, float angle, float speed, string effectName, int variant) {
		return ShowEffect(variant == 0 ? effectName : effectName + variant, position, 0);
	}

	public float ShowRifleEffect(Vector3 position, string effectName) {
		return ShowEffect(effectName, position, 0);
	}

	public float ShowMachineGunEffect(Vector3 position, Vector3 target, Vector3 direction, string effectName) {
		return ShowEffect(effectName, position, Utils.AngleSigned(new Vector3(1, 0, 0), direction, new Vector3(0, 0, 1)));
	}

	public float ShowFlamethrower(Vector3 position, float angle) {
		return ShowEffect("Flamethrower", position, angle);
	}

	public void ShowBurningEffect(Vector3 position) {
		ShowEffect("FireBurning", position, 0);
	}

	public void ShowConquerCityEffect(Vector3 position) {
		ShowEffect("ConquerCity", position, 0);
	}

	public void ShowPromotionEffect(Vector3 position) {
		ShowEffect("Promotion", position, 0);
	}

	/// <summary>
	/// The wall is named "SmokeScreen": the unit removes it by that name when the smoke ends.
	/// </summary>
	public void ShowSmokeWall(Transform parent) {
		GameObject wall = (GameObject)Instantiate(Resources.Load("Effects/SmokeScreen"), parent.position, Quaternion.identity);
		wall.name = "SmokeScreen";
		wall.transform.parent = parent;
	}

	public void ShowAttackArrow(bool show, Vector3 target, Vector3 origin, bool brokenArrow) {
		PoolManager.Instance.InstantiateArrow(show, target, origin, brokenArrow);
	}

	public void ShowHurtSmoke(bool show, Transform parent) {
		PoolManager.Instance.SmokeDamage(show, parent);
	}

	public void ShowDieEffect(Vector3 position, Vector3 direction, bool isVehicle) {
		PoolManager.Instance.InstantiateFlyingDebris(position, direction, isVehicle);
	}

	/// <summary>
	/// A salvo of seven rockets, 0.15 s apart, spread around the target. Only the last one (index
	/// 6) lands on it and deals damage.
	/// </summary>
	public void ShowKatushaFire(Vector3 from, Vector3 to) {
		StartCoroutine(KatushaSalvo(from, to));
	}

	IEnumerator KatushaSalvo(Vector3 from, Vector3 to) {
		Object prefab = Resources.Load("Effects/Katusha");
		for (int i = 0; i < 7; i++) {
			GameObject rocket = (GameObject)Instantiate(prefab, from, Quaternion.identity);
			KatushaFire fire = rocket.GetComponent<KatushaFire>();
			fire.index = i;
			fire.destination = i == 6 ? to : to + new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f), 0);
			yield return new WaitForSeconds(0.15f);
		}
	}
}
