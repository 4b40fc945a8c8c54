/*
 * Plain data tree that XmlSerializer writes and reads for a save: map state in mapInfo, and
 * per-unit records for both sides in unitsInfo, each unit placed by grid x and y.
 */
using UnityEngine;

public class ManagerData
{
	public struct MapInfo
	{
		public string levelName;
		public float money;
		public bool Obj0, Obj1, Obj2;
		public string[] hexagonsThatShowTheirHiddenMines;
		public string[] hexagonsThatHaveTheirMinesRemoved;
		public string[] citiesConqueredByPlayer;
	}
	public MapInfo mapInfo;
	
	public struct UnitsInfo
	{				
		public Units[] germanUnits;
		public Units[] russianUnits;
	}
	public UnitsInfo unitsInfo;
	
	public class Units
	{
		public string name;
		public int x, y;
		public float unitSize;
		public int ammo;
		public int fuel;
		public bool isDoneAttackingThisTurn;
		public int movementLeft;
	}
}
