/*
 * Makes a GUI texture flash and fade. Each enable resets it to full opacity at a half-by-quarter
 * scale, then every frame lowers the alpha and grows the scale until the object hides itself.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class FadeAndHide : MonoBehaviour
{
    public float decay;

    public float growth;

    private float dT;

    public FadeAndHide()
    {
        // With decay 1 the alpha drops from 1 to 0 in about one second. Growth is left at 0, so
        // the size stays fixed unless it is set.
        decay = 1f;
    }

    public virtual void OnEnable()
    {
        float num = 1f;
        Color color = guiTexture.color;
        color.a = num;
        guiTexture.color = color;
        num = 0.5f;
        Vector3 localScale = transform.localScale;
        localScale.x = num;
        transform.localScale = localScale;
        num = 0.25f;
        localScale = transform.localScale;
        localScale.y = num;
        transform.localScale = localScale;
    }

    public virtual void Update()
    {
        dT = Time.deltaTime;
        float num = (float)((double)guiTexture.color.a - (double)dT * (double)decay);
        Color color = guiTexture.color;
        color.a = num;
        guiTexture.color = color;
        num = (float) ((double)transform.localScale.x * (1.0 + (double)dT * (double)growth));
        Vector3 localScale = transform.localScale;
        localScale.x = num;
        transform.localScale = localScale;
        num = (float) ((double)transform.localScale.y * (1.0 + (double)dT * (double)growth));
        localScale = transform.localScale;
        localScale.y = num;
        transform.localScale = localScale;
        // Deactivating stops Update, and the next OnEnable restarts the effect from full opacity.
        if (!(guiTexture.color.a > 0f))
        {
            gameObject.SetActive(false);
        }
    }
}
