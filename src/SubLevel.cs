/*
 * Chains level segments from a shared pool. When the player crosses a segment's trigger, the
 * segment takes a random free segment, places it at its own SubLevelOrigin and enables it, then
 * disables the segment before it. Each new segment records its predecessor in SubLevel2Deactivate,
 * so one trigger both extends the track ahead and removes the piece behind. The same pass may drop
 * the bonus pickup onto the ground ahead and updates the pool's height fields.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class SubLevel : MonoBehaviour
{
    public Transform SubLevelOrigin;

    public SubLevel SubLevel2Activate;

    public SubLevel SubLevel2Deactivate;

    private SubLevelPool subLevelPool;

    private SubLevel NextSubLevel;

    private Player player;

    private bool triggered;

    private Transform fxCam;

    private RaycastHit hit;

    public virtual void Awake()
    {
        fxCam = GameObject.Find("bonus").transform;
        subLevelPool = (SubLevelPool) UnityEngine.Camera.mainCamera.GetComponent(typeof(SubLevelPool));
        player = (Player) GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Player));
        // Links start empty and are filled in when a neighbouring segment triggers.
        SubLevel2Activate = null;
        SubLevel2Deactivate = null;
    }

    public virtual void OnEnableX()
    {
        SubLevel2Activate = subLevelPool.GetRandomSubLevel();
        SubLevel2Activate.SubLevel2Deactivate = this;
        SubLevel2Activate.transform.position = SubLevelOrigin.position;
        SubLevel2Activate.gameObject.SetActive(true);
    }

    public virtual void OnEnable()
    {
        // Re-arms the one-shot trigger each time a pooled segment is reused.
        triggered = false;
    }

    public virtual void _Triggered()
    {
        // Reuses a next segment chosen earlier; otherwise it draws one from the pool and links it
        // back to this one.
        if ((bool) SubLevel2Activate)
        {
            SubLevel2Activate.transform.position = SubLevelOrigin.position;
            SubLevel2Activate.gameObject.SetActive(true);
        }
        else
        {
            SubLevel2Activate = subLevelPool.GetRandomSubLevel();
            SubLevel2Activate.SubLevel2Deactivate = this;
            SubLevel2Activate.transform.position = SubLevelOrigin.position;
            SubLevel2Activate.gameObject.SetActive(true);
        }
        if ((bool) SubLevel2Deactivate)
        {
            SubLevel2Deactivate.gameObject.SetActive(false);
        }
    }

    public virtual void Triggered()
    {
        if (triggered)
        {
            return;
        }
        triggered = true;
        int num;
        Vector3 vector;
        float y;
        Vector3 vector2;
        float num2;
        Vector3 vector3;
        float num3;
        Vector3 vector4;
        float num4;
        Vector3 vector5;
        float num5;
        Vector3 vector6;
        float num6;
        // About a 40% chance: the pickup is only moved when Random.value exceeds 0.6.
        if (!(UnityEngine.Random.value <= 0.6f))
        {
            // Integer Random.Range excludes the upper bound, so x lands from −10 to 9. The pickup
            // goes 70 units ahead of this segment, at its height.
            num = UnityEngine.Random.Range(-10, 10);
            vector = fxCam.position;
            num = (int) (vector.x = num);
            fxCam.position = vector;
            y = transform.position.z + 70f;
            vector2 = fxCam.position;
            num = (int) (vector2.z = y);
            fxCam.position = vector2;
            num2 = transform.position.y;
            vector3 = fxCam.position;
            num = (int) (vector3.y = num2);
            fxCam.position = vector3;
            // The downward cast from segment height finds the ground. Only on a hit is the pickup
            // re-rolled and enabled, 2 units above the hit point, because Range(2, 3) on integers
            // returns 2.
            if (UnityEngine.Physics.Raycast(fxCam.position, UnityEngine.Vector3.down, out hit, 99999f))
            {
                num3 = hit.point.y + (float) UnityEngine.Random.Range(2, 3);
                vector4 = fxCam.position;
                num = (int) (vector4.y = num3);
                fxCam.position = vector4;
                ((SpecialCam) fxCam.GetComponent(typeof(SpecialCam))).OnEnable();
                fxCam.gameObject.SetActive(true);
            }
            else
            {
                num4 = fxCam.position.y + (float) UnityEngine.Random.Range(2, 3);
                vector5 = fxCam.position;
                num = (int) (vector5.y = num4);
                fxCam.position = vector5;
            }
        }
        SubLevel2Activate = subLevelPool.GetRandomSubLevel();
        SubLevel2Activate.SubLevel2Deactivate = this;
        SubLevel2Activate.transform.position = SubLevelOrigin.position;
        // The new segment sits 0.01 below the origin point.
        num5 = SubLevel2Activate.transform.position.y - 0.01f;
        vector6 = SubLevel2Activate.transform.position;
        num6 = (int) (vector6.y = num5);
        SubLevel2Activate.transform.position = vector6;
        SubLevel2Activate.gameObject.SetActive(true);
        // The pool's height pair shifts: the old current height becomes previous, and the new
        // segment's origin height becomes current.
        subLevelPool.prevLevelHeight = subLevelPool.levelHeight;
        subLevelPool.levelHeight = SubLevel2Activate.SubLevelOrigin.position.y;
        // Clearing the link makes the next trigger draw fresh. The segment behind is then disabled
        // and unlinked, which puts it back among the inactive segments the pool draws from.
        SubLevel2Activate = null;
        if ((bool) SubLevel2Deactivate)
        {
            SubLevel2Deactivate.gameObject.SetActive(false);
            SubLevel2Deactivate = null;
        }
    }
}
