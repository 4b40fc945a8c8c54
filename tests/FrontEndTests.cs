using System.IO;
using UnityEngine;
using Xunit;

public class PasswordTests : Play
{
	[Fact]
	public void OnlyTheMagicWordOpensTheMenu()
	{
		// the game starts at the password screen
		Start(null);
		Do("type letmein", "gui Try magic word", "wait 0.1");
		Assert.Equal("password", Scene);
		Do("type tester1", "gui Try magic word", "wait 0.1");
		Assert.Equal("main_menu", Scene);
		NoExceptions();
	}
}

public class CreditsTests : Play
{
	[Fact]
	public void ScrollEndsInTheMenuAndClearsEndGame()
	{
		PlayerPrefs.SetInt("EndGame", 1);
		Start("credits");
		Assert.True(Obj("Credits/movie0").activeSelf);
		Do("wait 250");
		Assert.Equal("main_menu", Scene);
		Assert.Equal(0, PlayerPrefs.GetInt("EndGame"));
		NoExceptions();
	}

	[Fact]
	public void MovieStaysHiddenWithoutEndGameAndBackReturns()
	{
		Start("credits");
		Assert.False(Obj("Credits/movie0").activeSelf);
		Do("click CreditsUICamera/Back", "wait 0.1");
		Assert.Equal("main_menu", Scene);
	}
}

public class TextManagerTests : Play
{
	[Fact]
	public void ShippedEnglishLoadsAndAnswers()
	{
		Assert.True(TextManager.LoadLanguage("en"));
		Assert.Equal("Campaign", TextManager.GetText("Button.Campaign"));
		Assert.Equal("", TextManager.GetText("No.Such.Key"));
		Assert.Equal("en", PlayerPrefs.GetString("loadedLanguage"));
	}

	[Fact]
	public void MissingLanguageKeepsTheTableLoadedBefore()
	{
		TextManager.LoadLanguage("en");
		Assert.False(TextManager.LoadLanguage("xx"));
		Assert.Equal("Campaign", TextManager.GetText("Button.Campaign"));
		Assert.Contains(Host.Log, l => l.Contains("Languages/xx file not found"));
	}

	[Fact]
	public void DollarBecomesALineBreak()
	{
		TextManager.LoadLanguage("en");
		Assert.Equal("Reset all progress?\nThis cannot be undone.\n", TextManager.GetText("Button.ConfirmLong"));
	}
}

public class SaveFileTests : Play
{
	[Fact]
	public void ManagerDataRoundTripsThroughTheSaveFile()
	{
		ManagerData data = new ManagerData();
		data.mapInfo.levelName = "mission_01_Brest";
		data.mapInfo.money = 345;
		data.mapInfo.Obj1 = true;
		data.unitsInfo.germanUnits = new[] { new ManagerData.Units { name = "Pz38t", x = 2, y = 3, unitSize = 7.5f, ammo = 4 } };
		GameStateXML.CreateXML("SaveData.xml", GameStateXML.SerializeObject(data, "ManagerData"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "SaveData.xml")));
		ManagerData back = (ManagerData)GameStateXML.DeserializeObject(GameStateXML.LoadXML("SaveData.xml"), "ManagerData");
		Assert.Equal("mission_01_Brest", back.mapInfo.levelName);
		Assert.Equal(345, back.mapInfo.money);
		Assert.True(back.mapInfo.Obj1);
		Assert.Equal("Pz38t", back.unitsInfo.germanUnits[0].name);
		Assert.Equal(7.5f, back.unitsInfo.germanUnits[0].unitSize);
	}
}
