/*
 * Places a city on its owning hex at Start and destroys cities that have none. A city whose nation
 * matches the human player's is captured at once. Captured stops the target marker's pulse, swaps
 * its sprite, can start a cutscene, and sets the city occupied by the German nation with no
 * capture income. Clicking toggles the spawning-hex highlight at the stored grid coordinates.
 */
using UnityEngine;

public class City : MonoBehaviour {

	public bool isOccupied;
	public WarUnit.Nation occupyingNation;
	public int incomeOnCapture;
	public int incomePerTurn;
	public Hexagon1 owningHex;
	[HideInInspector]
	public int owningHexX, owningHexY;
	public bool cannotSpawn;
	// Use this for initialization
	void Start () {
		if(owningHex == null)
			Destroy(gameObject);
		else {transform.position = owningHex.transform.position;
			if(occupyingNation == HumanPlayer.Instance.nation)
				Captured();
		}
	}

	[ContextMenu("Conquer")]
	public void Captured()
	{
		transform.FindChild("pulsating_target").animation.enabled = false;
		transform.FindChild("pulsating_target").GetComponent<tk2dSprite>().spriteId = transform.FindChild("pulsating_target").GetComponent<tk2dSprite>().GetSpriteIdByName("Sel_small_2");
		// Only the object named "Gara" in the Sevastopol mission starts this cutscene.
		if(name == "Gara" && Application.loadedLevelName == "mission_14_Sevastopol")
			StartCoroutine(ObjectivesManager.Instance.StartGustavCutScene());
		isOccupied = true;
		occupyingNation = WarUnit.Nation.German; incomeOnCapture = 0;
	}
	
	/// <summary>
	/// Uses owningHexX and owningHexY, which are hidden in the Inspector, so they have to be set
	/// elsewhere for the highlight to land on the right hexes.
	/// </summary>
	public void DeClick() {HexMap.Instance.HighLightSpawningHexes(false, owningHexX,owningHexY);SelectedUnitPrefab.Instance.Deselect();}
	public void Clicked(int i) {HexMap.Instance.HighLightSpawningHexes(true, owningHexX,owningHexY); }
}
