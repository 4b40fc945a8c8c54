using UnityEngine;
using Xunit;

public class SplashTests : Play
{
	[Fact]
	public void LogoFadesThenTheMenuLoads()
	{
		Start("logos");
		Do("wait 1.25");
		float alpha = Obj("Main Camera/Sprite").GetComponent<Renderer>().material.GetFloat("_Alpha");
		Assert.InRange(alpha, 0.01f, 0.99f);
		Assert.False(Obj("Main Camera/SpriteIpad2").activeSelf);
		Do("wait 1");
		Assert.Equal("logos", Scene);
		Assert.Equal(7, Obj("Main Camera/Sprite").GetComponent<tk2dSprite>().spriteId);
		Do("wait 1");
		Assert.Equal("main_menu", Scene);
		NoExceptions();
	}

	[Fact]
	public void ClickSkipsToTheMenu()
	{
		Start("logos");
		Do("tap 480 320", "wait 0.1");
		Assert.Equal("main_menu", Scene);
	}
}
