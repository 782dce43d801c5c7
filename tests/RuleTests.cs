/*
 * Checks the pad's trigger, hold and repeat timing, the save block's round trip through
 * PlayerPrefs with its checksum, and the sound channels' volumes, switches and looping.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on: pad timing, the save block and the sound channels.</summary>
public class RuleTests
{
	[Fact]
	public void PadTriggersOnceHoldsAndRepeats()
	{
		Scenes.Boot();
		var pad = new PadInfo();
		var repeats = new System.Collections.Generic.List<int>();
		for (int frame = 1; frame <= 25; frame++) {
			Input.Clear();
			Input.Set("Fire1", 1f);
			pad.Server();
			Assert.Equal(frame == 1, pad.IsTrigger((uint)PadInfo.BUTTON.A));
			Assert.True(pad.IsHold((uint)PadInfo.BUTTON.A));
			if (pad.IsRepeat((uint)PadInfo.BUTTON.A)) repeats.Add(frame);
		}
		// Repeat fires on the first held frame, again 12 frames later, and then every 4 frames.
		Assert.Equal(new[] { 1, 13, 17, 21, 25 }, repeats);
		Input.Clear();
		pad.Server();
		Assert.False(pad.IsHold((uint)PadInfo.BUTTON.A));
		// the stick repeats like a button past its dead zone
		Input.Set("Vertical", -0.5f);
		pad.Server();
		Assert.True(pad.IsStickRepeat((int)PadInfo.STICK.DOWN));
		// -0.5 on the stick counts as down, while -0.2 falls inside the dead zone.
		Input.Set("Vertical", -0.2f);
		pad.Server();
		Assert.False(pad.IsStickRepeat((int)PadInfo.STICK.DOWN));
	}

	[Fact]
	public void SaveKeepsValuesAndABadChecksumGivesAFreshSave()
	{
		Scenes.Boot();
		var wk = new Work();
		wk.InitSaveWork();
		wk.Sw.BgmVolume = 40;
		wk.Sw.Unlock[5] = 2;
		wk.SaveData();
		var loaded = new Work();
		loaded.LoadData();
		Assert.Equal(40, loaded.Sw.BgmVolume);
		Assert.Equal(2, loaded.Sw.Unlock[5]);
		// Changing one saved value breaks the checksum, so loading resets everything to defaults
		// and writes them back.
		PlayerPrefs.SetInt("BV", 41);
		loaded.LoadData();
		Assert.Equal(75, loaded.Sw.BgmVolume);
		Assert.Equal(0, loaded.Sw.Unlock[5]);
		Assert.Equal(75, PlayerPrefs.GetInt("BV"));
	}

	[Fact]
	public void SavedVolumesAreAppliedAtBoot()
	{
		var p = new Play();
		// This save is written before the 420 boot frames run, so a BGM volume of 0 keeps the
		// theme silent and an SE volume of 40 plays at 0.40.
		p.Sys.Wk.InitSaveWork();
		p.Sys.Wk.Sw.BgmVolume = 0;
		p.Sys.Wk.Sw.SeVolume = 40;
		p.Sys.Wk.SaveData();
		p.Run(420);
		Assert.Equal("Title", Host.LoadedScene);
		Assert.DoesNotContain(p.Log, l => l.Contains("STRM_BGM01_THEME_SHOKU"));
		p.Press("Fire1", 20);
		Assert.Contains("sound: play WSD_SE01_START on SE volume 0.40", p.Log);
		// effects at 0 stay off when the voice above 0 is applied after them
		p = new Play();
		p.Sys.Wk.InitSaveWork();
		p.Sys.Wk.Sw.SeVolume = 0;
		p.Sys.Wk.SaveData();
		p.Run(420).Press("Fire1", 20);
		Assert.DoesNotContain(p.Log, l => l.Contains("WSD_SE01_START"));
	}

	[Fact]
	public void SoundChannelsFollowTheirRules()
	{
		var snd = new Play().Sys.Snd;
		snd.PlayBgm(SoundMan.STRM_BGM03_MENU, false);
		Assert.True(snd.CheckPlayBgm());
		// An unlooped track replaces the first one and has ended after 130 frames.
		snd.PlayBgm(SoundMan.STRM_BGM17_CLEAR0, false);
		Assert.Equal("STRM_BGM17_CLEAR0", snd.Bgm.clip.name);
		Scenes.Hold("130");
		Assert.False(snd.CheckPlayBgm());
		snd.SetVolumeSe(0.3f);
		Assert.Equal(0.3f, snd.Se.volume);
		Assert.Equal(0.75f, snd.Bgm.volume);
		// OffSe keeps PlaySe silent until OnSe; OffBgm stops the track and keeps later PlayBgm
		// calls silent.
		snd.OffSe();
		snd.PlaySe(SoundMan.WSD_SE02_KETTEI);
		Assert.False(snd.Se.isPlaying);
		snd.OnSe();
		snd.PlaySe(SoundMan.WSD_SE02_KETTEI);
		Assert.True(snd.Se.isPlaying);
		snd.PlayBgm(SoundMan.STRM_BGM01_THEME_SHOKU);
		snd.OffBgm();
		Assert.False(snd.CheckPlayBgm());
		snd.PlayBgm(SoundMan.STRM_BGM01_THEME_SHOKU);
		Assert.False(snd.CheckPlayBgm());
	}
}
