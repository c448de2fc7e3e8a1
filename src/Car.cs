/*
 * Drives a lane car along the world z axis relative to the object named "Player", and recycles it
 * once it falls behind or runs too far ahead. Start caches child parts from the "truck" or "car"
 * hierarchy, snaps the car to the ground and takes its starting side from the sign of x. Update
 * steers z velocity toward maxSpeed, stops and honks while the child CarBumper reports a hit, and
 * calls Respawn when the car leaves the window around the player. Respawn flips the side, picks a
 * lane and speed, and retries through RespawnFailed until neither ground probe lands on another
 * car. The respawning flag pauses Update in the meantime.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Car : MonoBehaviour
{
    public float maxSpeed;
    private AudioSource honker;
    private Rigidbody rigidBody;
    private float speed;
    private Transform player;
    private RaycastHit castHit;
    private Transform me;
    private MeshRenderer myRenderer;
    private GameObject mesh;
    private CarBumper bumper;
    private Transform frWheel;
    private Transform rrWheel;
    private SubLevelPool levelPool;
    /// <summary>
    /// True when the car runs in the negative-x lanes facing yaw 180; Respawn flips it before
    /// choosing a lane, so consecutive respawns alternate sides.
    /// </summary>
    private bool spawnLeft;
    private bool hitGround;
    /// <summary>
    /// Stays true for a whole Respawn attempt, including the waits between RespawnFailed retries;
    /// Update does nothing while it is set.
    /// </summary>
    private bool respawning;
    /// <summary>
    /// Seconds left before another honk; counted down only while the bumper reports a hit.
    /// </summary>
    private float honkTimer;

    public Car()
    {
        maxSpeed = 20;
    }

    public virtual void Start()
    {
        this.rigidBody = ((Component)this).rigidbody;
        this.player = GameObject.Find("Player").transform;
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
            // Drops the car onto whatever lies below within 999 units and tilts it to that
            // surface; castHit keeps this hit, and Respawn reuses its normal.
            if (Physics.Raycast(me.position, Vector3.down, out this.castHit, (float)999))
            {
                this.me.position = this.castHit.point;
                this.me.rotation = this.me.rotation * Quaternion.FromToRotation(Vector3.up, this.castHit.normal);
            }
            this.honker = (AudioSource)((Component)this).GetComponent(typeof(AudioSource));
        }
        // A car that starts at negative x counts as a left-lane car, so its first Respawn moves it
        // to the right side.
        this.spawnLeft = this.me.position.x < 0;
    }

    public virtual void OnTriggerStay(Collider collider)
    {
        // Only cars already outside the window are nudged: more than 2 behind the player while
        // time runs at scale 1, or more than 50 ahead. This pushes overlapping off-screen cars
        // apart.
        if (this.me.position.z < ((Component)this.player).transform.position.z - 2 && Time.timeScale == (float)1 || this.me.position.z > ((Component)this.player).transform.position.z + 50)
        {
            if (((Component)collider).tag == "car")
            {
                // A car behind the player steps 1 unit further back and one level with or ahead of
                // it steps 1 unit forward, so the nudge never moves it toward the player.
                if (!(this.me.position.z >= this.player.position.z))
                {
                    Vector3 pos = this.me.position;
                    pos.z = this.me.position.z - 1;
                    this.me.position = pos;
                }
                else
                {
                    Vector3 pos = this.me.position;
                    pos.z = this.me.position.z + 1;
                    this.me.position = pos;
                }
            }
        }
    }

    public virtual void OnCollisionStay(Collision hit)
    {
        if (this.me.position.z < ((Component)this.player).transform.position.z - 2 && Time.timeScale == (float)1 || this.me.position.z > ((Component)this.player).transform.position.z + 50)
        {
            int i = default(int);
            // The loop tests only the other collider's tag, which is the same for every contact,
            // so the break makes it act at most once per call.
            for (i = 0; i < ((System.Array)hit.contacts).Length; i++)
            {
                if (((Component)hit.collider).tag == "car")
                {
                    if (!(this.me.position.z >= this.player.position.z))
                    {
                        Vector3 pos = this.me.position;
                        pos.z = this.me.position.z - 1;
                        this.me.position = pos;
                    }
                    else
                    {
                        Vector3 pos = this.me.position;
                        pos.z = this.me.position.z + 1;
                        this.me.position = pos;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Called from Update when the car leaves the window and from RespawnFailed on each retry.
    /// Every call toggles spawnLeft again, so a retry can move the car to the other side.
    /// </summary>
    public virtual void Respawn()
    {
        this.spawnLeft = !this.spawnLeft;
        this.respawning = true;
        this.mesh.SetActive(false);
        RaycastHit hit = default(RaycastHit);
        RaycastHit roadHit = default(RaycastHit);
        Vector3 heavenSpot = new Vector3();
        Vector3 earthSpot = new Vector3();
        int hellHeight = 9999;

        // Parks the car at height 9999 and clears its vertical velocity before a lane is chosen; y
        // is later set to player height plus 10 and then to the road hit.
        Vector3 pos = this.me.position;
        pos.y = hellHeight;
        this.me.position = pos;
        Vector3 velocity = this.rigidbody.velocity;
        velocity.y = 0;
        this.rigidbody.velocity = velocity;

        Vector3 angles;
        if (this.spawnLeft)
        {
            angles = this.me.eulerAngles;
            angles.y = 180;
            this.me.eulerAngles = angles;
            pos = this.me.position;
            // Left side: yaw 180 makes Update drive the car toward negative z. It starts 88 units
            // ahead of the player with x between -3 and -1.5, so it heads back toward the player's
            // z.
            pos.x = UnityEngine.Random.Range(-3, -1.5f);
            this.me.position = pos;
            pos = this.me.position;
            pos.y = this.player.position.y + 10;
            this.me.position = pos;
            pos = this.me.position;
            pos.z = this.player.position.z + 88;
            this.me.position = pos;

            // The integer overload of Random.Range excludes its upper bound, so left-side speeds
            // are whole numbers from 10 to 14.
            maxSpeed = UnityEngine.Random.Range(10, 15);
        }
        else
        {
            angles = this.me.eulerAngles;
            angles.y = 0;
            this.me.eulerAngles = angles;
            pos = this.me.position;
            pos.x = UnityEngine.Random.Range(1.5f, 3);
            this.me.position = pos;
            pos = this.me.position;
            pos.y = this.player.position.y + 10;
            this.me.position = pos;

            // Right-side speed is a whole number from 5 to 14. Cars at 11 to 14 start 4 units
            // behind the player at x = 3, and slower ones start 78 ahead; with yaw 0 all of them
            // drive toward positive z.
            maxSpeed = UnityEngine.Random.Range(5, 15);
            if (maxSpeed > 10)
            {
                pos = this.me.position;
                pos.z = player.position.z - 4;
                this.me.position = pos;
                pos = this.me.position;
                pos.x = 3;
                this.me.position = pos;
            }

            else
            {
                pos = this.me.position;
                pos.z = player.position.z + 78;
                this.me.position = pos;
            }
        }

        Quaternion rotation = this.me.rotation;
        rotation.x = 0;
        this.me.rotation = rotation;
        rotation = this.me.rotation;
        rotation.z = 0;
        this.me.rotation = rotation;
        
        // Two probes, 1 unit ahead of and 1 unit behind the chosen spot, start 1 unit above the
        // player's height and look straight down.
        heavenSpot = this.me.position;
        heavenSpot.y = player.position.y+1;
        heavenSpot.z = heavenSpot.z + 1;
        
        earthSpot = this.me.position;
        earthSpot.y = player.position.y+1;
        earthSpot.z = earthSpot.z - 1;

        if (Physics.Raycast(heavenSpot, Vector3.down, out hit, (float)99999) && Physics.Raycast(earthSpot, Vector3.down, out roadHit, (float)99999))
        {
            // If either probe lands on a collider named car, the spot counts as occupied and the
            // whole respawn is retried later.
            if (hit.collider.name == "car" || roadHit.collider.name == "car") {
                this.StartCoroutine(this.RespawnFailed());
                return;
            }
            else {
                // The car is placed 0.5 above the rear probe's road point.
                this.me.position = roadHit.point;
                pos = this.me.position;
                pos.y = roadHit.point.y + 0.5f;
                this.me.position = pos;
                this.me.rotation = this.me.rotation * Quaternion.FromToRotation(Vector3.up, this.castHit.normal);
            }
        }
        else
        {
            // The coroutine retries 0.1 s later; until then respawning stays true and the mesh
            // hidden.
            this.StartCoroutine(this.RespawnFailed());
            return;
        }

        rotation = this.me.rotation;
        rotation.x = 0;
        this.me.rotation = rotation;
        rotation = this.me.rotation;
        rotation.z = 0;
        this.me.rotation = rotation;

        // Only a successful placement clears respawning, shows the mesh again and calls
        // RandomMat.OnEnable directly.
        this.respawning = false;

        this.mesh.SetActive(true);
        ((RandomMat)this.mesh.GetComponent(typeof(RandomMat))).OnEnable();
    }

    /// <summary>
    /// Waits 0.1 seconds, then runs Respawn from the start, which flips the side again and draws a
    /// new lane and speed.
    /// </summary>
    public virtual IEnumerator RespawnFailed()
    {
        yield return new WaitForSeconds(0.1f);
        this.Respawn();
    }

    public virtual void Update()
    {
        if (this.respawning) return;

        int i = 0;
        Vector3 angles = this.me.eulerAngles;
        // Zeroes the roll angle every frame to keep the car upright around z.
        angles.z = i;
        this.me.eulerAngles = angles;

        if (this.bumper.hit)
        {
            int i13 = 0;
            Vector3 ref13 = this.rigidBody.velocity;
            float z13 = ref13.z = (float)i13;

            this.rigidBody.velocity = ref13;
            // Honks when the timer has run out, then resets it to 1 second. A car held at its
            // bumper honks about once per second, and never while listener volume is zero or
            // below.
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
            Vector3 forwardVelocity = this.rigidBody.velocity;
            // Eases z velocity toward maxSpeed times the cosine of yaw, so yaw 0 gives +maxSpeed
            // and yaw 180 gives -maxSpeed. At 50 frames per second the blend factor is 0.02 × 5 =
            // 0.1, so a car at rest with target 12 reaches 1.2 after one frame.
            forwardVelocity.z = Mathf.Lerp(rigidBody.velocity.z, maxSpeed * Mathf.Cos(this.me.eulerAngles.y * Mathf.Deg2Rad), Time.deltaTime * 5);
            this.rigidBody.velocity = forwardVelocity;
        }

        // Sideways velocity is cleared every frame, which keeps the car in its lane.
        Vector3 sideVelocity = this.rigidBody.velocity;
        sideVelocity.x = 0;
        this.rigidBody.velocity = sideVelocity;

        // Recycles the car once it is more than 5 behind the player at time scale 1, or more than
        // 90 ahead; the behind check is skipped at any other time scale.
        if (this.me.position.z < ((Component)this.player).transform.position.z - 5 && Time.timeScale == (float)1 || this.me.position.z > ((Component)this.player).transform.position.z + 90)
            this.Respawn();

        // Caps upward speed at 1.
        if (!(this.rigidBody.velocity.y <= 1))
        {
            int i11 = 1;
            Vector3 ref11 = ((Component)this).rigidbody.velocity;
            float y11 = ref11.y = (float)i11;

            ((Component)this).rigidbody.velocity = ref11;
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
            // Wheel pitch follows distance travelled at 36 degrees per unit of z, so 10 units turn
            // each wheel a full circle.
            float x = this.me.position.z * 36;
            Vector3 eulerAngles = this.frWheel.eulerAngles;
            float z17 = eulerAngles.x = x;

            this.frWheel.eulerAngles = eulerAngles;
        }
        if ((bool)this.rrWheel)
        {
            float x19 = this.me.position.z * 36;
            Vector3 eulerAngles20 = this.rrWheel.eulerAngles;
            float z19 = eulerAngles20.x = x19;

            this.rrWheel.eulerAngles = eulerAngles20;
        }
    }

    public virtual void Main()
    {
    }

}
