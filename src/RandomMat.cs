/*
 * Reskins a mesh each time it is enabled. It copies texture, offset and scale from randomly chosen
 * entries of mats into material slot matIndex of whichever skinned or plain mesh renderer is
 * present.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class RandomMat : MonoBehaviour
{
    public Material[] mats;

    public int matIndex;

    private SkinnedMeshRenderer SMrend;

    private MeshRenderer Mrend;

    public virtual void Start()
    {
        SMrend = (SkinnedMeshRenderer) GetComponent(typeof(SkinnedMeshRenderer));
        Mrend = (MeshRenderer) GetComponent(typeof(MeshRenderer));
        // Start calls OnEnable itself because OnEnable runs before Start on the first enable,
        // while the renderer fields are still null.
        OnEnable();
    }

    public virtual void OnEnable()
    {
        if ((bool) SMrend)
        {
            // Flooring value × (Length − 0.1) keeps the index in range even when Random.value is
            // exactly 1: with 3 materials, 1 × 2.9 gives 2. Each property draws its own index.
            SMrend.materials[matIndex].mainTexture = mats[UnityEngine.Mathf.FloorToInt((float)((double)UnityEngine.Random.value * (double)(mats.Length - 0.1f)))].mainTexture;
            SMrend.materials[matIndex].mainTextureOffset = mats[UnityEngine.Mathf.FloorToInt((float)((double)UnityEngine.Random.value * (double)(mats.Length - 0.1f)))].mainTextureOffset;
            SMrend.materials[matIndex].mainTextureScale = mats[UnityEngine.Mathf.FloorToInt((float)((double)UnityEngine.Random.value * (double)(mats.Length - 0.1f)))].mainTextureScale;
        }
        if ((bool) Mrend)
        {
            Mrend.materials[matIndex].mainTexture = mats[UnityEngine.Mathf.FloorToInt((float)((double)UnityEngine.Random.value * (double)(mats.Length - 0.1f)))].mainTexture;
            Mrend.materials[matIndex].mainTextureOffset = mats[UnityEngine.Mathf.FloorToInt((float)((double)UnityEngine.Random.value * (double)(mats.Length - 0.1f)))].mainTextureOffset;
            Mrend.materials[matIndex].mainTextureScale = mats[UnityEngine.Mathf.FloorToInt((float)((double)UnityEngine.Random.value * (double)(mats.Length - 0.1f)))].mainTextureScale;
        }
    }
}
