/*
 * Sells reinforcements at a rail station. Clicking shows one button per reinforcement, docked
 * along the bottom-left of the screen with its cost and icon. Clicked records the chosen index and
 * highlights spawn hexes around the station's hex. Deploy then charges the human player, spawns
 * the unit beside the station and hands it to the current player. DeClick hides the buttons and
 * clears the selection.
 */
using UnityEngine;

public class RailStation : MonoBehaviour
{
	public bool isOccupied;
	public WarUnit.Nation occupyingNation;
	
	private tk2dUIItem[] children;
  
	/// <summary>
	/// Index into reinforcements and reinforcementsCosts; -1 means nothing is chosen.
	/// </summary>
	private int selectedItem = -1;
	
	public WarUnit[] reinforcements;
	/// <summary>
	/// Parallel to reinforcements: entry i is the price of reinforcements[i].
	/// </summary>
	public int[] reinforcementsCosts;
	
	public int incomeOnCapture;
	
	[HideInInspector]
	public int owningHexX, owningHexY;
	
	private HexMap theMap;
	
	void Awake()
	{
		theMap = GameObject.Find("HexMap").GetComponent<HexMap>();
		// Buttons start hidden. OnClick shows the first reinforcements.Length of them, so there
		// must be at least that many children.
		children = transform.GetComponentsInChildren<tk2dUIItem>();
		
		for (int i = 0; i < children.Length; i++)
			children[i].gameObject.SetActive(false);
	}
	
	void Update()
	{
		float cameraZPos = -10;
		
		Vector3 leftMost = new Vector3(Camera.main.ScreenToWorldPoint( new Vector3( 0, 0,0) ).x, Camera.main.ScreenToWorldPoint( new Vector3( 0, 0,0) ).y, cameraZPos); // 0px from left
		
		// Each frame re-docks the buttons so they follow the camera. Button i sits at the
		// bottom-left corner plus its extents, shifted right by 2*i half-widths. With half-widths
		// of 0.5, the buttons are centred 0.5, 1.5 and 2.5 from the corner's x, so they touch edge
		// to edge.
		for (int i = 0; i < children.Length; i++)		
			children[i].transform.position = leftMost + children[i].collider.bounds.extents + (2 * i * new Vector3(children[i].collider.bounds.extents.x, 0, 0));
	}
	
	public void OnClick()
	{
		Debug.Log("OnClick");
		SelectedUnitPrefab.Instance.SelectUnit(gameObject);
		
		for (int i = 0; i < reinforcements.Length; i++)
			children[i].gameObject.SetActive(true);
			
		float cameraZPos = -10;
		
		Vector3 leftMost = new Vector3(Camera.main.ScreenToWorldPoint( new Vector3( 0, 0,0) ).x, Camera.main.ScreenToWorldPoint( new Vector3( 0, 0,0) ).y, cameraZPos); // 0px from left

		for (int i = 0; i < reinforcements.Length; i++)		
			children[i].transform.position = leftMost + children[i].collider.bounds.extents + (2 * i * new Vector3(children[i].collider.bounds.extents.x, 0, 0));
			
		for (int i = 0; i < reinforcements.Length; i++)		
		{
			tk2dSprite img = children[i].transform.FindChild("ButtonGraphic").GetComponent<tk2dSprite>();			
			TextMesh txt = children[i].transform.FindChild("reinf_cost").GetComponent<TextMesh>();			
			txt.text = reinforcementsCosts[i].ToString();			
			img.SetSprite(  reinforcements[i].GetComponent<tk2dSprite>().Collection,  reinforcements[i].GetComponent<tk2dSprite>().Collection.GetSpriteIdByName("icon") );			
		}
	}
	
	public void DeClick()
	{
		for (int i = 0; i < reinforcements.Length; i++)
			children[i].gameObject.SetActive(false);
			
		selectedItem = -1;
		theMap.HighLightSpawningHexes(false, owningHexX, owningHexY);	

		SelectedUnitPrefab.Instance.Deselect();		
	}
	
	public void Clicked(int i)
	{
		selectedItem = i;						
		theMap.HighLightSpawningHexes(true, owningHexX, owningHexY);	
	}
	
	public bool Deploy(int x, int y)
	{
		Debug.Log("Deploying item: " + selectedItem + " with cost " + (selectedItem != -1 ? reinforcementsCosts[selectedItem].ToString() : "none"));
		// The hex must be a valid spawn hex within one step of the station on both axes. For a
		// station at (5,5), hex (6,4) passes and hex (7,5) fails.
		if (selectedItem != -1 && theMap.IsValidSpawnHex(x, y) && Mathf.Abs(x - owningHexX) < 2  && Mathf.Abs(y - owningHexY) < 2 ) // is this hex adjacent to base?			
		{
			if (reinforcementsCosts[selectedItem] <= HumanPlayer.Instance.cash)
			{
				HumanPlayer.Instance.cash -= reinforcementsCosts[selectedItem];
				if (HumanPlayer.Instance.cash < 0) 
					HumanPlayer.Instance.cash = 0;				

				WarUnit wu = Instantiate( reinforcements[selectedItem], theMap.GetMapPos(x, y), Quaternion.identity) as WarUnit;
				theMap.players[theMap.currentPlayer].AssignWarUnitOwnership(wu);
				// The clone is renamed to the prefab name, so save files, PromoteAll name matching
				// and PlayerProfile XP keys see the plain name.
				wu.name = reinforcements[selectedItem].name;
				wu.row = x; wu.column = y;
				
				return false;
			}
			return false;
		}
		
		return false;
	}
	
	public void Conquered(Player player)
	{
	}
}
