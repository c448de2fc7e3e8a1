/*
 * Forwards trigger contacts from a segment's collider. A finish trigger flags whichever AI or
 * Player sits on the touching object's root, while an ordinary trigger advances the segment chain
 * only for the Player tag.
 */
using System;
using UnityEngine;

[Serializable]
public class SubLevelTrigger : MonoBehaviour
{
    private SubLevel subLevel;

    public bool isFinish;

    public virtual void Start()
    {
        subLevel = (SubLevel) transform.root.GetComponent(typeof(SubLevel));
    }

    public virtual void OnTriggerEnter(Collider collider)
    {
        if (isFinish)
        {
            if ((bool) (AI) collider.transform.root.GetComponent(typeof(AI)))
            {
                ((AI) collider.transform.root.GetComponent(typeof(AI))).finished = true;
            }
            if ((bool) (Player) collider.transform.root.GetComponent(typeof(Player)))
            {
                ((Player) collider.transform.root.GetComponent(typeof(Player))).finished = true;
            }
        }
        else
        {
            if (collider.gameObject.tag == "Player")
            {
                // Repeated contacts are harmless because Triggered fires once per enable.
                subLevel.Triggered();
            }
        }
    }
}
