using UnityEngine;
using Xunit;

public class UtilsTests
{
	[Theory]
	[InlineData(1, 1, 45)]
	[InlineData(-1, 1, 135)]
	[InlineData(-1, -1, 225)]
	[InlineData(1, -1, 315)]
	public void AngleSignedGivesTheFacingSectorInEachQuadrant(float x, float y, float expected)
	{
		// as WarUnit picks a facing: the heading from +x, counter-clockwise on screen
		float angle = Utils.AngleSigned(new Vector3(x, y, 0), new Vector3(1, 0, 0), new Vector3(0, 0, -1));
		Assert.Equal(expected, angle, 3);
	}
}

public class SoundManagerTests : Play
{
	[Fact]
	public void SoundFxOffSilencesEffects()
	{
		Host.RegisterScene("sounds", () =>
		{
			SoundManager sm = new GameObject("SoundManager").AddComponent<SoundManager>();
			sm.clips = new[] { new AudioClip { name = "Reload" }, new AudioClip { name = "march" } };
			new GameObject("unit");
		});
		Start("sounds");
		AudioSource source = SoundManager.Instance.audio;
		SoundManager.Instance.PlayEffect(SoundManager.SoundType.Reload);
		Assert.True(source.isPlaying);
		Assert.Equal("Reload", source.clip.name);
		source.Stop();

		PlayerPrefs.SetInt("SoundFx", -1);
		SoundManager.Instance.PlayEffect(SoundManager.SoundType.Reload);
		SoundManager.Instance.PlaySoundContinously("march", Obj("unit"), true);
		Assert.False(source.isPlaying);
		Assert.False(Obj("unit").audio.isPlaying);
	}
}

public class AIPlayerTests : MissionPlay
{
	static void RunUntil(System.Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += Host.FrameTime) Host.Frame();
	}

	[Fact]
	public void TheAITurnRunsEveryAIUnitAndHandsTheTurnBack()
	{
		StartMission();
		WarUnit pz = Obj("Units/Pz38t").GetComponent<WarUnit>();
		AIController[] ais = AIPlayer.Instance.GetComponentsInChildren<AIController>();
		Do("click EndTurnButton", "wait 0.5");
		Assert.True(AIPlayer.Instance.Active);
		RunUntil(() => HumanPlayer.Instance.Active, 30);

		Assert.True(HumanPlayer.Instance.Active);
		Assert.False(AIPlayer.Instance.Active);
		Assert.Equal(0, HexMap.Instance.currentPlayer);
		Assert.Null(HexMap.Instance.selectedUnit);
		foreach (string name in new[] { "Units/Soviet/Inf_Strelki", "Units/Soviet/T26" })
			Assert.NotNull(Obj(name).GetComponent<AIController>().target);
		// the T-26 found the panzer in range and fired on it
		Assert.True(pz.unitSize < 10);
		NoExceptions();
	}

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

public class UndoTests : MissionPlay
{
	[Fact]
	public void UndoPutsTheUnitBackUntilResetForgetsTheMove()
	{
		StartMission();
		WarUnit gren = Obj("Units/Inf_Grenadiers").GetComponent<WarUnit>();
		Vector3 before = gren.transform.position;
		int movement = gren.movementLeft;
		Do("tap Units/Inf_Grenadiers", "tap HexMap/Hexagon26", "wait 2");
		Assert.Equal(26, gren.row * HexMap.Instance.columns + gren.column);

		UndoSystem.Instance.Undo();
		Assert.Equal((3, 1), (gren.row, gren.column));
		Assert.Equal(before, gren.transform.position);
		Assert.Equal(movement, gren.movementLeft);
		Assert.Same(gren, HexMap.Instance.GetWarUnitAtPos(3, 1));
		Assert.Null(HexMap.Instance.GetWarUnitAtPos(3, 2));

		Do("tap HexMap/Hexagon26", "wait 2");
		UndoSystem.Instance.Reset();
		UndoSystem.Instance.Undo();
		Assert.Equal((3, 2), (gren.row, gren.column));
		NoExceptions();
	}
}
