using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each job that runs from its scene, as a player drives it.</summary>
public class JobTests
{
	[Fact]
	public void BootShowsBothLogosThenTheMovieThenTheTitle()
	{
		var p = new Play();
		p.Run(420);
		Assert.Equal(new[] { "scene: Logo", "scene: OpMovie", "scene: Title" }, p.Log.Where(l => l.StartsWith("scene")));
		// first run: a fresh save is written and its volumes applied
		Assert.Equal(0x35a1f75, PlayerPrefs.GetInt("CODE"));
		Assert.Contains("sound: play STRM_BGM01_THEME_SHOKU on BGM loop volume 0.75", p.Log);
		p.Press("Fire1", 20);
		Assert.Contains("sound: play WSD_SE01_START on SE volume 0.75", p.Log);
		Assert.Equal("MainMenu", Host.LoadedScene);
	}

	[Fact]
	public void ButtonASkipsTheLogos()
	{
		var p = new Play();
		int presses = 0;
		for (; Host.LoadedScene != "OpMovie" && presses < 200; presses++) p.Press("Fire1");
		Assert.True(presses < 60);
		p.Run(10);
		Assert.Equal("OpMovie", Host.LoadedScene);
		p.Press("Fire1", 2);	// the movie too
		Assert.Equal("Title", Host.LoadedScene);
	}

	[Fact]
	public void OptionsChangeResetEraseAndLeave()
	{
		var p = new Play("Option").Run(20);
		p.Press("Horizontal2=1");
		Assert.Equal(0.76f, p.Sys.Snd.Bgm.volume, 3);
		// the voice down to 0 and back to 1 plays again
		p.Press("Vertical2=-1").Press("Vertical2=-1").Run(300, "Horizontal2=-1").Press("Horizontal2=1");
		Assert.Equal("sound: play CRI_RAISICUESHEET_CRT_KOT on VOICE volume 0.01", p.Log.Last(l => l.Contains("VOICE")));
		for (int i = 0; i < 2; i++) p.Press("Vertical2=-1");
		p.Press("Horizontal2=-1");
		Assert.Contains("DataOn2", p.Textures);	// battle animation off
		Assert.Equal("sound: play WSD_SE06_MESSAGE02 on SE volume 1.00", p.Log.Last());
		// reset to defaults, through its yes/no
		for (int i = 0; i < 3; i++) p.Press("Vertical2=-1");
		p.Press("Fire1");
		Assert.Contains("初期設定に戻しますか？", p.Labels);
		p.Press("Horizontal2=-1").Press("Fire1");
		Assert.Equal(0.75f, p.Sys.Snd.Bgm.volume, 3);
		Assert.Contains("DataOff3", p.Textures);	// battle animation on again
		// erase all data: saved at once
		p.Sys.Wk.Sw.Unlock[1] = 1;
		p.Press("Vertical2=-1").Press("Fire1");
		Assert.Contains("すべてのデータを初期化します。よろしいですか？", p.Labels);
		p.Press("Horizontal2=-1").Press("Fire1", 3);
		Assert.Equal(0, p.Sys.Wk.Sw.Unlock[1]);
		Assert.Equal(0x35a1f75, PlayerPrefs.GetInt("CODE"));
		// leaving copies the values into the save block
		for (int i = 0; i < 8; i++) p.Press("Vertical2=1");
		p.Press("Horizontal2=-1");
		Assert.Equal(75, p.Sys.Wk.Sw.BgmVolume);
		p.Press("Fire2", 20);
		Assert.Equal(74, p.Sys.Wk.Sw.BgmVolume);
		Assert.Equal("MainMenu", Host.LoadedScene);
	}

	[Fact]
	public void CgShowsThePictureAndLeavesOnB()
	{
		var p = new Play("Cg").Run(20);
		Assert.Contains("Texture/bg/bg031", p.Textures);
		p.Press("Fire2", 20);
		Assert.Contains("sound: play WSD_SE03_CANCEL on SE volume 1.00", p.Log);
		Assert.Equal("MainMenu", Host.LoadedScene);
	}

	[Fact]
	public void Battle3DTestShowsUnitsEffectsThemeAndMovesTheCursor()
	{
		var p = new Play("Battle3D").Run(3);
		Assert.Equal(7, Host.Objects.Count(o => o.GetComponent<Unit>() != null));
		p.Run(1, "Fire1");
		Assert.Equal(14, Host.Objects.Count(o => o.GetComponent<Unit>() != null));
		p.Press("Fire2");
		Assert.Contains("sound: play STRM_BGM01_THEME_SHOKU on BGM loop volume 1.00", p.Log);
		p.Run(10, "Vertical2=-1");
		Assert.Equal(new Vector2(10f, 10f), Play.Find<Cursor>().FieldPos);
		Assert.Equal(new Vector2(10f, 10f), Play.Find<Map>().MapFieldPos);
	}
}
