/*
 * Checks the password screen, the credits scene and the text loader through the Play harness,
 * reading the loaded scene and saved keys after each input.
 */
using UnityEngine;
using Xunit;

public class PasswordTests : Play
{
	[Fact]
	public void OnlyTheMagicWordOpensTheMenu()
	{
		// the game starts at the password screen
		Start(null);
		// The short wait runs frames so any scene change has taken place before Scene is read.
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
		// EndGame at 1 is what shows movie0, and the finished scroll must reset it to 0.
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
	public void DollarBecomesALineBreak()
	{
		TextManager.LoadLanguage("en");
		// Each dollar sign the loader reads becomes \n, so this entry yields two breaks.
		Assert.Equal("Reset all progress?\nThis cannot be undone.\n", TextManager.GetText("Button.ConfirmLong"));
	}
}
