/*
 * Drives a cross-traffic car along the x axis and wraps it between local x limits of ±12. Start
 * finds the same truck or car child parts and CarBumper that Car uses, and sets maxSpeed from the
 * shared SubLevelPool difficulty. Update eases x velocity toward maxSpeed, stops and honks while
 * the bumper reports a hit, clears z velocity, and moves the car to the opposite edge once it
 * passes either limit.
 */
using System;
using UnityEngine;

[Serializable]
public class HCar : MonoBehaviour
{
    public float maxSpeed;
    private AudioSource honker;
    private Rigidbody rigidBody;
    private float speed;
    private RaycastHit castHit;
    private Transform me;
    private MeshRenderer myRenderer;
    private GameObject mesh;
    private CarBumper bumper;
    private Transform frWheel;
    private Transform rrWheel;
    private float honkTimer;
    
    public HCar()
    {
        maxSpeed = 20;
    }

    public virtual void Start()
    {
        this.rigidBody = ((Component)this).rigidbody;
        if ((bool)((UnityEngine.Object)((Component)this).transform.FindChild("truck")))
        {
            this.mesh = ((Component)((Component)this).transform.FindChild("truck/Body")).gameObject;
            this.frWheel = ((Component)this).transform.FindChild("truck/FWheel");
            this.rrWheel = ((Component)this).transform.FindChild("truck/RWheel");
        }
        else
        {
            this.mesh = ((Component)((Component)this).transform.FindChild("car/Body")).gameObject;
            this.frWheel = ((Component)this).transform.FindChild("car/FWheel");
            this.rrWheel = ((Component)this).transform.FindChild("car/RWheel");
        }
        this.bumper = (CarBumper)((Component)((Component)this).transform).GetComponentInChildren(typeof(CarBumper));
        if ((UnityEngine.Object)this.me == (UnityEngine.Object)null)
        {
            this.me = ((Component)this).transform;
            this.myRenderer = (MeshRenderer)((Component)((Component)this).transform).GetComponentInChildren(typeof(MeshRenderer));
            this.honker = (AudioSource)((Component)this).GetComponent(typeof(AudioSource));
        }
        // Speed grows by 2 per difficulty step from a base of 5, so difficulty 3 gives 11.
        this.maxSpeed = 5 + SubLevelPool.instance.difficulty * 2;
    }

    public virtual void Update()
    {
        if (this.bumper.hit)
        {
            int i4 = 0;
            Vector3 ref4 = this.rigidBody.velocity;
            float x4 = ref4.x = (float)i4;

            this.rigidBody.velocity = ref4;
            // Uses the same honk throttle as Car: at most one honk per second of continuous bumper
            // contact, and none while listener volume is zero or below.
            if (!(this.honkTimer > 0))
            {
                this.honkTimer = 1;
                if (!(AudioListener.volume <= 0))
                {
                    this.honker.Play();
                }
            }
            else this.honkTimer -= Time.deltaTime;
        }
        else
        {
            Vector3 velocity = this.rigidBody.velocity;
            // Direction comes from yaw shifted by 90 degrees: yaw 90 gives cos 0 = 1 and so
            // +maxSpeed along x, while yaw 270 gives -maxSpeed. The blend factor is plain
            // deltaTime, a fifth of the factor Car uses.
            velocity.x = Mathf.Lerp(rigidBody.velocity.x, maxSpeed * Mathf.Cos((this.me.eulerAngles.y - 90) * Mathf.Deg2Rad), Time.deltaTime * 1);
            this.rigidBody.velocity = velocity;
        }

        // Clears z velocity so the car stays on its crossing line.
        int i10 = 0;
        Vector3 ref10 = this.rigidBody.velocity;
        float z10 = ref10.z = (float)i10;

        this.rigidBody.velocity = ref10;
        
        // Past local x 12 the car jumps to -11, and below -12 it jumps to 11. Landing 1 unit
        // inside the opposite limit keeps it from wrapping straight back on the next frame.
        if (!(this.me.localPosition.x <= 12))
        {
            int i13 = 0-11;
            Vector3 ref13 = this.me.localPosition;
            float x13 = ref13.x = (float)i13;

            this.me.localPosition = ref13;
        }
        if (!(this.me.localPosition.x >= -12))
        {
            int i15 = 0 + 11;
            Vector3 ref15 = this.me.localPosition;
            float x15 = ref15.x = (float)i15;

            this.me.localPosition = ref15;
        }
    }

    public virtual void Honk()
    {
        if (!(AudioListener.volume <= 0))
        {
            this.honker.Play();
        }
    }

    public virtual void LateUpdate()
    {
        if ((bool)this.frWheel)
        {
            // World x times 36, written into the wheels' local angles, turns each wheel 36 degrees
            // per unit of crossing.
            float x = this.me.position.x * 36;
            Vector3 localEulerAngles = this.frWheel.localEulerAngles;
            float z17 = localEulerAngles.x = x;

            this.frWheel.localEulerAngles = localEulerAngles;
        }
        if ((bool)this.rrWheel)
        {
            float x19 = this.me.position.x * 36;
            Vector3 localEulerAngles20 = this.rrWheel.localEulerAngles;
            float z19 = localEulerAngles20.x = x19;

            this.rrWheel.localEulerAngles = localEulerAngles20;
        }
    }

    public virtual void Main()
    {
    }

}
