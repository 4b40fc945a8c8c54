/*
 * Turns objective 2 of Brest into EliminateAllEnemies, then kills the AI's units one at a time
 * with a 3 s wait after each. The objective must be done only after the last death.
 */
using UnityEngine;
using Xunit;

public class AIPlayerTests : MissionPlay
{
	[Fact]
	public void TheLastAIUnitsDeathCompletesEliminateAllEnemies()
	{
		StartMission();
		ObjectivesManager.Objective goal = ObjectivesManager.Instance.objectives[2];
		goal.objectiveType = ObjectivesManager.ObjectiveType.EliminateAllEnemies;
		WarUnit[] russians = AIPlayer.Instance.unitsUnderControl.ToArray();
		for (int i = 0; i < russians.Length; i++)
		{
			russians[i].RecieveDamage(100000f, false);
			russians[i].ApplyDamageResult();
			Do("wait 3");
			Assert.Equal(i == russians.Length - 1, goal.IsDone);
		}
		NoExceptions();
	}
}
