/*
 * Makes this GUI text a drop shadow: Start offsets it by (1, −1) pixels, and Update copies the
 * parent's text every frame.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class TextShadow : MonoBehaviour
{
    private GUIText gt;

    private GUIText pr;

    public virtual void Start()
    {
        int num = 1;
        Vector2 pixelOffset = guiText.pixelOffset;
        num = (int) (pixelOffset.x = num);
        guiText.pixelOffset = pixelOffset;
        num = -1;
        pixelOffset = guiText.pixelOffset;
        num = (int) (pixelOffset.y = num);
        guiText.pixelOffset = pixelOffset;
        gt = guiText;
        pr = transform.parent.guiText;
    }

    public virtual void Update()
    {
        gt.text = pr.text;
    }
}
