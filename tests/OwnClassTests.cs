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
