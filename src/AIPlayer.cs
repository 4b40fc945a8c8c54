using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The computer side, on the scene object "PlayerAI". Becoming active runs its turn: every living
/// unit with an AIController acts in turn through it, then the turn is handed back with EndTurn.
/// </summary>
public class AIPlayer : Player
{
	static AIPlayer instance;

	/// <summary>
	/// Never creates an instance. Returns null until Awake has run.
	/// </summary>
	public static AIPlayer Instance {
		get {
			return instance;
		}
	}

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	public override void IsNowActive() {
		isActive = true;
		CameraScript.Instance.ShowPlayerTurn(1);
		StartCoroutine(PlayTurn());
	}

	/// <summary>
	/// A unit starts only when the one before it and that unit's target are idle again. Units that
	/// died meanwhile are skipped.
	/// </summary>
	IEnumerator PlayTurn() {
		List<WarUnit> turnUnits = new List<WarUnit>(unitsUnderControl);
		foreach (WarUnit unit in turnUnits) {
			if (!CanAct(unit)) continue;
			AIController ai = unit.GetComponent<AIController>();
			if (ai == null) continue;
			while (CanAct(unit) && !unit.IsIdle) yield return null;
			if (!CanAct(unit)) continue;

			HexMap.Instance.SetUnit(unit);
			ai.target = null;
			ai.moveTo = new Vector2(unit.row, unit.column);
			ai.DetectEnemies2(unit.row, unit.column, false);

			if (ai.isTargetInRange) {
				ai.CheckEnemiesAfterMove();
			} else if ((int)ai.moveTo.x != unit.row || (int)ai.moveTo.y != unit.column) {
				// On arrival the unit itself asks its AIController whether to fire.
				HexMap.Instance.MoveTo((int)ai.moveTo.x, (int)ai.moveTo.y);
			}
			yield return null;
			while (CanAct(unit) && (!unit.IsIdle || (unit.Target != null && !unit.Target.isDying && !unit.Target.IsIdle))) {
				yield return null;
			}
		}
		HexMap.Instance.SetUnit(null);
		while (!HexMap.Instance.CanAIEndTurn()) yield return null;
		HexMap.Instance.EndTurn();
	}

	bool CanAct(WarUnit unit) {
		return unit != null && !unit.isDying && unit.nationType == nation;
	}

	/// <summary>
	/// Called as each AI unit is removed. With none left alive, EliminateAllEnemies objectives are
	/// done.
	/// </summary>
	public void RussianDied() {
		int alive = 0;
		foreach (WarUnit unit in unitsUnderControl) {
			if (CanAct(unit)) alive++;
		}
		if (alive == 0) {
			ObjectivesManager.Instance.AllEnemiesDead();
		}
	}
}
