using UnityEngine;
using Xunit;

/// <summary>Tests that play a mission start at its briefing, or with the battle on.</summary>
public abstract class MissionPlay : Play
{
	protected const string Brest = "mission_01_Brest";

	/// <summary>Loads the mission and presses the briefing's start button, then waits out the supply bar's
	/// sweep (the bar ignores presses while it moves).</summary>
	protected void StartMission(string scene = Brest)
	{
		Start(scene);
		Do("click Briefing/start", "wait 2.5");
	}
}

public class MissionTests : MissionPlay
{
	[Fact]
	public void MissionWakesAtTheBriefingAndStartOpensTheBattle()
	{
		Start(Brest);
		Do("wait 2");
		NoExceptions();
		Assert.IsType<HumanPlayer>(HexMap.Instance.players[0]);
		Assert.IsType<AIPlayer>(HexMap.Instance.players[1]);
		Assert.True(HumanPlayer.Instance.Active);
		foreach (UnitManager.Unit u in UnitManager.Instance.units)
		{
			Assert.Same(u.unit, HexMap.Instance.GetWarUnitAtPos((int)u.position.x, (int)u.position.y));
			Assert.Equal(HexMap.Instance.GetMapPos(u.unit.row, u.unit.column).x - 0.01f, u.unit.transform.position.x, 3);
		}
		Assert.Equal(4, HumanPlayer.Instance.unitsUnderControl.Count);
		Assert.Equal(4, AIPlayer.Instance.unitsUnderControl.Count);
		Assert.True(Obj("Cities/Terespol").GetComponent<City>().isOccupied);
		Assert.False(Obj("Cities/Brest").GetComponent<City>().isOccupied);

		Assert.True(Obj("Briefing").activeSelf);
		Assert.False(ObjectivesManager.Instance.loaded);
		Assert.False(InputManager.Instance.IsInputEnabled);
		Assert.Equal("Take the city of Brest (Main) ", Obj("Briefing/Obj0/New Text").GetComponent<TextMesh>().text);
		Assert.Contains(Host.GuiDrawn, l => l.StartsWith("label: June 1941"));

		Do("click Briefing/start");
		Assert.False(Obj("Briefing").activeSelf);
		Assert.True(ObjectivesManager.Instance.loaded);
		Assert.True(InputManager.Instance.IsInputEnabled);
		Assert.True(Obj("CameraGUI/SupplyDepotBar2").activeSelf);
		Assert.False(Obj("CameraGUI/SupplyDepotBar").activeSelf);
		Do("wait 3");
		NoExceptions();
	}
}
