/*
 * Runs the boot sequence: calls Sys.InitNP, loads save data, shows a notice if loading failed,
 * applies the saved sound volumes, then shows two logo screens in turn before moving to the
 * opening movie. Update walks the Flow state machine one step per frame, waiting on Main, Work and
 * the shared gmFade. OnGUI picks what to draw from the current Flow value and draws the fade
 * overlay last. Each logo fades in, holds for 120 frames or until A is pressed, and fades out.
 */
using UnityEngine;

public class gmLogo : MonoBehaviour
{
    private enum Flow
    {
        INIT = 0,
        NP_WAIT,
        LOAD_WAIT,
        LOAD,
        LOAD_ERROR1,
        LOAD_ERROR2,
        FADE_SET,
        SOLTERIO_IN,
        SOLTERIO_LOOP,
        SOLTERIO_OUT,
        UNITY_IN,
        UNITY_LOOP,
        UNITY_OUT,
        END
    };

    private enum VolumeType
    {
        BGM,
        SE,
        VOICE
    };

    private Flow m_Flow;
    private int m_Wait;
    private Texture2D m_BgTexture;
    private Main Sys;
    private gmFade m_Fade = new gmFade();

    public GUIStyle Style;
    public Texture Window;
    public Texture[] Logo;

    private float baseWidth = 960;
    private float baseHeight = 544;

    private void Start()
    {
        Sys = FindObjectOfType(typeof(Main)) as Main;
        // A 1x1 white texture stretched to full screen gives the plain white backdrop of the
        // second logo.
        m_BgTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        m_BgTexture.SetPixel(0, 0, Color.white);
        m_BgTexture.Apply();
    }

    private void End()
    {
        Sys.Wk.SetGameFlow(Work.GAME_FLOW.TITLE);
        Sys.SetGameFlow((int)Main.FLOW.OPMOVIE);
    }


