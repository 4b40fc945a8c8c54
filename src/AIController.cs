/*
 * Chooses what an AI-controlled unit does on its turn. DetectEnemies2 runs a breadth-first search
 * over the hex grid from the unit's hex out to detectionRange, filling one slot per attackPriority
 * entry with the first visible enemy of that kind it meets. SelectBestTarget then walks the slots
 * in priority order to set target, isTargetInRange and moveTo. It moves toward optimalRange with
 * MoveAtEnemy2, or entrenches or flees when the estimated loss exceeds the unit's strength.
 * CheckEnemiesAfterMove repeats detection from the current hex and attacks through HexMap.Action
 * when allowed. Start must run first, since it allocates the arrays and queue the search reuses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIController : MonoBehaviour {

	public enum Behaviour
	{
		Defensive,
		Agressive
	}
	
	public enum TargetType
	{
		SupplyTruck,
		Infantry,
		Tank,
		Artilery
	}
	
	public bool canBeReinforced = true;
	/// <summary>
	/// Order sets preference, so index 0 is tried first; possibleTargets and
	/// attackDistanceForPossibleTarget are sized to it in Start and share its indices.
	/// </summary>
	public TargetType[] attackPriority;
	public int detectionRange = 5;
	public int optimalRange = 2;
	public Vector2 moveTo;
	public WarUnit target;
	private int targetDistance;
	public bool isTargetInRange;
	WarUnit[] possibleTargets;
	int[] attackDistanceForPossibleTarget;
	/// <summary>
	/// Step count per hex for the current search, where a negative value means not yet reached;
	/// fixed at 100 by 100 in Start.
	/// </summary>
	int[,] visitedHex;
	
	/// <summary>
	/// Queue entry for the search: a hex plus its step count from the start hex.
	/// </summary>
	struct pos
	{
		public pos(int a, int b, int c)
		{
			x = a;
			y = b;
			length = c;
		}
		public int x;
		public int y;
		public int length;
		
	}
	List<Vector2> possibleMovements;
	public int movement;
	public bool isRunningAway;
	public bool debugVerbose = false;
	Queue<pos> hexQueue;

	/// <summary>
	/// A matching slot takes wu only if it is still empty, so the first unit found per slot wins,
	/// and since the search reaches hexes in order of step count that is the nearest match. One
	/// unit can fill several slots, e.g. a medic that is also infantry fills both a SupplyTruck and
	/// an Infantry slot.
	/// </summary>
	void AddAsPossibleTarget(WarUnit wu, int distance)
	{
		if (debugVerbose)
		{
			Debug.Log("Added possible: " + wu);
		}
		for (int i = 0; i < attackPriority.Length; i++)
		{
			if (attackPriority[i] == TargetType.SupplyTruck && wu.isMedic && possibleTargets[i] == null)
			{
				possibleTargets[i] = wu;
					attackDistanceForPossibleTarget[i] = distance;
			}
			if (attackPriority[i] == TargetType.Infantry && wu.unitType == WarUnit.UnitType.Infantry && possibleTargets[i] == null)
			{
				possibleTargets[i] = wu;
					attackDistanceForPossibleTarget[i] = distance;
			}
			if (attackPriority[i] == TargetType.Artilery && wu.unitType == WarUnit.UnitType.Artilery && possibleTargets[i] == null)
			{
				possibleTargets[i] = wu;
					attackDistanceForPossibleTarget[i] = distance;
			}
			if (attackPriority[i] == TargetType.Tank && wu.unitType == WarUnit.UnitType.Tank && possibleTargets[i] == null)
			{
				possibleTargets[i] = wu;
					attackDistanceForPossibleTarget[i] = distance;
			}
		}
	}

	WarUnit thisUnit;
	// Use this for initialization
	void Start () {
		possibleTargets = new WarUnit[attackPriority.Length];
		attackDistanceForPossibleTarget = new int[attackPriority.Length];
		thisUnit = gameObject.GetComponent<WarUnit>();
		possibleMovements = new List<Vector2>();
		possibleMovements.Add(new Vector2(1,-1));
		possibleMovements.Add(new Vector2(1,0));
		possibleMovements.Add(new Vector2(1,1));
		possibleMovements.Add(new Vector2(0,1));
		possibleMovements.Add(new Vector2(-1,1));
		possibleMovements.Add(new Vector2(-1, 0));
		possibleMovements.Add(new Vector2(-1, -1));
		possibleMovements.Add(new Vector2(0, -1));
		hexQueue = new Queue<pos>();
		visitedHex = new int [100,100];
	}
	
	/// <summary>
	/// -1000 marks a hex as unreached; IsMoveValid only tests for a negative value.
	/// </summary>
	void ClearVisits()
	{
		for (int i = 0; i < 100; i++)
		for (int j = 0; j < 100; j++)
			visitedHex[i,j] = -1000;
	}

	/// <summary>
	/// Only Empty, Objective, RunAway and BoostSupply highlights count as enterable when
	/// MoveAtEnemy2 steps.
	/// </summary>
	bool ValidateMove(int currentX, int currentY)
	{
		var highlight = HexMap.Instance.IsValidHighlightHex(currentX, currentY);
		if (highlight == (int)HexMap.HexHighlight.RunAway || highlight == (int)HexMap.HexHighlight.Empty || highlight == (int)HexMap.HexHighlight.Objective || highlight == (int)HexMap.HexHighlight.BoostSupply)
			return true;
		return false;
	}

	public void DebugVerbose(string toPrint)
	{
		if (this.debugVerbose)
		{
			Debug.Log(ObjectivesManager.Instance.turnsPassed + " " + toPrint, this.gameObject);
		}
	}

	/// <summary>
	/// Greedy walk that writes its end hex to moveTo; xT,yT is the target hex and xAI,yAI the
	/// start. distanceToTarget is counted down or up by one per step until it equals optimalRange
	/// and is not re-measured. Each step takes the first enterable neighbour, in the order x-1,
	/// x+1, y-1, y+1, then the two parity diagonals, whose Manhattan distance to the target is
	/// strictly smaller when approaching or larger when retreating. If none qualifies, the walk
	/// stops where it is.
	/// </summary>
	public void MoveAtEnemy2(int xT, int yT, int xAI, int yAI, int distanceToTarget)
	{
		moveTo.x = xAI;
		moveTo.y = yAI;
		int currentX = xAI;
		int currentY = yAI;
		var currentDistance = HexMap.Instance.ManhattanDistance(xT, yT, xAI, yAI);
		// Starts at -1 so the first pass checks 0; with movementLeft 3 the unit moves at most
		// three hexes before steps >= 3 stops it.
		int steps = -1;
		// Farther than optimalRange means approach; otherwise the else branch backs away, and at
		// exactly optimalRange its loop never runs, so moveTo stays the start hex.
		if (distanceToTarget > optimalRange)
		{
			DebugVerbose("Moving TO " + target.name);
			while (distanceToTarget != optimalRange)
			{
				steps++;
				if (steps >= gameObject.GetComponent<WarUnit>().movementLeft)
				{
					moveTo.x = currentX;
					moveTo.y = currentY;
					return;
				}
				currentDistance = HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY);
	
				if (ValidateMove(currentX - 1, currentY) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY) < currentDistance)
				{
					currentX--;
					distanceToTarget--;
				} else if (ValidateMove(currentX + 1, currentY) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY) < currentDistance)
				{
					currentX++;
					distanceToTarget--;
				} else if (ValidateMove(currentX, currentY - 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY - 1) < currentDistance)
				{
					currentY--;
					distanceToTarget--;
				} else if (ValidateMove(currentX, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY + 1) < currentDistance)
				{
					currentY++;
					distanceToTarget--;
				} else
				{
					// Diagonal neighbours depend on column parity: even x uses y-1 and odd x uses
					// y+1, giving six neighbours, the same set DetectEnemies2 expands.
					if (currentX % 2 == 0) {
						if (ValidateMove(currentX - 1, currentY - 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY - 1) < currentDistance)
						{
							currentY--;
							currentX--;
							distanceToTarget--;
							continue;
						}
						if (ValidateMove(currentX + 1, currentY - 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY - 1) < currentDistance)
						{
							currentY--;
							currentX++;
							distanceToTarget--;
							continue;
						}
					} else {
						if (ValidateMove(currentX - 1, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY + 1) < currentDistance)
						{
							currentY++;
							currentX--;
							distanceToTarget--;
							continue;
						}
						if (ValidateMove(currentX + 1, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY + 1) < currentDistance)
						{
							currentY++;
							currentX++;
							distanceToTarget--;
							continue;
						}
					}


					moveTo.x = currentX;
					moveTo.y = currentY;
					break;
				}
	
			}
		} else
		{
			DebugVerbose("Moving FROM " + target.name);
			// With the -3 passed when fleeing and optimalRange 2, this needs five steps that each
			// increase the distance; it stops sooner after movementLeft steps, or when none does.
			while (distanceToTarget != optimalRange)
			{
				steps++;

				if (steps >= gameObject.GetComponent<WarUnit>().movementLeft)
				{
					moveTo.x = currentX;
					moveTo.y = currentY;
					break;
				}
				currentDistance = HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY);
				
				if (ValidateMove(currentX - 1, currentY) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY) > currentDistance)
				{
					currentX--;
					distanceToTarget++;
				} else if (ValidateMove(currentX + 1, currentY) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY) > currentDistance)
				{
					currentX++;
					distanceToTarget++;
				} else if (ValidateMove(currentX, currentY - 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY - 1) > currentDistance)
				{
					currentY--;
					distanceToTarget++;
				} else if (ValidateMove(currentX, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY + 1) > currentDistance)
				{
					currentY++;
					distanceToTarget++;
				} else
				{
					if (currentX % 2 == 0) {
						if (ValidateMove(currentX - 1, currentY - 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY - 1) > currentDistance)
						{
							currentY--;
							currentX--;
							distanceToTarget++;
							continue;
						}
						if (ValidateMove(currentX + 1, currentY - 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY - 1) > currentDistance)
						{
							currentY--;
							currentX++;
							distanceToTarget++;
							continue;
						}
					} else {
						if (ValidateMove(currentX - 1, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY + 1) > currentDistance)
						{
							currentY++;
							currentX--;
							distanceToTarget++;
							continue;
						}
						if (ValidateMove(currentX + 1, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY + 1) > currentDistance)
						{
							currentY++;
							currentX++;
							distanceToTarget++;
							continue;
						}
					}
					
					moveTo.x = currentX;
					moveTo.y = currentY;
					break;
				}
	
			}
		}
		// Written again after either loop so moveTo also holds the final hex when the loop ended
		// because distanceToTarget reached optimalRange.
		moveTo.x = currentX;
		moveTo.y = currentY;
	}
	
	/// <summary>
	/// Returns true only when an attack was carried out. Detection passes shootOnSight, so
	/// SelectBestTarget plans no approach move. The target must already be within the weapon range
	/// for its type, and any type other than Tank or Infantry uses DamageRangeArtilery.
	/// </summary>
	public bool CheckEnemiesAfterMove()
	{
		ClearTargets();
		DetectEnemies2(gameObject.GetComponent<WarUnit>().row, gameObject.GetComponent<WarUnit>().column, true);
		
		if (target == null)
			return false;
		
		int rangeToCome;
		if (target.unitType == WarUnit.UnitType.Tank)
			rangeToCome = gameObject.GetComponent<WarUnit>().DamageRangeTank;
		else if (target.unitType == WarUnit.UnitType.Infantry)
			rangeToCome = gameObject.GetComponent<WarUnit>().DamageRangeInfantry;
		else
			rangeToCome = gameObject.GetComponent<WarUnit>().DamageRangeArtilery;
		
		if (target != null)
		{
			targetDistance = HexMap.Instance.ManhattanDistance(gameObject.GetComponent<WarUnit>().row, gameObject.GetComponent<WarUnit>().column, target.row, target.column);
			if (targetDistance <= rangeToCome)
			{
				target.distanceFromDoer = targetDistance;
				WarUnit myUnit = gameObject.GetComponent<WarUnit>();
				// Set before any of the choices below, so it holds even when the unit entrenches
				// or does nothing.
				myUnit.IsIdle = true;
				
				float myPredictedDamage;
				int dis = targetDistance;
				if (myUnit.unitType == WarUnit.UnitType.Artilery)
					myPredictedDamage = target.DamageArtilery(dis);
				else if (myUnit.unitType == WarUnit.UnitType.Tank)
					myPredictedDamage = target.DamageTank(dis);
				else
					myPredictedDamage = target.DamageInfantry(dis);
				
				// Damage value times the target's unitSize rounded up, divided by this hex's
				// defense bonus. For example, 4 × CeilToInt(2.3)=3 / 2 gives 6, which beats health
				// 2 × unitSize 2 = 4.
				float iWillLose = myPredictedDamage * Mathf.CeilToInt(target.unitSize) / HexMap.Instance.GetDefenseBonusAtHex(myUnit.row, myUnit.column);
				
				// A unit named GOLIATH skips this check and goes straight to the attack test.
				if (iWillLose > myUnit.health * myUnit.unitSize && gameObject.name != "GOLIATH")
				{
					if (HexMap.Instance.GetDefenseBonusAtHex(myUnit.row, myUnit.column) > 1)
					{
						myUnit.TriggerAbility(WarUnit.SpecialAbilities.Entrench);
					}
				} else if (HexMap.Instance.GetLOS(myUnit.row, myUnit.column, target.row, target.column, myUnit.isSPG) > 0 || myUnit.isMobileArtilery || myUnit.unitType == WarUnit.UnitType.Artilery)
				{
					// Attacks only with line of sight unless the unit is artillery or mobile
					// artillery; on success the camera centres on this unit before the action
					// event is checked out.
					if (HexMap.Instance.Action(gameObject.GetComponent<WarUnit>(), target))
					{
						CameraScript.Instance.FocusOn(gameObject.transform.position, false);
						HexMap.Instance.CheckoutEventToActionID();
						return true;
					}
				}
			}
		}
		return false;
	}

	void ClearTargets()
	{
		for (int i = 0; i < attackPriority.Length; i++)
		{
			possibleTargets[i] = null;
		}
	}
	
	/// <summary>
	/// Walks the slots in attackPriority order. A target at exactly optimalRange, or any target
	/// when shootOnSight, is tested against the weapon range for its type. Otherwise MoveAtEnemy2
	/// plans an approach, and the first target the unit can actually move toward is kept. The loop
	/// stops at the first target that is in range and passes the loss estimate; if none does,
	/// target is left as the last non-empty slot examined.
	/// </summary>
	void SelectBestTarget(bool shootOnSight)
	{
		this.isTargetInRange = false;
		target = null;
		for (int bestTarget = 0; bestTarget < attackPriority.Length; bestTarget++)
		{
			if (possibleTargets[bestTarget] == null) continue;
			target = possibleTargets[bestTarget];
			if (shootOnSight)
			{
				Debug.Log("Setting target " + target + " for " + this.name);
			}
			if (attackDistanceForPossibleTarget[bestTarget] == optimalRange || shootOnSight)
			{
				if (possibleTargets[bestTarget].unitType == WarUnit.UnitType.Infantry && attackDistanceForPossibleTarget[bestTarget] <= gameObject.GetComponent<WarUnit>().DamageRangeInfantry)
				{
					this.isTargetInRange = true;
				}
				if (possibleTargets[bestTarget].unitType == WarUnit.UnitType.Tank && attackDistanceForPossibleTarget[bestTarget] <= gameObject.GetComponent<WarUnit>().DamageRangeTank)
				{
					this.isTargetInRange = true;
				}
				if (possibleTargets[bestTarget].unitType == WarUnit.UnitType.Artilery && attackDistanceForPossibleTarget[bestTarget] <= gameObject.GetComponent<WarUnit>().DamageRangeArtilery)
				{
					this.isTargetInRange = true;
				}
				target.distanceFromDoer = attackDistanceForPossibleTarget[bestTarget];
			} else
			{
				
				int trgX = target.row;
				int trgY = target.column;
				int meX = gameObject.GetComponent<WarUnit>().row;
				int meY = gameObject.GetComponent<WarUnit>().column;
				
				this.isTargetInRange = false;
				MoveAtEnemy2(trgX, trgY, meX, meY, attackDistanceForPossibleTarget[bestTarget]);
				// A planned move that leaves the unit on its own hex means this target cannot be
				// approached now, so the next priority is tried.
				if ( (int) this.moveTo.x == meX && (int) this.moveTo.y == meY)
					continue;
				// A reachable target ends the search with isTargetInRange false and the loss
				// estimate skipped.
				break;
			}
			
			float myPredictedDamage;
			int distance =	attackDistanceForPossibleTarget[bestTarget];
			WarUnit myUnit = gameObject.GetComponent<WarUnit>();
			
			if (myUnit.unitType == WarUnit.UnitType.Artilery)
				myPredictedDamage = target.DamageArtilery(distance);
			else if (myUnit.unitType == WarUnit.UnitType.Tank)
				myPredictedDamage = target.DamageTank(distance);
			else
				myPredictedDamage = target.DamageInfantry(distance);

			float iWillLose = myPredictedDamage * Mathf.CeilToInt(target.unitSize) / HexMap.Instance.GetDefenseBonusAtHex(myUnit.row, myUnit.column);
			
			// When outmatched, the unit entrenches if its hex gives a defense bonus above 1;
			// otherwise it sets isRunningAway and passes -3 so MoveAtEnemy2 backs away. Either way
			// the target counts as not in range and the loop moves to the next slot.
			if (iWillLose > myUnit.health * myUnit.unitSize && gameObject.name != "GOLIATH")
			{
				int trgX = target.row;
				int trgY = target.column;
				
				int meX = gameObject.GetComponent<WarUnit>().row;
				int meY = gameObject.GetComponent<WarUnit>().column;
				
				if (HexMap.Instance.GetDefenseBonusAtHex(myUnit.row, myUnit.column) > 1)
				{
					DebugVerbose("I will die from fighting " + target.name + ", better entrench");
					myUnit.TriggerAbility(WarUnit.SpecialAbilities.Entrench);
				} else
				{
					DebugVerbose("I will die from fighting " + target.name + ", better RUN");
					isRunningAway = true;
					this.MoveAtEnemy2(trgX, trgY, meX, meY, -3);
				}
				this.isTargetInRange = false;
			}
			
			if (this.isTargetInRange)
				break;
		}
	}
	
	/// <summary>
	/// Clears the slots and visit marks before each search so results never mix with an earlier
	/// call; callers pass the unit's row as x and column as y.
	/// </summary>
	public void DetectEnemies2(int x, int y, bool shootOnSight)
	{
		this.ClearTargets();
		this.isTargetInRange = false;
		hexQueue.Clear();
		ClearVisits();
		hexQueue.Enqueue(new pos(x, y, 0));
		visitedHex[x,y] = 0;
		while (hexQueue.Count > 0)
		{
			pos current = hexQueue.Dequeue();
			// Queue order gives non-decreasing step counts, so once one entry is past
			// detectionRange every later one is too.
			if (current.length > this.detectionRange)
				break;
			int highlight = HexMap.Instance.IsValidHighlightHex(current.x, current.y);
			
			// DamageRangeTank is used only to limit how far the search may pass through NoEntry
			// hexes.
			int attackDmgRange = gameObject.GetComponent<WarUnit>().DamageRangeTank;
			
			if (highlight == (int)HexMap.HexHighlight.Enemy || highlight == (int)HexMap.HexHighlight.EnemyAmbush || highlight == (int)HexMap.HexHighlight.EnemyArtilery)
			{
				// Camouflaged enemies are not added as targets, though the search still expands
				// past their hex.
				if (!HexMap.Instance.GetWarUnitAtPos(current.x, current.y).IsCamouflaged)
				{
					target = HexMap.Instance.GetWarUnitAtPos(current.x, current.y);
					targetDistance = current.length;
					AddAsPossibleTarget(target,targetDistance);
				}
			}

			// A NoEntry hex beyond DamageRangeTank steps is reached but not expanded; within that
			// range the search passes through it, so enemies behind it can still be found.
			if (highlight == (int)HexMap.HexHighlight.NoEntry && current.length > attackDmgRange)
			{
				continue;
			}
				if (IsMoveValid(current.x - 1, current.y))
			{
				// Marking on enqueue keeps each hex in the queue once, at its smallest step count.
				visitedHex[current.x - 1, current.y] = current.length + 1;
				hexQueue.Enqueue(new pos(current.x - 1, current.y, current.length + 1));
			}
			if (IsMoveValid(current.x + 1, current.y))
			{
				visitedHex[current.x + 1, current.y] = current.length + 1;
				hexQueue.Enqueue(new pos(current.x + 1, current.y, current.length + 1));
			}
			if (IsMoveValid(current.x, current.y - 1))
			{
				visitedHex[current.x, current.y - 1] = current.length + 1;
				hexQueue.Enqueue(new pos(current.x, current.y - 1, current.length + 1));
			}
			if (IsMoveValid(current.x, current.y + 1))
			{
				visitedHex[current.x, current.y + 1] = current.length + 1;
				hexQueue.Enqueue(new pos(current.x, current.y + 1, current.length + 1));
			}
			
			if (current.x % 2 == 0)
			{
				if (IsMoveValid(current.x - 1, current.y - 1))
				{
					visitedHex[current.x - 1, current.y - 1] = current.length + 1;
					hexQueue.Enqueue(new pos(current.x - 1, current.y - 1, current.length + 1));
				}
				if (IsMoveValid(current.x + 1, current.y - 1))
				{
					visitedHex[current.x + 1, current.y - 1] = current.length + 1;
					hexQueue.Enqueue(new pos(current.x + 1, current.y - 1, current.length + 1));
				}
			}
			else
			{
				if (IsMoveValid(current.x - 1, current.y + 1))
				{
					visitedHex[current.x - 1, current.y + 1] = current.length + 1;
					hexQueue.Enqueue(new pos(current.x - 1, current.y + 1, current.length + 1));
				}
				if (IsMoveValid(current.x + 1, current.y + 1))
				{
					visitedHex[current.x + 1, current.y + 1] = current.length + 1;
					hexQueue.Enqueue(new pos(current.x + 1, current.y + 1, current.length + 1));
				}
			}
			
		}
		this.SelectBestTarget(shootOnSight);
	}
	
	/// <summary>
	/// Rejects hexes off the map, hexes already reached, and BlackFuckingHole hexes unless this
	/// unit is artillery or mobile artillery.
	/// </summary>
	private bool IsMoveValid(int x, int y)
	{
		if (x < 0 || y < 0 || x >= HexMap.Instance.rows || y >= HexMap.Instance.columns)
			return false;
		if (HexMap.Instance.hexagons[x, y].hexType == HexMap.HexType.BlackFuckingHole 
			&& !thisUnit.isMobileArtilery && thisUnit.unitType != WarUnit.UnitType.Artilery)
		{
			return false;
		}
			
		return visitedHex[x, y] < 0;
	}
}
