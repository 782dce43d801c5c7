/*
 * Shows one full-screen background picture chosen from the work data while the menu music plays.
 * It fades in, waits for the B button, fades out, then hands control back to the main menu. Update
 * steps the Flow state machine and OnGUI draws the picture and then the fade overlay. The fade
 * only advances inside OnGUI through gmFade.Exec, so Update just polls CheckEnd to know when to
 * move on.
 */
using UnityEngine;

public class gmCg : MonoBehaviour
{
    private enum Flow
    {
        INIT = 0,
        FADE_IN,
        LOOP,
        FADE_OUT,
        END
    };

    private Flow m_Flow;
    private Main Sys;
    public Texture Bg;
    private gmFade m_Fade = new gmFade();

    private float baseWidth = 960;
    private float baseHeight = 544;

    private void Start()
    {
        Sys = FindObjectOfType(typeof(Main)) as Main;
        // CgNo is offset by 31 and padded to three digits, so CgNo 2 loads Texture/bg/bg033.
        string path = string.Format("Texture/bg/bg{0:D3}", Sys.Wk.CgNo + 31);
        Bg = Resources.Load(path) as Texture;

        Sys.Snd.PlayBgm(SoundMan.STRM_BGM03_MENU);
    }

    private void End()
    {
        Sys.Snd.StopBgm();
        Sys.Wk.SetGameFlow(Work.GAME_FLOW.SAVE_M);
        Sys.SetGameFlow((int)Main.FLOW.MAIN_MENU);
    }

    private void Update()
    {
        switch (m_Flow)
        {
            case Flow.INIT:
                m_Fade.SetFadeIn();
                m_Flow = Flow.FADE_IN;
                break;
            case Flow.FADE_IN:
                if (m_Fade.CheckEnd()) m_Flow = Flow.LOOP;
                break;
            case Flow.LOOP:
                if (Sys.Pad.IsTrigger((uint)PadInfo.BUTTON.B)) {
                    Sys.Snd.PlaySe(SoundMan.WSD_SE03_CANCEL);
                    m_Fade.SetFadeOut();
                    m_Flow = Flow.FADE_OUT;
                }
                break;
            case Flow.FADE_OUT:
                if (m_Fade.CheckEnd()) {
                    // END has no case, so once the flow switch is requested Update does nothing
                    // further.
                    End();
                    m_Flow = Flow.END;
                }
                break;
        }
    }
    
    private void OnGUI()
    {
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / baseWidth, Screen.height / baseHeight, 1));

        GUI.DrawTexture(new Rect(0, 0, baseWidth, baseHeight), Bg);
        m_Fade.Exec();
    }
    
}