    private void Update()
    {
        switch (m_Flow)
        {
            case Flow.INIT:
                Sys.InitNP();
                m_Wait = 0;
                m_Flow = Flow.NP_WAIT;
                break;
            case Flow.NP_WAIT:
                Sys.Wk.LoadData();
                m_Wait = 0;
                m_Flow = Flow.LOAD_WAIT;
                break;
            case Flow.LOAD_WAIT:
                // After ten frames of waiting the flow goes to LOAD, or to LOAD_ERROR1 when Main
                // reports the save/load dialog as active.
                if (++m_Wait >= 10) {
                    m_Flow = Flow.LOAD;
                    if (Sys.CheckSaveLoadDialogActive()) {
                        m_Flow = Flow.LOAD_ERROR1;
                    }
                }
                break;
            case Flow.LOAD:
                // Stays in LOAD until the load status reads 0.
                if (Sys.Wk.GetLoadStatus() == 0) {
                    m_Flow = Flow.FADE_SET;
                }
                break;
            case Flow.LOAD_ERROR1:
                // The error path first waits for the dialog to close, then shows its own notice
                // until A is pressed; both paths join at FADE_SET.
                if (!Sys.CheckSaveLoadDialogActive()) {
                    m_Flow = Flow.LOAD_ERROR2;
                }
                break;
            case Flow.LOAD_ERROR2:
                if (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A)) {
                    m_Flow = Flow.FADE_SET;
                }
                break;
            case Flow.FADE_SET:
                // Saved volumes are applied before the first logo appears.
                SetVolume(VolumeType.BGM, Sys.Wk.Sw.BgmVolume);
                SetVolume(VolumeType.SE, Sys.Wk.Sw.SeVolume);
                SetVolume(VolumeType.VOICE, Sys.Wk.Sw.VoiceVolume);
                m_Fade.SetFadeIn();
                m_Flow = Flow.SOLTERIO_IN;
                break;
            case Flow.SOLTERIO_IN:
                if (m_Fade.CheckEnd()) {
                    m_Wait = 0;
                    m_Flow = Flow.SOLTERIO_LOOP;
                }
                break;
            case Flow.SOLTERIO_LOOP:
                m_Wait++;
                if (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A)) {
                    // Pressing A sets the counter to the 120-frame limit, ending the hold in the
                    // same frame.
                    m_Wait = 120;
                }
                if (m_Wait >= 120) {
                    m_Fade.SetFadeOut();
                    m_Flow = Flow.SOLTERIO_OUT;
                }
                break;
            case Flow.SOLTERIO_OUT:
                if (m_Fade.CheckEnd()) {
                    // Starting the next fade-in as soon as the fade-out ends chains the two logo
                    // screens without a gap.
                    m_Fade.SetFadeIn();
                    m_Flow = Flow.UNITY_IN;
                }
                break;
            case Flow.UNITY_IN:
                if (m_Fade.CheckEnd()) {
                    m_Wait = 0;
                    m_Flow = Flow.UNITY_LOOP;
                }
                break;
            case Flow.UNITY_LOOP:
                m_Wait++;
                if (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.A)) {
                    m_Wait = 120;
                }
                if (m_Wait >= 120) {
                    m_Fade.SetFadeOut();
                    m_Flow = Flow.UNITY_OUT;
                }
                break;
            case Flow.UNITY_OUT:
                if (m_Fade.CheckEnd()) {
                    End();
                    m_Flow = Flow.END;
                }
                break;
        }
    }


    private void SetVolume(VolumeType type, int volume)
    {
        // Volume is scaled by 0.01, so 50 gives rate 0.5 and 100 gives 1.0; a volume of 0 also
        // switches the channel off before the rate is set.
        float rate = 0.01f * volume;

        switch (type) {
            case VolumeType.BGM:
                if (volume == 0) Sys.Snd.OffBgm();
                else Sys.Snd.OnBgm();
                Sys.Snd.SetVolumeBgm(rate);
                break;
            case VolumeType.SE:
                if (volume == 0) Sys.Snd.OffSe();
                else Sys.Snd.OnSe();
                Sys.Snd.SetVolumeSe(rate);
                break;
            case VolumeType.VOICE:
                if (volume == 0) Sys.Snd.OffVoice();
                else Sys.Snd.OnVoice();
                Sys.Snd.SetVolumeVoice(rate);
                break;
        }
    }
     
    private void OnGUI()
    {
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / baseWidth, Screen.height / baseHeight, 1));

        if (m_Flow == Flow.NP_WAIT) {
            GUI.DrawTexture(new Rect(255, 230, 449, 84), Window);
            // The number of trailing dots comes from m_Wait modulo 240 in bands of 60, so 130
            // picks two dots and 250 wraps to none.
            int id = m_Wait % 240;

            // Left alignment is set only for this label and UpperCenter is restored after it,
            // which the centred error lines below depend on.
            Style.alignment = TextAnchor.UpperLeft;
            if (id < 60) {
                GUI.Label(new Rect(354, 263, 960, 32), "しばらくお待ちください", Style);
            } else if (id < 120) {
                GUI.Label(new Rect(354, 263, 960, 32), "しばらくお待ちください・", Style);
            } else if (id < 180) {
                GUI.Label(new Rect(354, 263, 960, 32), "しばらくお待ちください・・", Style);
            } else {
                GUI.Label(new Rect(354, 263, 960, 32), "しばらくお待ちください・・・", Style);
            }
            Style.alignment = TextAnchor.UpperCenter;
        }

       
        if (m_Flow == Flow.LOAD_ERROR2) {
            GUI.DrawTexture(new Rect(255, 230, 449, 84), Window);
            // These two lines are shown only in LOAD_ERROR2, while waiting for A.
            GUI.Label(new Rect(0, 254, 960, 32), "セーブデータの読み込みに失敗しました", Style);
            GUI.Label(new Rect(0, 272, 960, 32), "初期状態でゲームを開始します", Style);
        }

        // These range checks rely on the IN, LOOP and OUT members of each logo being adjacent in
        // Flow.
        if (m_Flow >= Flow.SOLTERIO_IN && m_Flow <= Flow.SOLTERIO_OUT) {
            GUI.DrawTexture(new Rect(0, 0, baseWidth, baseHeight), Logo[0]);
        }
        if (m_Flow >= Flow.UNITY_IN && m_Flow <= Flow.UNITY_OUT) {
            GUI.DrawTexture(new Rect(0, 0, baseWidth, baseHeight), m_BgTexture);
            // A 158x190 rectangle at (401,177) centres the logo in the 960x544 layout.
            GUI.DrawTexture(new Rect(401, 177, 158, 190), Logo[1]);
        }
        // Drawn last so the fade covers whichever screen is shown.
        m_Fade.Exec();
    }
}
