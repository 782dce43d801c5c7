using UnityEngine;

/// <summary>
/// The sound manager on the sound prefab that Main creates once. Music, effects and voices each
/// play on their own AudioSource; the clip of a cue is loaded from Resources "Sound/" plus its
/// name. A channel that is off stays silent until it is turned on again.
/// </summary>
public class SoundMan : MonoBehaviour
{
	// BGM
	public const int STRM_BGM01_THEME_SHOKU	= 0;
	public const int STRM_BGM03_MENU		= 1;
	public const int STRM_BGM17_CLEAR0		= 2;
	public const int STRM_BGM18_GAMEOVER0	= 3;
	// SE
	public const int WSD_SE01_START			= 4;
	public const int WSD_SE02_KETTEI		= 5;
	public const int WSD_SE03_CANCEL		= 6;
	public const int WSD_SE06_MESSAGE		= 7;
	public const int WSD_SE06_MESSAGE02		= 8;
	public const int WSD_SE08_PAGE01		= 9;
	public const int WSD_SE08_PAGE02		= 10;
	public const int WSD_SE58_MIKATA		= 11;
	public const int WSD_SE69_PANCH			= 12;
	// VOICE
	public const int CRI_RAISICUESHEET_CRT_KOT	= 13;

	// Clip names by cue number.
	private static string[] CueName = {
		"STRM_BGM01_THEME_SHOKU", "STRM_BGM03_MENU", "STRM_BGM17_CLEAR0", "STRM_BGM18_GAMEOVER0",
		"WSD_SE01_START", "WSD_SE02_KETTEI", "WSD_SE03_CANCEL", "WSD_SE06_MESSAGE", "WSD_SE06_MESSAGE02",
		"WSD_SE08_PAGE01", "WSD_SE08_PAGE02", "WSD_SE58_MIKATA", "WSD_SE69_PANCH",
		"CRI_RAISICUESHEET_CRT_KOT"
	};

	public AudioSource Bgm;		// 音楽
	public AudioSource Se;		// 効果音
	public AudioSource Voice;	// ボイス

	private bool m_BgmOn = true;
	private bool m_SeOn = true;
	private bool m_VoiceOn = true;

	private void Play(AudioSource ch, bool on, int no, bool loop)
	{
		if (!on) return;
		ch.Stop();
		ch.clip = Resources.Load("Sound/" + CueName[no]) as AudioClip;
		ch.loop = loop;
		ch.Play();
	}

	// 音楽は再生中の音楽と入れ替わる
	public void PlayBgm(int no, bool loop = true) { Play(Bgm, m_BgmOn, no, loop); }
	public void PlaySe(int no, bool loop = false) { Play(Se, m_SeOn, no, loop); }
	public void PlayVoice(int no) { Play(Voice, m_VoiceOn, no, false); }

	public void StopBgm() { Bgm.Stop(); }
	public void StopVoice() { Voice.Stop(); }
	public bool CheckPlayBgm() { return Bgm.isPlaying; }

	public void OnBgm() { m_BgmOn = true; }
	public void OffBgm() { m_BgmOn = false; Bgm.Stop(); }
	public void OnSe() { m_SeOn = true; }
	public void OffSe() { m_SeOn = false; Se.Stop(); }
	public void OnVoice() { m_VoiceOn = true; }
	public void OffVoice() { m_VoiceOn = false; Voice.Stop(); }

	// 0..1
	public void SetVolumeBgm(float vol) { Bgm.volume = vol; }
	public void SetVolumeSe(float vol) { Se.volume = vol; }
	public void SetVolumeVoice(float vol) { Voice.volume = vol; }
}
