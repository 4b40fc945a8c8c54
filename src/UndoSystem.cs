using UnityEngine;

/// <summary>
/// Remembers the last move of a unit so the scene's undo button can take it back. Anything that
/// must not be undone (an attack, a mine, a capture, a new selection) calls Reset.
/// </summary>
public class UndoSystem : MonoBehaviour
{
	static UndoSystem instance;

	public static UndoSystem Instance {
		get {
			return instance;
		}
	}

	WarUnit unit;
	int row;
	int column;
	Vector3 position;
	int movementLeft;
	int fuel;
	bool doneAttacking;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	bool CanUndo {
		get {
			return unit != null && !unit.isDying;
		}
	}

	/// <summary>
	/// Called as the move starts, while the unit still stands on the hex it leaves.
	/// </summary>
	public void RegisterMove(WarUnit unit, int row, int column) {
		this.unit = unit;
		this.row = row;
		this.column = column;
		position = unit.transform.position;
		movementLeft = unit.movementLeft;
		fuel = unit.fuel;
		doneAttacking = unit.isDoneAttackingThisTurn;
	}

	public void Reset() {
		unit = null;
	}

	/// <summary>
	/// Puts the unit back where it was before its last move, once it has stopped walking.
	/// </summary>
	public void Undo() {
		if (!CanUndo || !unit.IsIdle) {
			Debug.Log("Nothing to undo");
			return;
		}
		WarUnit movedUnit = unit;
		Reset();
		HexMap.Instance.NotifyMovedUnit(movedUnit.row, movedUnit.column, false, movedUnit.nationType);
		HexMap.Instance.ResetMyPositionTo(row, column, movedUnit);
		movedUnit.row = row;
		movedUnit.column = column;
		movedUnit.transform.position = position;
		movedUnit.movementLeft = movementLeft;
		movedUnit.fuel = fuel;
		// a unit that may not fire after moving may fire again where it stood
		movedUnit.isDoneAttackingThisTurn = doneAttacking;
		HexMap.Instance.NotifyMovedUnit(row, column, true, movedUnit.nationType);
		HexMap.Instance.RefreshSelected();
	}
}
