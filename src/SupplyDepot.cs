/*
 * Sells upgrades for a unit from a popup of tk2d buttons at a map depot. OnClick selects the depot
 * and shows the buttons. Clicked(i) stores the chosen slot and lights hexes on the HexMap. Deploy
 * charges HumanPlayer and raises one stat of the given unit. DeClick hides the buttons, clears the
 * slot and deselects. selectedItem is shared by these calls; -1 means no slot, so Deploy refuses
 * until Clicked has run.
 */
using UnityEngine;

public class SupplyDepot : MonoBehaviour
{
	public bool isOccupied;
	public WarUnit.Nation occupyingNation;
	public WarUnit[] reinforcements;
	public int[] reinforcementsCosts;
	private tk2dUIItem[] children;
	public float incomeOnCapture;
	[HideInInspector] public int owningHexX;
	[HideInInspector] public int owningHexY;
	private HexMap theMap;
	private int selectedItem = -1;
	
	void Start()
	{
		theMap = GameObject.Find("HexMap").GetComponent<HexMap>();
		// Button i is paired by index with reinforcements[i] and reinforcementsCosts[i], so both
		// arrays need at least as many entries as the buttons found here.
		children = transform.GetComponentsInChildren<tk2dUIItem>();
		for( int i = 0; i < children.Length; i++ )
		{
			children[i].gameObject.SetActive(false);
		}
	}
	void Update()
	{
		// hackish way to move the unit popup
		// so it always appears on the left side of the scr
		Vector3 bottomLeft = new Vector3 (
						   Camera.main.ScreenToWorldPoint (new Vector3 (0, 0, 0)).x ,
					       Camera.main.ScreenToWorldPoint (new Vector3 (0, 0, 0)).y  ,
						   -10
						   );
		
		for( int i = 0; i < children.Length; i++ )
		{
			// Each button sits its own half-size inside the bottom-left corner and then shifts
			// right by 2*i half-widths, so equal-width buttons line up edge to edge; with
			// extents.x 0.5, button 0 is centred 0.5 from the corner and button 1 at 1.5.
			children[i].transform.position = bottomLeft + children[i].collider.bounds.extents + 2 * i * new Vector3( children[i].collider.bounds.extents.x , 0 , 0 );
		}
	}
	public void OnClick()
	{
		// first select the supply depot, so the player knows what he's buying
		Debug.Log("OnClick " + name);
		SelectedUnitPrefab.Instance.SelectUnit(gameObject);
		
		// and then bring up the purchase popup
		for( int i = 0; i < children.Length; i++ )
		{
			children[i].gameObject.SetActive(true);
		}
		
		Vector3 bottomLeft = new Vector3 (
						   Camera.main.ScreenToWorldPoint (new Vector3 (0, 0, 0)).x ,
					       Camera.main.ScreenToWorldPoint (new Vector3 (0, 0, 0)).y  ,
						   -10
						   );
		
		for( int i = 0; i < children.Length; i++ )
		{
			children[i].transform.position = bottomLeft + children[i].collider.bounds.extents + 2 * i * new Vector3( children[i].collider.bounds.extents.x , 0 , 0 );
			
			// Each button needs a child named ButtonGraphic, whose sprite is swapped to the icon
			// sprite from the collection of the paired unit prefab.
			tk2dSprite graphic = children[i].transform.FindChild("ButtonGraphic").GetComponent<tk2dSprite>();
			graphic.SetSprite(reinforcements[i].GetComponent<tk2dSprite>().Collection,reinforcements[i].GetComponent<tk2dSprite>().Collection.GetSpriteIdByName("icon"));
		}
		
	}
	public void DeClick()
	{
		// thwart the player! hide reinforcements popup immediately
		for( int i = 0; i < children.Length; i++ )
		{
			children[i].gameObject.SetActive(false);
		}
		
		// also remove the hex highlight graphics
		theMap.HighLightSupplyHexes(false, selectedItem);
		selectedItem = -1;
		
		// And deselect the unit..
		SelectedUnitPrefab.Instance.Deselect();		
	}
	public void Clicked(int i)
	{
		Debug.Log("Deploying Item " + i);
		selectedItem = i;

		theMap.HighLightSupplyHexes(true, selectedItem);
	}
	// Returns false if play not possible
	public bool Deploy( WarUnit wu )
	{
		Debug.Log("Deploying item: " + selectedItem);
		// Nothing is charged unless a slot is chosen, a unit is given and cash covers the cost.
		// Slot 0 adds one ammo, slot 1 one fuel and slot 2 one unitSize, and a higher slot is
		// charged with no stat change. selectedItem is kept, so repeated calls buy the same item
		// again.
		if( selectedItem != -1 )
		{
			if( wu != null )
			{
				if (HumanPlayer.Instance.cash >= reinforcementsCosts[selectedItem])
				{
					HumanPlayer.Instance.cash -= reinforcementsCosts[selectedItem];
					if( HumanPlayer.Instance.cash < 0 )
					{
						HumanPlayer.Instance.cash = 0;
					}
					// selectedItem = 0?
					if( selectedItem == 0 )
					{
						wu.ammo++;
					}
					
					// selectedItem = 1?
					if( selectedItem == 1 )
					{
						wu.fuel++;
					}
					
					// selectedItem = 2?
					if( selectedItem == 2 )
					{
						wu.unitSize++;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		
		return false;
	}
	public void Conquered( Player player )
	{
	
	}
}
