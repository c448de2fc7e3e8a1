/*
 * Sets hit while a car, Player or Rival trigger stays in contact, and clears it when any collider
 * leaves; Car and HCar poll the flag to stop.
 */
using System;
using UnityEngine;

[Serializable]
public class CarBumper : MonoBehaviour
{
    public bool hit;
    
    public virtual void OnTriggerStay(Collider collider)
    {
        if (((Component)collider).tag == "car" || ((Component)collider).tag == "Player" || ((Component)collider).tag == "Rival")
            this.hit = true;
    }
    
    public virtual void OnTriggerExit(Collider collider) => this.hit = false;

    public virtual void Main()
    {
    }

}
