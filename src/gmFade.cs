/*
 * Draws a full-screen black overlay whose opacity steps over eight Exec calls, from opaque to
 * clear when fading in or clear to opaque when fading out. SetFadeIn and SetFadeOut restart the
 * count, CheckEnd reports when it has finished, and Exec must run from OnGUI because it draws with
 * GUI.
 */
using UnityEngine;

public class gmFade
{
    private bool m_Exec;
    //  0=In 1=Out
    private int m_Type;
    private int m_Count;
    private float m_Alpha;
    private Texture2D m_Texture;

    private float baseWidth = 960;
    private float baseHeight = 544;

    public gmFade()
    {

    }

    public void SetFadeIn()
    {
        m_Exec = true;
        m_Type = 0;
        m_Count = 0;
    }

    public void SetFadeOut()
    {
        m_Exec = true;
        m_Type = 1;
        m_Count = 0;
    }

    public bool CheckEnd()
    {
        return (!m_Exec);
    }

    public void Exec()
    {
        if (m_Texture == null) {
            // One white pixel stretched over the screen and tinted black by GUI.color gives the
            // overlay.
            m_Texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            m_Texture.SetPixel(0, 0, Color.white);
            m_Texture.Apply();
        }

        if (m_Exec) {
            m_Count++;
            // Fade-out uses count/8 and fade-in its inverse, so count 2 gives 0.25 out or 0.75 in;
            // at count 8 the exact end value is pinned and the run stops.
            m_Alpha = (m_Type != 0 ? (m_Count / 8.0f) : (1.0f - m_Count / 8.0f));
            if (m_Count == 8) {
                m_Alpha = (m_Type != 0 ? 1.0f : 0.0f);
                m_Exec = false;
            }
        }

        if (m_Alpha != 0) {
            GUI.color = new Color(0, 0, 0, m_Alpha);
            GUI.DrawTexture(new Rect(0, 0, baseWidth, baseHeight), m_Texture);
            GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
        }
    }
}
