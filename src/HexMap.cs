/*
 * Keeps the battle map as two grids indexed [row, column]: the Hexagon1 components found under
 * this object, and the WarUnit occupying each hex, where null means empty. Neighbours follow one
 * layout throughout: (x±1, y) and (x, y±1), plus (x±1, y-1) on even rows or (x±1, y+1) on odd
 * rows. Other code queries terrain and occupancy here, validates and highlights hexes, finds paths
 * and step distances, and reports moves and deaths so the unit grid stays in step. EndTurn only
 * sets a flag; Update calls ProcessEndTurn every frame, and it waits until every unit is idle
 * before activating the next player. Highlight flags and sprite ids on the hexagons drive the
 * border outlines drawn as Vectrosity splines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class HexMap : MonoBehaviour
{
	/// <summary>
	/// Pending actions, taken one at a time by ProcessActions. CanAIEndTurn reports true only while
	/// this is empty.
	/// </summary>
	private Queue<ActionProcessable> actions;
	private Dictionary<int, int> actionEvents;
	private int actionIndex;
	/// <summary>
	/// The entry most recently dequeued. Because this is a struct field, RegisterEventToActionID
	/// and CheckoutEventToActionID change its stored events count directly, and ProcessActions
	/// moves on only once that count is zero or below.
	/// </summary>
	private ActionProcessable currentProcessingAction;
	public bool updateContinously = false;
	public bool showDebugInfo = false;
	/// <summary>
	/// Material for the movement outline and for the aerial movement outline. The attack outline
	/// also uses matBorderAerial.
	/// </summary>
	public Material matBorderMove;
	public Material matBorderAerial;
	private HumanPlayer humanPlayer;
	private AIPlayer aiPlayer;
	/// <summary>
	/// Index into players. It advances by one modulo players.Length, so with two players it goes 0,
	/// 1, 0.
	/// </summary>
	public int currentPlayer;
	/// <summary>
	/// Filled in Awake with two entries: index 0 is the Player_Human object and index 1 the
	/// PlayerAI object.
	/// </summary>
	public Player[] players;
	/// <summary>
	/// Many queries depend on this. IsValidPathfindHex returns false and IsValidHighlightHex
	/// returns 0 while it is null, and the attack border, distance checks and ShowAttackable read
	/// its row, column and stats.
	/// </summary>
	public WarUnit selectedUnit;
	/// <summary>
	/// Coordinates of the last selection. MoveTo updates them to the destination after a successful
	/// move.
	/// </summary>
	public int selectedI;
	public int selectedJ;
	/// <summary>
	/// Read in Awake to size both grids, so the values must be final before Awake runs.
	/// </summary>
	public int rows = 10;
	public int columns = 10;
	/// <summary>
	/// Filled row-major from children named Hexagon0, Hexagon1 and so on. With 10 columns,
	/// Hexagon23 lands at [2, 3].
	/// </summary>
	public Hexagon1[,] hexagons;
	/// <summary>
	/// Occupancy grid. A bridge hex whose occupant leaves or dies gets its bridgeLink unit put back
	/// here, so a bridge shows as a unit in the grid.
	/// </summary>
	private WarUnit[,] units;
	[HideInInspector]
	public int startX;
	[HideInInspector]
	public int startY;
	[HideInInspector]
	public int EndX;
	[HideInInspector]
	public int EndY;
	/// <summary>
	/// Set by EndTurn and cleared by ProcessEndTurn once the turn actually changes. MoveTo and
	/// Action refuse to act while it is set.
	/// </summary>
	private bool isEndingTurn;
	/// <summary>
	/// Stays -1 until the end-turn button's scale is first captured. SignalEndTurn restores the
	/// scale only after that capture.
	/// </summary>
	private float initialEndButtonScale = -1.0f;
	private GameObject endTurnButton;
	private static HexMap instance;
	private Transform child1;
	public GameObject[] points;
	/// <summary>
	/// spline holds the movement outline and spline2 the attack outline. Each is replaced when its
	/// outline is redrawn and destroyed when it is deselected.
	/// </summary>
	private VectorLine spline;
	private VectorLine spline2;
	private bool comingFromZoneOfControlHex;
	/// <summary>
	/// When set, SelectUnitInQueue makes this unit the selection and then clears it.
	/// </summary>
	private WarUnit queueUnit;
	/// <summary>
	/// Filled by CheckForNearbyArtilery, where the first match wins. It is reset at the start of
	/// every EngageInLocalCombat.
	/// </summary>
	private WarUnit supportArtileryUnit;
	/// <summary>
	/// Once DoneMainObjective sets this, the next ProcessEndTurn starts the win sequence instead of
	/// passing the turn.
	/// </summary>
	private bool isDoneWithMainObjective;
	public WarUnit lastSelectedUnit;

	/// <summary>
	/// Returns the registered map. If none exists, it makes a new GameObject with a HexMap
	/// component; that component's Awake then registers it.
	/// </summary>
	public static HexMap Instance
	{
		get
		{
			if (HexMap.instance == null)
			{
				HexMap.instance = new GameObject("HexMap").AddComponent<HexMap>();
			}
			return HexMap.instance;
		}
	}

	private void OnDestroy()
	{
		// Only the registered instance clears the static, so destroying a stale second map does
		// not unregister the live one.
		if (HexMap.instance == this)
		{
			HexMap.instance = null;
		}
	}

	/// <summary>
	/// The grids must be allocated before the child lookup fills hexagons. Each lookup by name (the
	/// HexagonN children, Player_Human, PlayerAI and the camera's EndTurnButton) must find its
	/// object, or the chained GetComponent or gameObject call throws.
	/// </summary>
	private void Awake()
	{
		HexMap.instance = this;
		this.currentPlayer = 0;
		this.actions = new Queue<ActionProcessable>();
		this.actionEvents = new Dictionary<int, int>();
		this.units = new WarUnit[rows, columns];
		this.selectedUnit = null;
		this.hexagons = new Hexagon1[rows, columns];
		// Loop index i becomes row i / columns and column i % columns. IsUnderFog and
		// NumberOnMatrix rely on the same numbering.
		for (int i = 0; i < this.rows * this.columns; i++)
		{
			Hexagon1 component = base.transform.FindChild("Hexagon" + i).GetComponent<Hexagon1>();
			this.hexagons[i / this.columns, i % this.columns] = component;
		}
		this.players = new Player[2];
		this.players[0] = GameObject.Find("Player_Human").GetComponent<Player>();
		this.players[1] = GameObject.Find("PlayerAI").GetComponent<Player>();
		// Player 0, the human, starts as the active player.
		this.players[this.currentPlayer].Active = true;
		this.endTurnButton = Camera.main.transform.FindChild("EndTurnButton").gameObject;
	}

	/// <summary>
	/// With select true, starts an iTween ping-pong scale loop named endturn, going to 1.15 times
	/// the original scale over 0.6 s. With select false, restores the original scale and stops that
	/// tween. doneMainObj additionally switches the ButtonGraphic sprite to id 17. For example, an
	/// original scale of 2 pulses between 2 and 2.3.
	/// </summary>
	public void SignalEndTurn(bool select, bool doneMainObj = false)
	{
		if (select)
		{
			// The first call records the untouched scale, so every later pulse and restore is
			// relative to it rather than to a scale already mid-animation.
			if (this.initialEndButtonScale < 0f)
			{
				this.initialEndButtonScale = this.endTurnButton.transform.localScale.x;
			}
			Hashtable hashtable = new Hashtable();
			hashtable.Add("name", "endturn");
			hashtable.Add("scale", new Vector3(this.initialEndButtonScale * 1.15f, this.initialEndButtonScale * 1.15f, this.initialEndButtonScale * 1.15f));
			hashtable.Add("time", 0.6);
			hashtable.Add("easetype", iTween.EaseType.easeInOutQuint);
			hashtable.Add("looptype", iTween.LoopType.pingPong);
			iTween.ScaleTo(this.endTurnButton, hashtable);
		}
		else
		{
			if (this.initialEndButtonScale > 0f)
			{
				this.endTurnButton.transform.localScale = new Vector3(this.initialEndButtonScale, this.initialEndButtonScale, this.initialEndButtonScale);
			}
			// iTween.StopByName is only reached while an iTween component exists on the button.
			if (this.endTurnButton.GetComponent<iTween>())
			{
				iTween.StopByName("endturn");
			}
		}
		if (doneMainObj)
		{
			tk2dSprite component = this.endTurnButton.transform.FindChild("ButtonGraphic").GetComponent<tk2dSprite>();
			component.spriteId = 17;
		}
	}

	private void Start()
	{
		// A stored LoadedLevel of 1 means saved map state is reapplied. Hexes whose names appear
		// in the save lose their hidden mine object and are flagged as former mine hexes, the same
		// as DestroyHiddenMineAtHex but without the shrapnel effect. Hexes in the second list
		// reveal their hidden mine instead.
		if (PlayerPrefs.GetInt("LoadedLevel") == 1)
		{
			string[] hexagonsThatHaveTheirMinesRemoved = GameSateData.Instance.myData.mapInfo.hexagonsThatHaveTheirMinesRemoved;
			for (int i = 0; i < this.rows; i++)
			{
				for (int j = 0; j < this.columns; j++)
				{
					// Every hex is compared against every saved name, so the cost is rows ×
					// columns × names string comparisons.
					for (int k = 0; k < hexagonsThatHaveTheirMinesRemoved.Length; k++)
					{
						if (this.hexagons[i, j].name == hexagonsThatHaveTheirMinesRemoved[k])
						{
							Object.Destroy(this.hexagons[i, j].hiddenLandMine);
							this.hexagons[i, j].isFormerHexWithHiddenLandMine = true;
						}
					}
				}
			}
			// The same local is reused for the second list, the hexes whose hidden mines are
			// shown.
			hexagonsThatHaveTheirMinesRemoved = GameSateData.Instance.myData.mapInfo.hexagonsThatShowTheirHiddenMines;
			for (int l = 0; l < this.rows; l++)
			{
				for (int m = 0; m < this.columns; m++)
				{
					for (int n = 0; n < hexagonsThatHaveTheirMinesRemoved.Length; n++)
					{
						if (this.hexagons[l, m].name == hexagonsThatHaveTheirMinesRemoved[n])
						{
							this.hexagons[l, m].ShowHiddenMine();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// ProcessEndTurn runs first on every frame. The console flag is then set by rules in order,
	/// each later rule overriding the earlier ones. It starts on only when nothing is selected, and
	/// is forced on while the AI is active. It is then forced off when objectives are not loaded,
	/// when the supply bar is tweening or enabled, or when Time.timeScale is 0.
	/// </summary>
	private void Update()
	{
		this.ProcessEndTurn();
		Console.Instance.isOn = (this.selectedUnit == null);
		if (AIPlayer.Instance.Active)
		{
			Console.Instance.isOn = true;
		}
		if (!ObjectivesManager.Instance.loaded)
		{
			Console.Instance.isOn = false;
		}
		else
		{
			if (SupplyDepotBar.Instance)
			{
				if (SupplyDepotBar.Instance.GetComponent<iTween>())
				{
					Console.Instance.isOn = false;
				}
				if (SupplyDepotBar.Instance.isEnabled)
				{
					Console.Instance.isOn = false;
				}
			}
		}
		if (Time.timeScale == 0f)
		{
			Console.Instance.isOn = false;
		}
	}

	/// <summary>
	/// Returns 0 when terrain blocks the view, 1 when a unit stands in the way, and 2 when the line
	/// is clear. Samples run from the end hex toward the start hex, so whichever obstacle lies
	/// nearer the end decides the result. If a unit sits nearer the end and a forest nearer the
	/// start, the answer is 1.
	/// </summary>
	public int GetLOS(int startX, int startY, int EndX, int EndY, bool isSPG)
	{
		int num = 20;
		for (int i = 0; i < num; i++)
		{
			// Sample i is the point start × i/20 + end × (20 - i)/20. For i = 5 that is 25% start
			// and 75% end. i = 0 is the end centre itself, and the start centre (i = 20) is never
			// sampled.
			float x = this.GetMapPos(startX, startY).x * (float)i / (float)num + this.GetMapPos(EndX, EndY).x * (float)(num - i) / (float)num;
			float y = this.GetMapPos(startX, startY).y * (float)i / (float)num + this.GetMapPos(EndX, EndY).y * (float)(num - i) / (float)num;
			int num2 = 0;
			int num3 = 0;
			float num4 = 10000f;
			// Each sample is snapped to the hex with the nearest centre by scanning the whole
			// grid, so one call costs 20 × rows × columns distance checks.
			for (int j = 0; j < this.rows; j++)
			{
				for (int k = 0; k < this.columns; k++)
				{
					if (Vector2.Distance(new Vector2(x, y), new Vector2(this.GetMapPos(j, k).x, this.GetMapPos(j, k).y)) < num4)
					{
						num2 = j;
						num3 = k;
						num4 = Vector2.Distance(new Vector2(x, y), new Vector2(this.GetMapPos(j, k).x, this.GetMapPos(j, k).y));
					}
				}
			}
			// Samples that snap to the start or end hex are ignored, so the units at either end
			// never block their own line.
			if (num2 != startX || num3 != startY)
			{
				if (num2 != EndX || num3 != EndY)
				{
					if (this.hexagons[num2, num3].hexType == HexMap.HexType.Forest || this.hexagons[num2, num3].hexType == HexMap.HexType.Hills)
					{
						return 0;
					}
					if (this.hexagons[num2, num3].hexType == HexMap.HexType.BlackFuckingHole)
					{
						return 0;
					}
					// A unit only blocks when there is a selection, the shot is not flagged isSPG,
					// and the selected unit is not artillery.
					if (this.selectedUnit && this.units[num2, num3] != null && !isSPG && this.selectedUnit.unitType != WarUnit.UnitType.Artilery)
					{
						return 1;
					}
				}
			}
		}
		return 2;
	}

	/// <summary>
	/// No bounds check is made, so indices outside the grid throw IndexOutOfRangeException.
	/// </summary>
	public Vector3 GetMapPos(int x, int y)
	{
		return this.hexagons[x, y].transform.position;
	}

	/// <summary>
	/// defenseBonus is stored as a percentage, so 25 becomes 0.25. Out-of-range coordinates log a
	/// warning and give 1.
	/// </summary>
	public float GetDefenseBonusAtHex(int x, int y)
	{
		float result;
		if (x >= this.rows || x < 0 || y >= this.columns || y < 0)
		{
			Debug.LogWarning("Map out of bounds " + x + " " + y);
			result = 1f;
		}
		else
		{
			result = (float)this.hexagons[x, y].defenseBonus / 100f;
		}
		return result;
	}

	/// <summary>
	/// These getters index the arrays directly, so out-of-range coordinates throw.
	/// </summary>
	public City GetCityAtPos(int x, int y)
	{
		return this.hexagons[x, y].city;
	}

	public RailStation GetStationAtPos(int x, int y)
	{
		return this.hexagons[x, y].station;
	}

	public SupplyDepot GetDepotAtPos(int x, int y)
	{
		return this.hexagons[x, y].depot;
	}

	public WarUnit GetWarUnitAtPos(int x, int y)
	{
		return this.units[x, y];
	}

	public int GetRussiansNearHex(int x, int y)
	{
		return this.hexagons[x, y].russiansNearHex;
	}

	/// <summary>
	/// Scans row-major and returns the first cell holding wu as (row, column) floats, or (-1, -1)
	/// if the unit is not in the grid.
	/// </summary>
	public Vector2 GetHexagonOfUnit(WarUnit wu)
	{
		for (int i = 0; i < this.rows; i++)
		{
			for (int j = 0; j < this.columns; j++)
			{
				if (this.units[i, j] == wu)
				{
					return new Vector2((float)i, (float)j);
				}
			}
		}
		return new Vector2(-1f, -1f);
	}

	public void SetUnit(WarUnit unit)
	{
		this.selectedUnit = unit;
	}

	/// <summary>
	/// Inverse of the child numbering: with 10 columns, h = 23 gives (2, 3).
	/// </summary>
	public Vector2 NumberOnMatrix(int h)
	{
		return new Vector2((float)(h / this.columns), (float)(h % this.columns));
	}

	/// <summary>
	/// Keeps two separate flags. When the forEnemyRange highlight is first set, the hex's current
	/// sprite id is saved, and clearing it restores that sprite. Other calls just toggle
	/// isAttackHighlighted, which HighLightAttackBorder outlines. Out-of-range coordinates are
	/// ignored.
	/// </summary>
	public void HighlightAttackHex(bool select, int x, int y, bool forEnemyRange = false)
	{
		if (x < this.rows && y < this.columns && x >= 0 && y >= 0)
		{
			if (select)
			{
				if (forEnemyRange && !this.hexagons[x, y].isAttackHighlightedForEnemies)
				{
					this.hexagons[x, y].isAttackHighlightedForEnemies = true;
					this.hexagons[x, y].oldSpriteToChangeBackTo = this.hexagons[x, y].sprite.spriteId;
				}
				else
				{
					this.hexagons[x, y].isAttackHighlighted = true;
				}
			}
			else
			{
				if (forEnemyRange && this.hexagons[x, y].isAttackHighlightedForEnemies)
				{
					this.hexagons[x, y].isAttackHighlightedForEnemies = false;
					this.hexagons[x, y].sprite.spriteId = this.hexagons[x, y].oldSpriteToChangeBackTo;
				}
				else
				{
					this.hexagons[x, y].isAttackHighlighted = false;
				}
			}
		}
	}

	/// <summary>
	/// select doubles as the sprite id, and 3 counts as unhighlighted. A value of 1 marks the hex
	/// highlighted but is then drawn with sprite 3, so HighlightHex(1, x, y) gives isHighLighted
	/// true with sprite 3. Sprites 2 and 11 play the hex animation. Any other value stops it and
	/// resets the scale to 1, so no half-scaled frame is left.
	/// </summary>
	public void HighlightHex(int select, int x, int y)
	{
		if (x < this.rows && y < this.columns && x >= 0 && y >= 0)
		{
			this.hexagons[x, y].isHighLighted = (select != 3);
			if (select == 1)
			{
				select = 3;
			}
			this.hexagons[x, y].sprite.spriteId = select;
			if (select == 2 || select == 11)
			{
				this.hexagons[x, y].animation.Play();
			}
			else
			{
				this.hexagons[x, y].animation.Stop();
				this.hexagons[x, y].transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
	}

	/// <summary>
	/// A neighbour is outside the movement area when it is not highlighted. In aerial mode it is
	/// also outside unless its sprite is 3, which through HighlightHex means it was highlighted
	/// with select 1. No bounds check is made; callers only pass in-range neighbours.
	/// </summary>
	private bool IsOutsideBorder(int i, int j, bool aerial)
	{
		return (aerial && this.hexagons[i, j].sprite.spriteId != 3) || !this.hexagons[i, j].isHighLighted;
	}

	/// <summary>
	/// A neighbour lies outside the attack area when its step distance from the selected unit
	/// exceeds DamageRangeInfantry. A selected unit is required.
	/// </summary>
	private bool IsOutsideAttackBorder(int i, int j)
	{
		return this.ManhattanDistance(this.selectedUnit.row, this.selectedUnit.column, i, j) > this.selectedUnit.DamageRangeInfantry;
	}

	/// <summary>
	/// Collects edge points around the highlighted area, orders them into a loop and draws a closed
	/// spline. Corner offsets are ±0.07 by ±0.11 around the hex centre, and side points are ±0.15
	/// on x. Points are added on each side where the neighbour is outside the area or where the map
	/// ends. In aerial mode only hexes that pass the sprite 3 test contribute. Calling with select
	/// false only destroys the existing outline.
	/// </summary>
	public void HighLightMovementBorder(bool select, int width = 3, bool aerial = false)
	{
		if (!select)
		{
			VectorLine.Destroy(ref this.spline);
		}
		else
		{
			List<Vector3> list = new List<Vector3>();
			for (int i = 0; i < this.rows; i++)
			{
				for (int j = 0; j < this.columns; j++)
				{
					if (this.hexagons[i, j].isHighLighted)
					{
						if (!(aerial && this.hexagons[i, j].sprite.spriteId != 3))
						{
							// The first and last rows always get both top or bottom corners, and
							// they skip the neighbour tests, which also keeps i - 1 and i + 1
							// inside the grid.
							if (i == 0)
							{
								Debug.Log("adding UP: " + i + " " + j);
								list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, 0.11f, 0f));
								list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, 0.11f, 0f));
							}
							else
							{
								if (i == this.rows - 1)
								{
									Debug.Log("adding DOWN: " + i + " " + j);
									list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, -0.11f, 0f));
									list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, -0.11f, 0f));
								}
								else
								{
									// The same-column neighbour in the next or previous row sits
									// to the right on even rows and to the left on odd rows, so
									// the corner added depends on parity.
									if (this.IsOutsideBorder(i + 1, j, aerial))
									{
										if (i % 2 == 0)
										{
											Debug.Log("adding RD: " + i + " " + j);
											list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, -0.11f, 0f));
										}
										else
										{
											Debug.Log("adding LD: " + i + " " + j);
											list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, -0.11f, 0f));
										}
									}
									if (this.IsOutsideBorder(i - 1, j, aerial))
									{
										if (i % 2 == 0)
										{
											Debug.Log("adding RU: " + i + " " + j);
											list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, 0.11f, 0f));
										}
										else
										{
											Debug.Log("adding LU: " + i + " " + j);
											list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, 0.11f, 0f));
										}
									}
									// Diagonal neighbours are at column j - 1 on even rows and j +
									// 1 on odd rows, matching Pathfind. The column guard keeps
									// those indices in range.
									if (i % 2 == 0)
									{
										if (j > 0)
										{
											if (this.IsOutsideBorder(i - 1, j - 1, aerial))
											{
												Debug.Log("adding LU: " + i + " " + j);
												list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, 0.11f, 0f));
											}
											if (this.IsOutsideBorder(i + 1, j - 1, aerial))
											{
												Debug.Log("adding LD: " + i + " " + j);
												list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, -0.11f, 0f));
											}
										}
									}
									else
									{
										if (j < this.columns - 1)
										{
											if (this.IsOutsideBorder(i - 1, j + 1, aerial))
											{
												Debug.Log("adding RU: " + i + " " + j);
												list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, 0.11f, 0f));
											}
											if (this.IsOutsideBorder(i + 1, j + 1, aerial))
											{
												Debug.Log("adding RD: " + i + " " + j);
												list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, -0.11f, 0f));
											}
										}
									}
								}
							}
							// The edge columns always add the side point. Their corners are added
							// only on the row parity whose hexes reach that edge: even rows on the
							// left and odd rows on the right.
							if (j == 0)
							{
								list.Add(this.GetMapPos(i, j) + new Vector3(-0.15f, 0f, 0f));
								if (i % 2 == 0)
								{
									Debug.Log("adding LEFT: " + i + " " + j);
									list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, 0.11f, 0f));
									list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, -0.11f, 0f));
								}
							}
							else
							{
								if (j == this.columns - 1)
								{
									list.Add(this.GetMapPos(i, j) + new Vector3(0.15f, 0f, 0f));
									if (i % 2 != 0)
									{
										Debug.Log("adding RIGHT: " + i + " " + j);
										list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, 0.11f, 0f));
										list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, -0.11f, 0f));
									}
								}
								else
								{
									if (this.IsOutsideBorder(i, j - 1, aerial))
									{
										list.Add(this.GetMapPos(i, j) + new Vector3(-0.15f, 0f, 0f));
									}
									if (this.IsOutsideBorder(i, j + 1, aerial))
									{
										list.Add(this.GetMapPos(i, j) + new Vector3(0.15f, 0f, 0f));
									}
								}
							}
						}
					}
				}
			}
			// An empty list gives a warning and no new spline.
			if (list.Count < 1)
			{
				Debug.LogWarning("Border spline doesn't have enough points. Aborting.");
			}
			else
			{
				// Greedy ordering: for each position k, the nearest later point is swapped into k
				// + 1. For example, A(0,0), B(2,0), C(1,0) becomes A, C, B. This takes O(n²)
				// distance checks.
				float num = 1000f;
				int num2 = 0;
				for (int k = 0; k < list.Count - 1; k++)
				{
					num = 1000f;
					for (int l = k + 1; l < list.Count; l++)
					{
						if (Vector3.Distance(list[k], list[l]) < num)
						{
							num = Vector3.Distance(list[k], list[l]);
							num2 = l;
						}
					}
					Vector3 vector = list[num2];
					list[num2] = list[k + 1];
					list[k + 1] = vector;
				}
				// A step longer than 0.6 has its far point overwritten with the previous one, so
				// separate outlines do not get a long connecting stroke. Because the copy is then
				// compared with the next point, a run of far points all collapse onto the last
				// near one.
				for (int m = 0; m < list.Count - 1; m++)
				{
					if (Vector3.Distance(list[m], list[m + 1]) > 0.6f)
					{
						list[m + 1] = list[m];
					}
				}
				// The buffer holds count × 3 + 1 points because MakeSpline draws count × 3
				// segments, and the true argument closes the loop.
				this.spline = new VectorLine("Spline", new Vector3[list.Count * 3 + 1], null, (float)width, LineType.Continuous);
				if (!aerial)
				{
					this.spline.material = this.matBorderMove;
				}
				else
				{
					this.spline.material = this.matBorderAerial;
				}
				this.spline.MakeSpline(list.ToArray(), list.Count * 3, true);
				this.spline.Draw3D();
			}
		}
	}

	/// <summary>
	/// Works like HighLightMovementBorder. Here the hexes inside are those flagged
	/// isAttackHighlighted, and a neighbour counts as outside when it is beyond the selected unit's
	/// DamageRangeInfantry steps, whatever its flag. Long jumps are collapsed at 0.8 instead of
	/// 0.6. The outline always uses matBorderAerial, and AddEffectOnSpline is scheduled 0.05 s
	/// after drawing.
	/// </summary>
	public void HighLightAttackBorder(bool select, int width = 3, bool aerial = false)
	{
		if (!select)
		{
			VectorLine.Destroy(ref this.spline2);
		}
		else
		{
			List<Vector3> list = new List<Vector3>();
			for (int i = 0; i < this.rows; i++)
			{
				for (int j = 0; j < this.columns; j++)
				{
					if (this.hexagons[i, j].isAttackHighlighted)
					{
						if (i == 0)
						{
							list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, 0.11f, 0f));
							list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, 0.11f, 0f));
						}
						else
						{
							if (i == this.rows - 1)
							{
								list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, -0.11f, 0f));
								list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, -0.11f, 0f));
							}
							else
							{
								// IsOutsideAttackBorder reads selectedUnit, so interior attack
								// hexes need a selection.
								if (this.IsOutsideAttackBorder(i + 1, j))
								{
									if (i % 2 == 0)
									{
										list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, -0.11f, 0f));
									}
									else
									{
										list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, -0.11f, 0f));
									}
								}
								if (this.IsOutsideAttackBorder(i - 1, j))
								{
									if (i % 2 == 0)
									{
										list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, 0.11f, 0f));
									}
									else
									{
										list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, 0.11f, 0f));
									}
								}
								if (i % 2 == 0)
								{
									if (j > 0)
									{
										if (this.IsOutsideAttackBorder(i - 1, j - 1))
										{
											list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, 0.11f, 0f));
										}
										if (this.IsOutsideAttackBorder(i + 1, j - 1))
										{
											list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, -0.11f, 0f));
										}
									}
								}
								else
								{
									if (j < this.columns - 1)
									{
										if (this.IsOutsideAttackBorder(i - 1, j + 1))
										{
											list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, 0.11f, 0f));
										}
										if (this.IsOutsideAttackBorder(i + 1, j + 1))
										{
											list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, -0.11f, 0f));
										}
									}
								}
							}
						}
						if (j == 0)
						{
							list.Add(this.GetMapPos(i, j) + new Vector3(-0.15f, 0f, 0f));
							if (i % 2 == 0)
							{
								list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, 0.11f, 0f));
								list.Add(this.GetMapPos(i, j) + new Vector3(-0.07f, -0.11f, 0f));
							}
						}
						else
						{
							if (j == this.columns - 1)
							{
								list.Add(this.GetMapPos(i, j) + new Vector3(0.15f, 0f, 0f));
								if (i % 2 != 0)
								{
									list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, 0.11f, 0f));
									list.Add(this.GetMapPos(i, j) + new Vector3(0.07f, -0.11f, 0f));
								}
							}
							else
							{
								if (this.IsOutsideAttackBorder(i, j - 1))
								{
									list.Add(this.GetMapPos(i, j) + new Vector3(-0.15f, 0f, 0f));
								}
								if (this.IsOutsideAttackBorder(i, j + 1))
								{
									list.Add(this.GetMapPos(i, j) + new Vector3(0.15f, 0f, 0f));
								}
							}
						}
					}
				}
			}
			if (list.Count < 1)
			{
				Debug.LogWarning("Border spline doesn't have enough points. Aborting.");
			}
			else
			{
				float num = 1000f;
				int num2 = 0;
				for (int k = 0; k < list.Count - 1; k++)
				{
					num = 1000f;
					for (int l = k + 1; l < list.Count; l++)
					{
						if (Vector3.Distance(list[k], list[l]) < num)
						{
							num = Vector3.Distance(list[k], list[l]);
							num2 = l;
						}
					}
					Vector3 vector = list[num2];
					list[num2] = list[k + 1];
					list[k + 1] = vector;
				}
				for (int m = 0; m < list.Count - 1; m++)
				{
					if (Vector3.Distance(list[m], list[m + 1]) > 0.8f)
					{
						list[m + 1] = list[m];
					}
				}
				this.spline2 = new VectorLine("Spline", new Vector3[list.Count * 3 + 1], null, (float)width, LineType.Continuous);
				this.spline2.material = this.matBorderAerial;
				this.spline2.MakeSpline(list.ToArray(), list.Count * 3, true);
				this.spline2.Draw3D();
				base.Invoke("AddEffectOnSpline", 0.05f);
			}
		}
	}

	/// <summary>
	/// Finds the first GameObject named Vector Spline. It restarts that object's ReduceTransparency
	/// component if present, or adds one.
	/// </summary>
	private void AddEffectOnSpline()
	{
		GameObject gameObject = GameObject.Find("Vector Spline");
		if (gameObject)
		{
			if (gameObject.GetComponent<ReduceTransparency>())
			{
				gameObject.GetComponent<ReduceTransparency>().Restart();
			}
			else
			{
				gameObject.AddComponent<ReduceTransparency>();
			}
		}
	}

	/// <summary>
	/// These predicates index without a bounds check, so coordinates must already be inside the
	/// grid.
	/// </summary>
	public bool IsMineHex(int x, int y)
	{
		return this.hexagons[x, y].hexType == HexMap.HexType.Minefields;
	}

	public bool IsHiddenMineHex(int x, int y)
	{
		// True while the hex still references a mine object. DestroyHiddenMineAtHex and the load
		// path in Start destroy that object.
		return this.hexagons[x, y].hiddenLandMine != null;
	}

	public bool IsHedgehogHex(int x, int y)
	{
		return this.hexagons[x, y].hexType == HexMap.HexType.Hedgehogs;
	}

	public bool IsSwampHex(int x, int y)
	{
		return this.hexagons[x, y].hexType == HexMap.HexType.Swamp;
	}

	public bool IsCityHex(int x, int y)
	{
		return this.hexagons[x, y].city != null;
	}

	public bool IsRailStationHex(int x, int y)
	{
		return this.hexagons[x, y].station != null;
	}

	public bool IsDepotHex(int x, int y)
	{
		return this.hexagons[x, y].depot != null;
	}

	/// <summary>
	/// Out-of-range and empty hexes give false. Any occupant of another nation gives true,
	/// including a bridge unit stored in the grid.
	/// </summary>
	public bool IsEnemyInHex(int x, int y, WarUnit.Nation nat)
	{
		bool result;
		if (x < 0 || y < 0 || x >= this.rows || y >= this.columns)
		{
			result = false;
		}
		else
		{
			result = this.units[x, y] != null && this.units[x, y].nationType != nat;
		}
		return result;
	}

	public bool IsCoastHex(int x, int y)
	{
		return this.hexagons[x, y].isCoast;
	}

	public bool IsWaterHex(int x, int y)
	{
		return this.hexagons[x, y].isWater;
	}

	/// <summary>
	/// Empties the cell, but a bridge hex with a bridgeLink gets that unit back. MovedWarUnit,
	/// MoveTo and SpecialMoveTo repeat this restore for the hex a unit leaves.
	/// </summary>
	public void NotifyDeath(int x, int y)
	{
		this.units[x, y] = null;
		if (this.hexagons[x, y].isBridge && this.hexagons[x, y].bridgeLink != null)
		{
			this.units[x, y] = this.hexagons[x, y].bridgeLink;
		}
	}

	public bool IsHighlightedSupplyHex(int x, int y)
	{
		bool result;
		if (x < 0 || y < 0 || x >= this.rows || y >= this.columns)
		{
			result = false;
		}
		else
		{
			result = this.hexagons[x, y].isHighLighted;
		}
		return result;
	}

	/// <summary>
	/// Sprite 4 is what the supply highlight methods set when select is true.
	/// </summary>
	public bool IsHighlightedSupplyHex_NORMANDY(int x, int y)
	{
		bool result;
		if (x < 0 || y < 0 || x >= this.rows || y >= this.columns)
		{
			result = false;
		}
		else
		{
			result = (this.hexagons[x, y].sprite.spriteId == 4);
		}
		return result;
	}

	/// <summary>
	/// Checks in order: inside the grid, not BlackFuckingHole, no collider hit by a 10-unit ray
	/// starting 2 units back on z along the map's back direction, not Blocked, and a selection
	/// exists. Then Forest and Hedgehogs reject tanks and artillery, barbed wire rejects infantry,
	/// and water needs isOnWater. Finally the hex must be empty, hold the selected unit itself, or
	/// hold a bridge unit.
	/// </summary>
	public bool IsValidPathfindHex(int x, int y)
	{
		bool result;
		if (x < 0 || y < 0 || x >= this.rows || y >= this.columns)
		{
			result = false;
		}
		else
		{
			if (this.hexagons[x, y].hexType == HexMap.HexType.BlackFuckingHole)
			{
				result = false;
			}
			else
			{
				if (Physics.Raycast(this.GetMapPos(x, y) + new Vector3(0f, 0f, -2f), base.transform.TransformDirection(Vector3.back), 10f))
				{
					result = false;
				}
				else
				{
					if (this.hexagons[x, y].hexType == HexMap.HexType.Blocked)
					{
						result = false;
					}
					else
					{
						if (this.selectedUnit == null)
						{
							result = false;
						}
						else
						{
							if (this.hexagons[x, y].hexType == HexMap.HexType.Forest)
							{
								if (this.selectedUnit.unitType == WarUnit.UnitType.Tank || this.selectedUnit.unitType == WarUnit.UnitType.Artilery)
								{
									return false;
								}
							}
							if (this.hexagons[x, y].hexType == HexMap.HexType.Hedgehogs)
							{
								if (this.selectedUnit.unitType == WarUnit.UnitType.Tank || this.selectedUnit.unitType == WarUnit.UnitType.Artilery)
								{
									return false;
								}
							}
							if (this.hexagons[x, y].isBarbedWire && this.selectedUnit.unitType == WarUnit.UnitType.Infantry)
							{
								result = false;
							}
							else
							{
								if (this.hexagons[x, y].isWater && !this.selectedUnit.isOnWater)
								{
									result = false;
								}
								else
								{
									if (this.units[x, y] == null || this.units[x, y] == this.selectedUnit)
									{
										result = true;
									}
									else
									{
										if (this.units[x, y] != null && this.units[x, y].isBridge)
										{
											result = true;
										}
										else
										{
											result = false;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Out-of-range coordinates count as fogged. The hex is found by child name, whose number x ×
	/// columns + y matches the grid layout built in Awake.
	/// </summary>
	public bool IsUnderFog(int x, int y)
	{
		bool result;
		if (x < 0 || y < 0 || x >= this.rows || y >= this.columns)
		{
			result = true;
		}
		else
		{
			Hexagon1 component = base.transform.FindChild("Hexagon" + (x * this.columns + y)).GetComponent<Hexagon1>();
			result = component.IsUnderFog();
		}
		return result;
	}

	/// <summary>
	/// Reads the occupant directly, so the cell must hold a unit, or this throws
	/// NullReferenceException.
	/// </summary>
	public bool IsBridge(int x, int y)
	{
		return this.units[x, y].isBridge;
	}

	public bool IsForestHex(int x, int y)
	{
		// Logs the coordinates of a missing hex before the access below.
		if (this.hexagons[x, y] == null)
		{
			Debug.LogError("error on: " + x + " " + y);
		}
		return this.hexagons[x, y].hexType == HexMap.HexType.Forest;
	}

	/// <summary>
	/// Returns a HexHighlight code. It gives 0 with no selection and for hexes out of range,
	/// Blocked, BlackFuckingHole, fogged, or water the unit cannot enter. An occupied hex gives 3
	/// for the selected unit's own nation, or 2, 7 or 8 for enemy infantry, tank or artillery. An
	/// empty hex gives 1 for grass, 4 for hills, hedgehogs or swamp, 5 for forest and 6 for
	/// minefields. For example, an empty forest is 5 for infantry but 0 for a tank.
	/// </summary>
	public int IsValidHighlightHex(int x, int y)
	{
		int result;
		if (this.selectedUnit == null)
		{
			result = 0;
		}
		else
		{
			if (x < 0 || y < 0 || x >= this.rows || y >= this.columns || this.hexagons[x, y].hexType == HexMap.HexType.Blocked)
			{
				result = 0;
			}
			else
			{
				if (this.hexagons[x, y].hexType == HexMap.HexType.BlackFuckingHole)
				{
					result = 0;
				}
				else
				{
					if (this.IsUnderFog(x, y))
					{
						result = 0;
					}
					else
					{
						if (this.hexagons[x, y].isWater && !this.selectedUnit.isOnWater)
						{
							result = 0;
						}
						else
						{
							if (this.units[x, y] != null)
							{
								if (this.units[x, y].nationType == this.selectedUnit.nationType)
								{
									result = 3;
								}
								else
								{
									if (this.units[x, y].unitType == WarUnit.UnitType.Infantry)
									{
										result = 2;
									}
									else
									{
										if (this.units[x, y].unitType == WarUnit.UnitType.Tank)
										{
											result = 7;
										}
										else
										{
											if (this.units[x, y].unitType == WarUnit.UnitType.Artilery)
											{
												result = 8;
											}
											else
											{
												result = 0;
											}
										}
									}
								}
							}
							else
							{
								// Unit-type bans are checked before the terrain code: Forest and
								// Hedgehogs exclude tanks and artillery, and barbed wire excludes
								// infantry.
								if (this.hexagons[x, y].hexType == HexMap.HexType.Forest)
								{
									if (this.selectedUnit.unitType == WarUnit.UnitType.Tank || this.selectedUnit.unitType == WarUnit.UnitType.Artilery)
									{
										return 0;
									}
								}
								if (this.hexagons[x, y].isBarbedWire)
								{
									if (this.selectedUnit.unitType == WarUnit.UnitType.Infantry)
									{
										return 0;
									}
								}
								if (this.units[x, y] == null)
								{
									if (this.hexagons[x, y].hexType == HexMap.HexType.Hedgehogs)
									{
										if (this.selectedUnit.unitType == WarUnit.UnitType.Tank || this.selectedUnit.unitType == WarUnit.UnitType.Artilery)
										{
											return 0;
										}
									}
									if (this.hexagons[x, y].hexType == HexMap.HexType.Grasslands)
									{
										result = 1;
									}
									else
									{
										if (this.hexagons[x, y].hexType == HexMap.HexType.Hills || this.hexagons[x, y].hexType == HexMap.HexType.Hedgehogs || this.hexagons[x, y].hexType == HexMap.HexType.Swamp)
										{
											result = 4;
										}
										else
										{
											if (this.hexagons[x, y].hexType == HexMap.HexType.Forest)
											{
												result = 5;
											}
											else
											{
												if (this.hexagons[x, y].hexType == HexMap.HexType.Minefields)
												{
													result = 6;
												}
												else
												{
													result = 0;
												}
											}
										}
									}
								}
								else
								{
									result = 0;
								}
							}
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Has the same bounds, hole, ray and Blocked tests as IsValidPathfindHex, but requires an
	/// empty cell. It has no unit-type or water rules and needs no selection.
	/// </summary>
	public bool IsValidSpawnHex(int x, int y)
	{
		bool result;
		if (x < 0 || y < 0 || x >= this.rows || y >= this.columns)
		{
			result = false;
		}
		else
		{
			if (this.hexagons[x, y].hexType == HexMap.HexType.BlackFuckingHole)
			{
				result = false;
			}
			else
			{
				if (Physics.Raycast(this.GetMapPos(x, y) + new Vector3(0f, 0f, -2f), base.transform.TransformDirection(Vector3.back), 10f))
				{
					result = false;
				}
				else
				{
					if (this.units[x, y] != null)
					{
						result = false;
					}
					else
					{
						if (this.hexagons[x, y].hexType == HexMap.HexType.Blocked)
						{
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Touches only the six neighbours of (x, y), never the centre. Each valid spawn hex gets
	/// sprite 4 on select or 3 to clear. For odd x = 3 the diagonals are (2, y+1) and (4, y+1).
	/// </summary>
	public void HighLightSpawningHexes(bool select, int x, int y)
	{
		if (this.IsValidSpawnHex(x - 1, y))
		{
			this.HighlightHex(select ? 4 : 3, x - 1, y);
		}
		if (this.IsValidSpawnHex(x + 1, y))
		{
			this.HighlightHex(select ? 4 : 3, x + 1, y);
		}
		if (this.IsValidSpawnHex(x, y - 1))
		{
			this.HighlightHex(select ? 4 : 3, x, y - 1);
		}
		if (this.IsValidSpawnHex(x, y + 1))
		{
			this.HighlightHex(select ? 4 : 3, x, y + 1);
		}
		if (x % 2 == 0)
		{
			if (this.IsValidSpawnHex(x - 1, y - 1))
			{
				this.HighlightHex(select ? 4 : 3, x - 1, y - 1);
			}
			if (this.IsValidSpawnHex(x + 1, y - 1))
			{
				this.HighlightHex(select ? 4 : 3, x + 1, y - 1);
			}
		}
		else
		{
			if (this.IsValidSpawnHex(x - 1, y + 1))
			{
				this.HighlightHex(select ? 4 : 3, x - 1, y + 1);
			}
			if (this.IsValidSpawnHex(x + 1, y + 1))
			{
				this.HighlightHex(select ? 4 : 3, x + 1, y + 1);
			}
		}
	}

	/// <summary>
	/// Unlike HighLightSupplyHexes, this always measures from selectedUnit, so a selection is
	/// required. Only own-nation units fewer than 6 steps away are considered.
	/// </summary>
	public void HighLightSupplyHexes_NORMANDY(bool select)
	{
		for (int i = 0; i < this.rows; i++)
		{
			for (int j = 0; j < this.columns; j++)
			{
				if (this.units[i, j] != null && this.units[i, j].nationType == this.players[this.currentPlayer].nation && this.ManhattanDistance(this.selectedUnit.row, this.selectedUnit.column, i, j) < 6)
				{
					if (this.units[i, j].ShowSupplyInfo_NORMANDY(select))
					{
						this.HighlightHex(select ? 4 : 3, i, j);
					}
					else
					{
						if (!select)
						{
							this.HighlightHex(3, i, j);
							this.units[i, j].ShowSupplyInfo_NORMANDY(select);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// With a selected unit (a supplier), only own-nation units fewer than 6 steps from it are
	/// considered; with none (the supply bar, a depot), every own-nation unit. On deselect, units
	/// that return false are still reset to sprite 3 and told again.
	/// </summary>
	public void HighLightSupplyHexes(bool select, int supplyType)
	{
		for (int i = 0; i < this.rows; i++)
		{
			for (int j = 0; j < this.columns; j++)
			{
				if (this.units[i, j] != null && this.units[i, j].nationType == this.players[this.currentPlayer].nation && (this.selectedUnit == null || this.ManhattanDistance(this.selectedUnit.row, this.selectedUnit.column, i, j) < 6))
				{
					if (this.units[i, j].ShowSupplyInfo(select))
					{
						this.HighlightHex(select ? 4 : 3, i, j);
					}
					else
					{
						if (!select)
						{
							this.HighlightHex(3, i, j);
							this.units[i, j].ShowSupplyInfo(select);
						}
						else
						{
							Debug.Log("NOPE", this.units[i, j].gameObject);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Highlights every empty hex flagged isParatroop with sprite 4 on select, or clears it with 3.
	/// </summary>
	public void HighLightParatroopSupply(bool select)
	{
		for (int i = 0; i < this.rows; i++)
		{
			for (int j = 0; j < this.columns; j++)
			{
				if (this.units[i, j] == null && this.hexagons[i, j].isParatroop)
				{
					this.HighlightHex(select ? 4 : 3, i, j);
				}
			}
		}
	}

	private void HighLightAntiAerialGunCoverage(bool select)
	{
		AIPlayer.Instance.ShowAntiAerialCoverage(select);
	}

	/// <summary>
	/// Breadth-first search where every step costs 1. It returns the path as step offsets listed
	/// from the destination back to the start, or an empty list when the destination is not
	/// reached. The movement range only limits the search while the human player is active. A
	/// destination that fails IsValidPathfindHex, or lies beyond range, is dropped before the
	/// arrival test below and so gives an empty list.
	/// </summary>
	public List<Vector2> Pathfind(int startX, int startY, int destX, int destY, int movementRange)
	{
		this.comingFromZoneOfControlHex = false;
		List<Vector2> list = new List<Vector2>();
		List<Vector3> queue = new List<Vector3>();
		// visited marks hexes already queued. reachedBy records, per hex, which of eight direction
		// codes (0 to 7) reached it; -1 means it was never reached.
		bool[,] visited = new bool[this.rows, this.columns];
		int[,] reachedBy = new int[this.rows, this.columns];
		bool found = false;
		for (int i = 0; i < this.rows; i++)
		{
			for (int j = 0; j < this.columns; j++)
			{
				reachedBy[i, j] = -1;
				visited[i, j] = false;
			}
		}
		// The queue entry's z holds the cost so far. The start gets -1, so its own cost comes
		// out as 0.
		queue.Add(new Vector3(startX, startY, -1f));
		visited[startX, startY] = true;
		for (;;)
		{
			if (queue.Count == 0)
			{
				break;
			}
			// An entry's popped cost equals its step distance from the start: a neighbour d steps
			// away was enqueued with z = d - 1. With movementRange 2, hexes 3 steps away are
			// dropped when they reach the front.
			int cost = (int)queue[0].z + 1;
			if ((cost > movementRange && HumanPlayer.Instance.Active) || !this.IsValidPathfindHex((int)queue[0].x, (int)queue[0].y))
			{
				// A hex is dropped only when cost > 0, which means the start is always expanded.
				// This holds even when the start hex itself fails IsValidPathfindHex.
				if (cost > 0)
				{
					// Invalid or out-of-range hexes stay marked as visited, so they are never
					// re-queued and the search does not continue through them.
					queue.Remove(queue[0]);
					continue;
				}
			}
			// Neighbours are queued in direction order 0 to 3 and then the two parity diagonals.
			// The first hex to discover a neighbour fixes its reachedBy code, so ties between
			// equal-length paths follow that order.
			if (queue[0].x > 0f && !visited[(int)queue[0].x - 1, (int)queue[0].y])
			{
				reachedBy[(int)queue[0].x - 1, (int)queue[0].y] = 0;
				queue.Add(new Vector3(queue[0].x - 1f, queue[0].y, cost));
				visited[(int)queue[0].x - 1, (int)queue[0].y] = true;
			}
			if (queue[0].y > 0f && !visited[(int)queue[0].x, (int)queue[0].y - 1])
			{
				reachedBy[(int)queue[0].x, (int)queue[0].y - 1] = 1;
				queue.Add(new Vector3(queue[0].x, queue[0].y - 1f, cost));
				visited[(int)queue[0].x, (int)queue[0].y - 1] = true;
			}
			if (queue[0].x < this.rows - 1 && !visited[(int)queue[0].x + 1, (int)queue[0].y])
			{
				reachedBy[(int)queue[0].x + 1, (int)queue[0].y] = 2;
				queue.Add(new Vector3(queue[0].x + 1f, queue[0].y, cost));
				visited[(int)queue[0].x + 1, (int)queue[0].y] = true;
			}
			if (queue[0].y < this.columns - 1 && !visited[(int)queue[0].x, (int)queue[0].y + 1])
			{
				reachedBy[(int)queue[0].x, (int)queue[0].y + 1] = 3;
				queue.Add(new Vector3(queue[0].x, queue[0].y + 1f, cost));
				visited[(int)queue[0].x, (int)queue[0].y + 1] = true;
			}
			// Odd rows reach diagonals at column y + 1 (codes 4 and 5), and even rows at y - 1
			// (codes 6 and 7).
			if (queue[0].x % 2f == 1f)
			{
				if (queue[0].x > 0f && queue[0].y < this.columns - 1 && !visited[(int)queue[0].x - 1, (int)queue[0].y + 1])
				{
					reachedBy[(int)queue[0].x - 1, (int)queue[0].y + 1] = 4;
					queue.Add(new Vector3(queue[0].x - 1f, queue[0].y + 1f, cost));
					visited[(int)queue[0].x - 1, (int)queue[0].y + 1] = true;
				}
				if (queue[0].x < this.rows - 1 && queue[0].y < this.columns - 1 && !visited[(int)queue[0].x + 1, (int)queue[0].y + 1])
				{
					reachedBy[(int)queue[0].x + 1, (int)queue[0].y + 1] = 5;
					queue.Add(new Vector3(queue[0].x + 1f, queue[0].y + 1f, cost));
					visited[(int)queue[0].x + 1, (int)queue[0].y + 1] = true;
				}
			}
			else
			{
				if (queue[0].x > 0f && queue[0].y > 0f && !visited[(int)queue[0].x - 1, (int)queue[0].y - 1])
				{
					reachedBy[(int)queue[0].x - 1, (int)queue[0].y - 1] = 6;
					queue.Add(new Vector3(queue[0].x - 1f, queue[0].y - 1f, cost));
					visited[(int)queue[0].x - 1, (int)queue[0].y - 1] = true;
				}
				if (queue[0].x < this.rows - 1 && queue[0].y > 0f && !visited[(int)queue[0].x + 1, (int)queue[0].y - 1])
				{
					reachedBy[(int)queue[0].x + 1, (int)queue[0].y - 1] = 7;
					queue.Add(new Vector3(queue[0].x + 1f, queue[0].y - 1f, cost));
					visited[(int)queue[0].x + 1, (int)queue[0].y - 1] = true;
				}
			}
			// The arrival test comes after expansion, so the destination's own neighbours are
			// queued before the loop stops. The stop itself is unaffected.
			if (queue[0].x == destX && queue[0].y == destY)
			{
				found = true;
				break;
			}
			queue.Remove(queue[0]);
		}
		if (found)
		{
			int num2 = destX;
			int num3 = destY;
			// Walks back from the destination by undoing each recorded step. From (2, 2) to (2,
			// 4), both steps have code 3 and the list is [(0, 1), (0, 1)].
			while (num2 != startX || num3 != startY)
			{
				switch (reachedBy[num2, num3])
				{
				case 0:
					list.Add(new Vector2(-1f, 0f));
					num2++;
					break;
				case 1:
					list.Add(new Vector2(0f, -1f));
					num3++;
					break;
				case 2:
					list.Add(new Vector2(1f, 0f));
					num2--;
					break;
				case 3:
					list.Add(new Vector2(0f, 1f));
					num3--;
					break;
				case 4:
					list.Add(new Vector2(-1f, 1f));
					num2++;
					num3--;
					break;
				case 5:
					list.Add(new Vector2(1f, 1f));
					num2--;
					num3--;
					break;
				case 6:
					list.Add(new Vector2(-1f, -1f));
					num2++;
					num3++;
					break;
				case 7:
					list.Add(new Vector2(1f, -1f));
					num2--;
					num3++;
					break;
				}
			}
			return list;
		}
		return list;
	}

	/// <summary>
	/// Despite the name, this counts the steps of a walk across the hex grid. Each step moves one
	/// toward the target on x, y or both. A diagonal is only taken where the row parity allows one
	/// (odd row moving +y, even row moving -y); otherwise the step is on x only. From (0, 0) to (2,
	/// 2): (1, 0), then (2, 1), then (2, 2), giving 3. Coordinates beyond the checked bounds give
	/// 10000.
	/// </summary>
	public int ManhattanDistance(int xAI, int yAI, int xT, int yT)
	{
		int num = 0;
		Vector2 a = new Vector2((float)xAI, (float)yAI);
		if (xAI > this.rows || yAI > this.columns || xAI < 0 || yAI < 0)
		{
			num = 10000;
		}
		else
		{
			if (xT > this.rows || yT > this.columns || xT < 0 || yT < 0)
			{
				num = 10000;
			}
			else
			{
				int num2 = 0;
				int num3 = 0;
				// The loop ends when the walker reaches the target, so equal coordinates return 0.
				while (a != new Vector2((float)xT, (float)yT))
				{
					num2 = 0;
					num3 = 0;
					if (a.x < xT)
					{
						num2 = 1;
					}
					else
					{
						if (a.x > xT)
						{
							num2 = -1;
						}
					}
					if (a.y < yT)
					{
						num3 = 1;
					}
					else
					{
						if (a.y > yT)
						{
							num3 = -1;
						}
					}
					if (num2 == 0 || num2 == 0)
					{
						a += new Vector2((float)num2, (float)num3);
					}
					else
					{
						if (a.x % 2f == 1f && num3 == 1)
						{
							a += new Vector2((float)num2, (float)num3);
						}
						else
						{
							if (a.x % 2f == 0f && num3 == -1)
							{
								a += new Vector2((float)num2, (float)num3);
							}
							else
							{
								a += new Vector2((float)num2, 0f);
							}
						}
					}
					num++;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Returns the offset to an enterable neighbour farther from the target than the current hex, or
	/// zero if none is. Codes 0, 2, 3, 7 and 8 count as not enterable.
	/// </summary>
	public Vector2 MoveFromTarget(int xAI, int yAI, int xT, int yT)
	{
		Vector2 result = Vector2.zero;
		// Each candidate must be strictly farther than the best found so far, so on ties the
		// earlier direction in this fixed order is kept. Off-map neighbours score 10000, but
		// IsValidHighlightHex returns 0 for them, so they are never chosen.
		int num = this.ManhattanDistance(xAI, yAI, xT, yT);
		int num2 = this.ManhattanDistance(xAI - 1, yAI, xT, yT);
		if (num2 > num)
		{
			int num3 = HexMap.Instance.IsValidHighlightHex(xAI - 1, yAI);
			if (num3 != 0 && num3 != 2 && num3 != 3 && num3 != 7 && num3 != 8)
			{
				num = num2;
				result = new Vector2(-1f, 0f);
			}
		}
		num2 = this.ManhattanDistance(xAI + 1, yAI, xT, yT);
		if (num2 > num)
		{
			int num4 = HexMap.Instance.IsValidHighlightHex(xAI + 1, yAI);
			if (num4 != 0 && num4 != 2 && num4 != 3 && num4 != 7 && num4 != 8)
			{
				num = num2;
				result = new Vector2(1f, 0f);
			}
		}
		num2 = this.ManhattanDistance(xAI, yAI - 1, xT, yT);
		if (num2 > num)
		{
			int num5 = HexMap.Instance.IsValidHighlightHex(xAI, yAI - 1);
			if (num5 != 0 && num5 != 2 && num5 != 3 && num5 != 7 && num5 != 8)
			{
				num = num2;
				result = new Vector2(0f, -1f);
			}
		}
		num2 = this.ManhattanDistance(xAI, yAI + 1, xT, yT);
		if (num2 > num)
		{
			int num6 = HexMap.Instance.IsValidHighlightHex(xAI, yAI + 1);
			if (num6 != 0 && num6 != 2 && num6 != 3 && num6 != 7 && num6 != 8)
			{
				num = num2;
				result = new Vector2(0f, 1f);
			}
		}
		if (xAI % 2 == 1)
		{
			num2 = this.ManhattanDistance(xAI - 1, yAI + 1, xT, yT);
			if (num2 > num)
			{
				int num7 = HexMap.Instance.IsValidHighlightHex(xAI - 1, yAI + 1);
				if (num7 != 0 && num7 != 2 && num7 != 3 && num7 != 7 && num7 != 8)
				{
					num = num2;
					result = new Vector2(-1f, 1f);
				}
			}
			num2 = this.ManhattanDistance(xAI + 1, yAI + 1, xT, yT);
			if (num2 > num)
			{
				int num8 = HexMap.Instance.IsValidHighlightHex(xAI + 1, yAI + 1);
				if (num8 != 0 && num8 != 2 && num8 != 3 && num8 != 7 && num8 != 8)
				{
					num = num2;
					result = new Vector2(1f, 1f);
				}
			}
		}
		else
		{
			if (xAI % 2 == 0)
			{
				num2 = this.ManhattanDistance(xAI - 1, yAI - 1, xT, yT);
				if (num2 > num)
				{
					int num9 = HexMap.Instance.IsValidHighlightHex(xAI - 1, yAI - 1);
					if (num9 != 0 && num9 != 2 && num9 != 3 && num9 != 7 && num9 != 8)
					{
						num = num2;
						result = new Vector2(-1f, -1f);
					}
				}
				num2 = this.ManhattanDistance(xAI + 1, yAI - 1, xT, yT);
				if (num2 > num)
				{
					int num10 = HexMap.Instance.IsValidHighlightHex(xAI + 1, yAI - 1);
					if (num10 != 0 && num10 != 2 && num10 != 3 && num10 != 7 && num10 != 8)
					{
						num = num2;
						result = new Vector2(1f, -1f);
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Only acts on a unit at (x, y) whose nation differs from the human player's. It updates when
	/// the given distance is shorter than the one the unit last stored, or when it is 10000, which
	/// is passed to the damage methods as distance 1. The defence multiplier is
	/// AttackModifiers.DefenseMultiplier, times 10 under a smoke screen and 0.5 when flanked. For
	/// example, 1.0 with both gives 5.
	/// </summary>
	public void ShowAttackable(bool isShow, int x, int y, int distanceFromAttacker, bool brokenArrow)
	{
		if (!(this.selectedUnit == null))
		{
			if (!(x < 0 || y < 0 || x >= this.rows || y >= this.columns))
			{
				if (this.units[x, y] != null)
				{
					if (!(this.units[x, y].nationType == HumanPlayer.Instance.nation))
					{
						if (this.units[x, y].distanceFromDoer > distanceFromAttacker || distanceFromAttacker == 10000)
						{
							this.units[x, y].distanceFromDoer = distanceFromAttacker;
							int distance = (distanceFromAttacker != 10000) ? distanceFromAttacker : 1;
							if (this.units[x, y].unitType == WarUnit.UnitType.Tank)
							{
								this.units[x, y].ShowAttackable(isShow, this.selectedUnit.Health, this.selectedUnit.DamageTank(distance), this.selectedUnit.unitSize, this.selectedUnit.unitType, this.selectedUnit.IsEntrenched, this.selectedUnit.AttackModifiers.DefenseMultiplier * (float)((!this.selectedUnit.combatState.IsEnabled(WarUnit.CombatStates.SmokeScreen)) ? 1 : 10) * ((!this.selectedUnit.flanked) ? 1f : 0.5f), brokenArrow);
							}
							else
							{
								if (this.units[x, y].unitType == WarUnit.UnitType.Infantry)
								{
									this.units[x, y].ShowAttackable(isShow, this.selectedUnit.Health, this.selectedUnit.DamageInfantry(distance), this.selectedUnit.unitSize, this.selectedUnit.unitType, this.selectedUnit.IsEntrenched, this.selectedUnit.AttackModifiers.DefenseMultiplier * (float)((!this.selectedUnit.combatState.IsEnabled(WarUnit.CombatStates.SmokeScreen)) ? 1 : 10) * ((!this.selectedUnit.flanked) ? 1f : 0.5f), brokenArrow);
								}
							}
							if (this.units[x, y].unitType == WarUnit.UnitType.Artilery)
							{
								this.units[x, y].ShowAttackable(isShow, this.selectedUnit.Health, this.selectedUnit.DamageArtilery(distance), this.selectedUnit.unitSize, this.selectedUnit.unitType, this.selectedUnit.IsEntrenched, this.selectedUnit.AttackModifiers.DefenseMultiplier * (float)((!this.selectedUnit.combatState.IsEnabled(WarUnit.CombatStates.SmokeScreen)) ? 1 : 10) * ((!this.selectedUnit.flanked) ? 1f : 0.5f), brokenArrow);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes at the unit's own row and column, replacing whatever was stored there.
	/// </summary>
	public void RegisterWarUnit(WarUnit toRegister)
	{
		this.units[toRegister.row, toRegister.column] = toRegister;
	}

	/// <summary>
	/// Returns 0 when nothing is selected, 1 when sel is the selection, and -1 when another unit
	/// is.
	/// </summary>
	public int WhatIsSelected(WarUnit sel)
	{
		int result;
		if (this.selectedUnit != null)
		{
			if (this.selectedUnit == sel)
			{
				result = 1;
			}
			else
			{
				result = -1;
			}
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public void SelectWarUnit(int i, int j, bool select)
	{
		// The call is skipped only for a deselect whose row and column both differ from the stored
		// selection. A deselect matching either coordinate still goes through.
		if (!(this.selectedI != i && this.selectedJ != j && !select))
		{
			// The old selection is told it is deselected before the new one replaces it. The new
			// value can be null when the hex is empty.
			if (select && this.selectedUnit)
			{
				this.selectedUnit.SelectUnit(false);
			}
			this.selectedI = i;
			this.selectedJ = j;
			this.selectedUnit = (select ? this.units[i, j] : null);
			if (this.selectedUnit == null)
			{
				HumanPlayer.Instance.ShowSelectionUnderUnits(true);
			}
			else
			{
				HumanPlayer.Instance.ShowSelectionUnderUnits(false);
			}
		}
	}

	/// <summary>
	/// Before switching to the queued unit, the current selection and its target are set idle, and
	/// the queue slot is cleared.
	/// </summary>
	public bool SelectUnitInQueue()
	{
		bool result;
		if (this.queueUnit)
		{
			if (this.selectedUnit)
			{
				Debug.Log("not!");
				this.selectedUnit.IsIdle = true;
				if (this.selectedUnit.Target)
				{
					this.selectedUnit.Target.IsIdle = true;
				}
			}
			this.queueUnit.SelectUnit(true);
			this.queueUnit = null;
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public void SelectUnitQueue(WarUnit queuedUnit)
	{
	}

	public void RefreshSelected()
	{
		if (this.selectedUnit != null)
		{
			this.selectedUnit.RefreshSelect();
		}
	}

	/// <summary>
	/// Moves a unit in the grid only; the unit itself is not told to move. The bridge restore runs
	/// last so the source cell keeps its bridge.
	/// </summary>
	public void MovedWarUnit(int x1, int y1, int x2, int y2, WarUnit unit)
	{
		this.units[x1, y1] = null;
		this.units[x2, y2] = unit;
		if (this.hexagons[x1, y1].isBridge && this.hexagons[x1, y1].bridgeLink != null)
		{
			this.units[x1, y1] = this.hexagons[x1, y1].bridgeLink;
		}
	}

	/// <summary>
	/// x is the Russian count and y the German count kept on the hex.
	/// </summary>
	public Vector2 UpdateSurroundingUnits(int x, int y)
	{
		return new Vector2((float)this.hexagons[x, y].russiansNearHex, (float)this.hexagons[x, y].germansNearHex);
	}

	/// <summary>
	/// Sends +1 for arrival or -1 for departure, with the nation, to each of the six neighbouring
	/// hexes and to any unit standing on them. Neighbours off the map are skipped, and the hex at
	/// (x, y) itself is not notified.
	/// </summary>
	public void NotifyMovedUnit(int x, int y, bool coming, WarUnit.Nation nation)
	{
		if (x > 0)
		{
			this.hexagons[x - 1, y].NotifyUnitNear(coming ? 1 : -1, nation);
			if (this.units[x - 1, y])
			{
				this.units[x - 1, y].NotifyUnitNear(coming ? 1 : -1, nation);
			}
		}
		if (x < this.rows - 1)
		{
			this.hexagons[x + 1, y].NotifyUnitNear(coming ? 1 : -1, nation);
			if (this.units[x + 1, y])
			{
				this.units[x + 1, y].NotifyUnitNear(coming ? 1 : -1, nation);
			}
		}
		if (y > 0)
		{
			this.hexagons[x, y - 1].NotifyUnitNear(coming ? 1 : -1, nation);
			if (this.units[x, y - 1])
			{
				this.units[x, y - 1].NotifyUnitNear(coming ? 1 : -1, nation);
			}
		}
		if (y < this.columns - 1)
		{
			this.hexagons[x, y + 1].NotifyUnitNear(coming ? 1 : -1, nation);
			if (this.units[x, y + 1])
			{
				this.units[x, y + 1].NotifyUnitNear(coming ? 1 : -1, nation);
			}
		}
		if (x % 2 == 0)
		{
			if (x > 0 && y > 0)
			{
				this.hexagons[x - 1, y - 1].NotifyUnitNear(coming ? 1 : -1, nation);
				if (this.units[x - 1, y - 1])
				{
					this.units[x - 1, y - 1].NotifyUnitNear(coming ? 1 : -1, nation);
				}
			}
			if (x < this.rows - 1 && y > 0)
			{
				this.hexagons[x + 1, y - 1].NotifyUnitNear(coming ? 1 : -1, nation);
				if (this.units[x + 1, y - 1])
				{
					this.units[x + 1, y - 1].NotifyUnitNear(coming ? 1 : -1, nation);
				}
			}
		}
		else
		{
			if (x > 0 && y < this.columns - 1)
			{
				this.hexagons[x - 1, y + 1].NotifyUnitNear(coming ? 1 : -1, nation);
				if (this.units[x - 1, y + 1])
				{
					this.units[x - 1, y + 1].NotifyUnitNear(coming ? 1 : -1, nation);
				}
			}
			if (x < this.rows - 1 && y < this.columns - 1)
			{
				this.hexagons[x + 1, y + 1].NotifyUnitNear(coming ? 1 : -1, nation);
				if (this.units[x + 1, y + 1])
				{
					this.units[x + 1, y + 1].NotifyUnitNear(coming ? 1 : -1, nation);
				}
			}
		}
	}

	/// <summary>
	/// Refuses while a turn is ending and for a move to the unit's current hex. The grid changes
	/// only when the unit's own MoveTo returns true. After that, the old cell gets any bridge link
	/// back and the old neighbours are told of the departure.
	/// </summary>
	public void MoveTo(int x, int y, bool isNormalMovement = true)
	{
		if (this.isEndingTurn)
		{
			Debug.Log("No more action after end turn!", this.selectedUnit);
		}
		else
		{
			int row = this.selectedUnit.row;
			int column = this.selectedUnit.column;
			if (row == x && column == y)
			{
				Debug.Log("Useless move :<", this.selectedUnit);
			}
			else
			{
				if (this.players[this.currentPlayer] == AIPlayer.Instance)
				{
					if (this.selectedUnit.MoveTo(x, y, true))
					{
						if (this.selectedUnit.nationType == WarUnit.Nation.Russian)
						{
							// Russian units under AI control may stop elsewhere, so the grid uses
							// the AIController's moveTo cell instead of the requested one.
							x = (int)this.selectedUnit.GetComponent<AIController>().moveTo.x;
							y = (int)this.selectedUnit.GetComponent<AIController>().moveTo.y;
						}
						this.units[x, y] = this.selectedUnit;
						this.units[row, column] = null;
						this.selectedI = x;
						this.selectedJ = y;
						if (this.hexagons[row, column].isBridge && this.hexagons[row, column].bridgeLink != null)
						{
							this.units[row, column] = this.hexagons[row, column].bridgeLink;
						}
						this.NotifyMovedUnit(row, column, false, this.selectedUnit.nationType);
					}
					else
					{
						Debug.Log("Couldn't move, unknown reasons.", this.selectedUnit);
					}
				}
				else
				{
					if (this.selectedUnit.MoveTo(x, y, isNormalMovement))
					{
						// The human move is registered for undo with its old row and column before
						// the grid changes.
						UndoSystem.Instance.RegisterMove(this.selectedUnit, row, column);
						this.units[row, column] = null;
						this.units[x, y] = this.selectedUnit;
						this.selectedI = x;
						this.selectedJ = y;
						if (this.hexagons[row, column].isBridge && this.hexagons[row, column].bridgeLink != null)
						{
							this.units[row, column] = this.hexagons[row, column].bridgeLink;
						}
						this.NotifyMovedUnit(row, column, false, this.selectedUnit.nationType);
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the unit's old cell and stores it at (x1, y1), with no bridge restore. The break
	/// leaves only the column loop, so the scan carries on through later rows.
	/// </summary>
	public void ResetMyPositionTo(int x1, int y1, WarUnit unit)
	{
		for (int i = 0; i < this.rows; i++)
		{
			for (int j = 0; j < this.columns; j++)
			{
				if (this.units[i, j] == unit)
				{
					this.units[i, j] = null;
					Debug.Log("Setting " + unit.name + " to " + x1 + " " + y1 + " instead of " + i + " " + j);
					break;
				}
			}
		}
		this.units[x1, y1] = unit;
	}

	/// <summary>
	/// Uses the unit's current row and column as the source, so it must run before those fields
	/// change to the new hex.
	/// </summary>
	public void SpecialMoveTo(int x, int y, WarUnit hic)
	{
		this.units[hic.row, hic.column] = null;
		this.units[x, y] = hic;
		if (this.hexagons[hic.row, hic.column].isBridge && this.hexagons[hic.row, hic.column].bridgeLink != null)
		{
			this.units[hic.row, hic.column] = this.hexagons[hic.row, hic.column].bridgeLink;
		}
	}

	/// <summary>
	/// Fails, with a log line, while the turn is ending, for self-targeting, or when either unit is
	/// busy. On success both units are marked not idle before the combat coroutine starts, so no
	/// second action can claim them meanwhile.
	/// </summary>
	public bool Action(WarUnit doer, WarUnit receiver)
	{
		bool result;
		if (this.isEndingTurn)
		{
			Debug.Log("Action canceled: ending turn");
			result = false;
		}
		else
		{
			if (doer == receiver)
			{
				Debug.Log("Action canceled: cannot action on self");
				result = false;
			}
			else
			{
				if (!doer.IsIdle)
				{
					Debug.Log("Action canceled: " + doer.name + " not idle");
					result = false;
				}
				else
				{
					if (!receiver.IsIdle)
					{
						Debug.Log("Action canceled: " + receiver.name + " not idle", doer);
						result = false;
					}
					else
					{
						doer.NotIdle();
						receiver.NotIdle();
						base.StartCoroutine(this.EngageInLocalCombat(doer, receiver));
						result = true;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// First looks for own-nation artillery next to the receiver, checking the four straight
	/// neighbours before the two parity diagonals. If one is found, it fires on the attacker first
	/// and the attack waits for that to finish. After a 0.5 s pause, the attacker strikes the
	/// receiver.
	/// </summary>
	private IEnumerator EngageInLocalCombat(WarUnit doer, WarUnit receiver)
	{
		int x = receiver.row;
		int y = receiver.column;
		this.supportArtileryUnit = null;
		this.CheckForNearbyArtilery(x - 1, y, receiver.nationType);
		this.CheckForNearbyArtilery(x + 1, y, receiver.nationType);
		this.CheckForNearbyArtilery(x, y - 1, receiver.nationType);
		this.CheckForNearbyArtilery(x, y + 1, receiver.nationType);
		if (x % 2 == 0)
		{
			this.CheckForNearbyArtilery(x - 1, y - 1, receiver.nationType);
			this.CheckForNearbyArtilery(x + 1, y - 1, receiver.nationType);
		}
		else
		{
			this.CheckForNearbyArtilery(x - 1, y + 1, receiver.nationType);
			this.CheckForNearbyArtilery(x + 1, y + 1, receiver.nationType);
		}
		if (this.supportArtileryUnit != null)
		{
			Debug.Log("support!");
			this.supportArtileryUnit.NotIdle();
			// The attacker's distanceFromDoer is overwritten with its distance to the supporting
			// artillery, which that attack then uses.
			doer.distanceFromDoer = this.ManhattanDistance(doer.row, doer.column, this.supportArtileryUnit.row, this.supportArtileryUnit.column);
			yield return base.StartCoroutine(this.supportArtileryUnit.Attack(doer, false, doer.distanceFromDoer, true));
		}
		yield return new WaitForSeconds(0.5f);
		yield return base.StartCoroutine(doer.Attack(receiver, true, receiver.distanceFromDoer, false));
		yield break;
	}

	/// <summary>
	/// Skips out-of-range cells. Once supportArtileryUnit is set, later checks keep it, so the
	/// first match in EngageInLocalCombat's order wins.
	/// </summary>
	public void CheckForNearbyArtilery(int x, int y, WarUnit.Nation nation)
	{
		if (!(x < 0 || y < 0 || x >= this.rows || y >= this.columns))
		{
			if (!(this.supportArtileryUnit != null))
			{
				if (!(this.units[x, y] == null))
				{
					if (this.units[x, y].nationType == nation && this.units[x, y].unitType == WarUnit.UnitType.Artilery)
					{
						this.supportArtileryUnit = this.units[x, y];
					}
				}
			}
		}
	}

	public bool CheckAmbushFire(WarUnit target)
	{
		return this.hexagons[target.row, target.column].CheckAmbushFire(target);
	}

	/// <summary>
	/// No bounds check is made. The flag is cleared, a shrapnel effect plays at the hex, and the
	/// wire object is destroyed.
	/// </summary>
	public void DestroyBarbedWireAtHex(int x, int y)
	{
		if (this.hexagons[x, y].isBarbedWire)
		{
			this.hexagons[x, y].isBarbedWire = false;
			ScrollTextManager.Instance.ShowShrapnel(this.hexagons[x, y].transform.position);
			Object.Destroy(this.hexagons[x, y].barbedWire);
		}
	}

	public void ShowDiffusableMineAtHex(int x, int y, bool show)
	{
		if (!(x < 0 || y < 0 || x >= this.rows || y >= this.columns))
		{
			if (this.hexagons[x, y].hiddenLandMine != null)
			{
				this.hexagons[x, y].ShowDiffusableMine(show);
			}
		}
	}

	public void ShowHiddenMineAtHex(int x, int y)
	{
		if (!(x < 0 || y < 0 || x >= this.rows || y >= this.columns))
		{
			if (this.hexagons[x, y].hiddenLandMine != null)
			{
				this.hexagons[x, y].ShowHiddenMine();
			}
		}
	}

	/// <summary>
	/// Does the same as the load path in Start, plus a shrapnel effect. Nothing happens when the
	/// hex has no hidden mine.
	/// </summary>
	public void DestroyHiddenMineAtHex(int x, int y)
	{
		if (!(x < 0 || y < 0 || x >= this.rows || y >= this.columns))
		{
			if (this.hexagons[x, y].hiddenLandMine != null)
			{
				ScrollTextManager.Instance.ShowShrapnel(this.hexagons[x, y].transform.position);
				Object.Destroy(this.hexagons[x, y].hiddenLandMine);
				this.hexagons[x, y].isFormerHexWithHiddenLandMine = true;
			}
		}
	}

	public Hexagon1[,] GetAllHexagons()
	{
		return this.hexagons;
	}

	/// <summary>
	/// Adds or removes watcher.FireOnWatchedHexagon on the hex event matching the watched unit
	/// type. Removal with a new delegate works because delegates of the same target and method
	/// compare equal. Each add is a separate subscription, so two adds need two removes.
	/// </summary>
	public void RegisterWatch(bool select, int x, int y, WarUnit.UnitType watchForUnit, WarUnit watcher)
	{
		if (watchForUnit == WarUnit.UnitType.Infantry)
		{
			if (select)
			{
				this.hexagons[x, y].FireOnInfantry += new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
			}
			else
			{
				this.hexagons[x, y].FireOnInfantry -= new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
			}
		}
		if (watchForUnit == WarUnit.UnitType.Tank)
		{
			if (select)
			{
				this.hexagons[x, y].FireOnTank += new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
			}
			else
			{
				this.hexagons[x, y].FireOnTank -= new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
			}
		}
		if (watchForUnit == WarUnit.UnitType.Artilery)
		{
			if (select)
			{
				this.hexagons[x, y].FireOnArtilery += new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
			}
			else
			{
				this.hexagons[x, y].FireOnArtilery -= new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
			}
		}
	}

	/// <summary>
	/// Does nothing while the queue is empty. Otherwise the next entry is taken only when the
	/// current one's events count is zero or below. The initial default struct has 0 events, so the
	/// first entry is taken at once.
	/// </summary>
	public void ProcessActions()
	{
		if (!(this.actions.Count == 0))
		{
			if (this.currentProcessingAction.events <= 0)
			{
				this.ProcessAction();
			}
		}
	}

	private void ProcessAction()
	{
		this.currentProcessingAction = this.actions.Dequeue();
		Debug.Log(string.Concat(new object[]
		{
			"Processing action: ",
			this.currentProcessingAction.id,
			" ",
			this.currentProcessingAction.actionType
		}), base.gameObject);
		// An Attack entry starts with 2 events. When the receiver is already dying, both are
		// checked out here so the queue can move on.
		if (this.currentProcessingAction.actionType == HexMap.ActionType.Attack)
		{
			if (!this.currentProcessingAction.receiver.isDying)
			{
				base.StartCoroutine(this.currentProcessingAction.doer.Attack(this.currentProcessingAction.receiver, true, this.currentProcessingAction.distanceFromDoer, false));
			}
			else
			{
				this.CheckoutEventToActionID();
				this.CheckoutEventToActionID();
			}
		}
		else
		{
			if (this.currentProcessingAction.actionType == HexMap.ActionType.EndTurn)
			{
				if (this.selectedUnit != null)
				{
					this.selectedUnit.SelectUnit(false);
				}
				// Index Length - 1 is the last player, so reaching it ends a round and every
				// unit's turn is reset.
				if (this.currentPlayer == this.players.Length - 1)
				{
					for (int i = 0; i < this.rows; i++)
					{
						for (int j = 0; j < this.columns; j++)
						{
							if (this.units[i, j] != null)
							{
								this.units[i, j].ResetTurn();
							}
						}
					}
				}
				this.players[this.currentPlayer].Active = false;
				// Prefix increment and then modulo: with two players, 1 becomes 2 % 2 = 0.
				this.currentPlayer = ++this.currentPlayer % this.players.Length;
				this.CheckoutEventToActionID();
				this.players[this.currentPlayer].Active = true;
			}
			else
			{
				// A Moving entry selects its doer and moves it to the stored x, y. ProcessAction
				// has no branch for DropSupply.
				if (this.currentProcessingAction.actionType == HexMap.ActionType.Moving)
				{
					this.selectedUnit = this.currentProcessingAction.doer;
					this.currentProcessingAction.doer.MoveTo(this.currentProcessingAction.x, this.currentProcessingAction.y, true);
				}
			}
		}
	}

	public void RegisterEventToActionID()
	{
		this.currentProcessingAction.events++;
	}

	public void CheckoutEventToActionID()
	{
		this.currentProcessingAction.events--;
	}

	public void DoneMainObjective()
	{
		this.isDoneWithMainObjective = true;
		this.SignalEndTurn(true, true);
	}

	/// <summary>
	/// Runs every frame from Update while isEndingTurn is set. Returning early while any unit is
	/// busy means the same work is retried next frame until all are idle. The last player's end
	/// also ends the round: objectives advance and every unit's turn resets before the next player
	/// is activated.
	/// </summary>
	public void ProcessEndTurn()
	{
		if (this.isEndingTurn)
		{
			if (this.isDoneWithMainObjective)
			{
				base.StartCoroutine(ObjectivesManager.Instance.Win());
				this.isEndingTurn = false;
			}
			else
			{
				// Stops the end-turn button pulse on every frame while the turn change is pending.
				this.SignalEndTurn(false, false);
				for (int i = 0; i < this.rows; i++)
				{
					for (int j = 0; j < this.columns; j++)
					{
						if (this.units[i, j] != null && !this.units[i, j].IsIdle)
						{
							return;
						}
					}
				}
				if (this.currentPlayer == this.players.Length - 1)
				{
					ObjectivesManager.Instance.EndTurn();
					for (int k = 0; k < this.rows; k++)
					{
						for (int l = 0; l < this.columns; l++)
						{
							if (this.units[k, l] != null)
							{
								this.units[k, l].ResetTurn();
							}
						}
					}
				}
				SupplyDepotBar.Instance.Toggle("Untoggle");
				// SelectedUnitPrefab reports the selected unit or an open station or depot, and
				// DeselectAll closes either. The unit is remembered in lastSelectedUnit first.
				if (SelectedUnitPrefab.Instance.GetSelected() != null)
				{
					this.lastSelectedUnit = this.selectedUnit;
					InputManager.Instance.DeselectAll();
				}
				this.players[this.currentPlayer].Active = false;
				this.currentPlayer = ++this.currentPlayer % this.players.Length;
				this.isEndingTurn = false;
				this.players[this.currentPlayer].Active = true;
			}
		}
	}

	/// <summary>
	/// Captures the button's scale if not yet done, so a later SignalEndTurn(false) can restore it.
	/// The actual switch happens in ProcessEndTurn.
	/// </summary>
	public void EndTurn(string aux = "")
	{
		if (this.initialEndButtonScale < 0f)
		{
			this.initialEndButtonScale = this.endTurnButton.transform.localScale.x;
		}
		this.isEndingTurn = true;
	}

	public bool CanAIEndTurn()
	{
		return this.actions.Count == 0;
	}

	private void OnGUI()
	{
	}

	/// <summary>
	/// A queued unit of work. events counts the completions still awaited: 2 for an attack and 1
	/// otherwise. dist defaults to 10000, and x, y hold the destination for Moving.
	/// </summary>
	[System.Serializable]
	public struct ActionProcessable
	{
		public WarUnit doer;

		public WarUnit receiver;

		public HexMap.ActionType actionType;

		public int id;

		public int events;

		public int distanceFromDoer;

		public int x;

		public int y;

		public ActionProcessable(WarUnit d, WarUnit r, HexMap.ActionType a, int index, int dist = 10000, int x1 = 0, int y1 = 0)
		{
			this.doer = d;
			this.receiver = r;
			this.actionType = a;
			this.id = index;
			if (this.actionType == HexMap.ActionType.Attack)
			{
				this.events = 2;
			}
			else
			{
				this.events = 1;
			}
			this.distanceFromDoer = dist;
			this.x = x1;
			this.y = y1;
		}
	}

	/// <summary>
	/// ProcessAction handles Attack, EndTurn and Moving.
	/// </summary>
	public enum ActionType
	{
		Attack,
		EndTurn,
		Moving,
		DropSupply
	}

	/// <summary>
	/// Forest and Hills block line of sight. BlackFuckingHole blocks sight, pathing, highlighting
	/// and spawning. Blocked stops pathing, highlighting and spawning.
	/// </summary>
	public enum HexType
	{
		Grasslands,
		Hills,
		Forest,
		Blocked,
		Minefields,
		Hedgehogs,
		BlackFuckingHole,
		Swamp
	}

	// The codes IsValidHighlightHex returns, by what the AI makes of them (3 is a friendly unit).
	public enum HexHighlight
	{
		NoEntry = 0,
		Empty = 1,
		Enemy = 2,
		RunAway = 4,
		Objective = 5,
		BoostSupply = 6,
		EnemyAmbush = 7,
		EnemyArtilery = 8
	}

	public struct Hexagon
	{
		public bool isHighLighted;

		public tk2dSprite sprite;

		public WarUnit unit;

		public HexMap.HexType hexType;

		public City city;

		public RailStation station;

		public SupplyDepot depot;

		public Vector3 position;

		public int step;

		public bool isParatroop;

		public int defenseBonus;
	}
}
