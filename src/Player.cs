/*
 * Drives one player-controlled skater as a small state machine: `Update` reads touch input into a
 * swipe value, updates the HUD and the turbo, shield and immunity timers, then calls whichever
 * state method `command` holds (Grounded, Jumping, Kicking, Grinding, Hover or Falling). The
 * collision and trigger callbacks switch `command`: losing contact starts Jumping, touching a
 * grindable starts Grinding, an upward-facing contact lands back into Grounded, and a wall ahead
 * calls `Fall`, after which Falling respawns the player two seconds later. `isMobile` picks
 * between lane-based swipe steering through `proccessLane` and free arrow-key steering. Most
 * states build a target velocity in `v` and ease the rigidbody toward it. `Start` caches the
 * transform, rigidbody, animation and SubLevelPool that every other method uses, so it must run
 * first.
 */
using System;
using UnityEngine;

[Serializable]
public class Player : MonoBehaviour
{
    public GUIControl guiControl;
    public Transform switcher;
    public ParticleSystem snow;
    public GameObject speedFX;
    public GameObject doll;
    public GameObject skateBoard;
    public GameObject hoverBoard;
    public GameObject shield;
    public bool isMobile;

    /// <summary>
    /// Swipe amount that `proccessLane` needs before it starts a lane change. `accX` is clamped to
    /// [-1, 1], so a value of 1 or more blocks every lane change.
    /// </summary>
    public float turnTreshold = 0.25f;
    /// <summary>
    /// Per-frame touch movement in pixels (`deltaPosition.y`) that counts as a swipe. Upward swipes
    /// past it jump; in Jumping, downward swipes past its negative start a flip.
    /// </summary>
    public float minimumJumpSlideVelocity = 10;
    Rigidbody rigidBody;
    Transform me;
    float dT;
    bool turning;
    bool isJumping;
    /// <summary>
    /// Current state method, called once per `Update`. Comparisons such as `command == new
    /// Action(Falling)` hold because delegate equality compares the target and method, not the
    /// delegate instance.
    /// </summary>
    Action command;
    /// <summary>
    /// Target velocity that the state methods fill in. The rigidbody velocity is then lerped, or
    /// for lane moves set, toward it.
    /// </summary>
    Vector3 v;
    Animation anim;
    /// <summary>
    /// Mirrored stance. It selects the "Goofy" animation variants and the grind trick, and it flips
    /// when a landing faces against the direction of travel.
    /// </summary>
    bool isGoofy;
    /// <summary>
    /// Seconds spent airborne since `OnCollisionExit`. Once it passes 0.5, Jumping and Kicking
    /// report the trick every frame and stop counting.
    /// </summary>
    float jumpCtr;
    /// <summary>
    /// Seconds of post-respawn grace. Falling sets it to 2, and front hits cannot cause a fall
    /// until `Update` counts it down to zero.
    /// </summary>
    float immune;
    /// <summary>
    /// Mobile-only brake timer. A downward swipe sets it to 1 second, Grounded counts it down, and
    /// acceleration resumes once it reaches zero.
    /// </summary>
    float braking;
    /// <summary>
    /// Remaining turbo in seconds. `TurboAdd` caps it at 10 and `Update` drains it by real time,
    /// floored at 0.
    /// </summary>
    public float turbo;
    AudioSource audioSource;
    public AudioClip jumpSound;
    public AudioClip landSound;
    public AudioClip fallSound;
    public GUITexture icon;
    public bool finished;
    public float hitTreshold;
    float shieldTime;
    /// <summary>
    /// Where the last fall happened. A front hit within 2 units of it in z is ignored, so the same
    /// obstacle cannot trip the player again right after respawn.
    /// </summary>
    Vector3 fallPlace = Vector3.zero;
    float hoverTime;
    /// <summary>
    /// Spin accumulated in the air, in degrees, truncated to int every frame. At 60 fps one frame
    /// adds `dT * 200` ≈ 3.33, which is stored as 3, so the recorded spin runs a little below the
    /// actual rotation.
    /// </summary>
    int angGain;
    /// <summary>
    /// Track length read from SubLevelPool. `Update` multiplies it by 80 to turn z position into
    /// progress for the HUD icon.
    /// </summary>
    int raceLength;
    public float speed;
    /// <summary>
    /// World x positions of the lanes, indexed by `currentLane` and `wantedLane`. Both lanes start
    /// at 3, so the array needs at least four entries.
    /// </summary>
    public float[] lanes;
    public int currentLane = 3;
    /// <summary>
    /// While this differs from `currentLane`, `proccessLane` steers toward `lanes[wantedLane]`.
    /// `currentLane` only catches up once that x is reached.
    /// </summary>
    public int wantedLane = 3;
    float laneTimer;
    SubLevelPool subLevelPool;
    Transform camTarget;
    /// <summary>
    /// Horizontal swipe in [-1, 1], computed as `(touchX - startX) * 5 / Screen.width`. On a
    /// 1000-pixel-wide screen a 60-pixel drag gives 0.3, which passes the default 0.25 threshold.
    /// </summary>
    float accX;
    public bool jumpReq;
    Vector3 v1;
    RaycastHit rayHit;
    float startX;
    /// <summary>
    /// Set after a lane change or a mobile jump so the same touch cannot trigger again. It is
    /// cleared only once every finger has lifted.
    /// </summary>
    bool ignoreTouch;

    public float mobileSwitchSpeed = 10;
    /// <summary>
    /// Flip clip chosen when Jumping enters Kicking. `stylePoint` holds its matching trick code (5
    /// for HeelFlip, 4 for KickFlip).
    /// </summary>
    string kickAnimation;
    int stylePoint;
    float tempRotY;
    Vector3 normalAvg;
    float fallTime;
    string commDebug;
    string fallAnim;
    
    /// <summary>
    /// Invoked every 0.5 s from `Start`. It casts down from 3 units ahead of the player. Only if
    /// nothing lies below does it cast again from 999 units higher and place the player 1 unit
    /// above the surface it finds, so the player can never stay under the ground.
    /// </summary>
    public virtual void CheckHeight()
    {
        Vector3 pos = me.position;
        pos.z += 3;
        if (!Physics.Raycast(pos, Vector3.down, out rayHit, 9999))
        {
            pos.y += 999;
            if (Physics.Raycast(pos, Vector3.down, out rayHit, 9999))
            {
                float newPosY = rayHit.point.y + 1;
                Vector3 position = me.position;
                position.y = newPosY;
                me.position = position;
            }
        }
    }
    
    public virtual void SubstractScore(int amount)
    {
        guiControl.SubstractScore(amount);
    }
    
    /// <summary>
    /// Caches the components used by every state. It also needs a SubLevelPool and a
    /// SmoothFollow-free main camera reference, since `raceLength` and `subLevelPool` are both read
    /// from `Camera.main`.
    /// </summary>
    public virtual void Start()
    {
        me = this.transform;
        isGoofy = false;
        rigidBody = this.rigidbody;
        this.rigidbody.velocity = Vector3.zero;
        anim = (Animation)this.GetComponentInChildren(typeof(Animation));
        // Turns play at double speed. Fall and Ollie clamp on their last frame so the pose holds
        // while airborne or down, and stop, brake and paddle loop for as long as they are
        // cross-faded.
        anim["TurnLeft"].speed = anim["TurnRight"].speed = anim["TurnLeftGoofy"].speed = anim["TurnRightGoofy"].speed = 2;
        anim["Fall"].wrapMode = anim["Fall2"].wrapMode = anim["Ollie"].wrapMode = anim["OllieGoofy"].wrapMode = WrapMode.ClampForever;
        anim["stop"].wrapMode = anim["stopGoofy"].wrapMode = anim["Brake"].wrapMode = anim["BrakeGoofy"].wrapMode = anim["paddle"].wrapMode = anim["paddleGoofy"].wrapMode = WrapMode.Loop;
        anim["paddle"].speed = anim["paddleGoofy"].speed = 1.75f;
        anim["PreOllie"].wrapMode = anim["PreOllieGoofy"].wrapMode = WrapMode.Loop;
        commDebug = "grounded";
        camTarget = this.transform.FindChild("Cam Target");
        raceLength = ((SubLevelPool)Camera.main.GetComponent(typeof(SubLevelPool))).distToFinish;
        subLevelPool = ((SubLevelPool)Camera.main.GetComponent(typeof(SubLevelPool)));
        audioSource = ((AudioSource)this.GetComponent(typeof(AudioSource)));
        shield.SetActive(false);
        InvokeRepeating("CheckHeight", 0.5f, 0.5f);
        switcher.SendMessage("OnEnable", SendMessageOptions.DontRequireReceiver);
        // Matches each armature child of the ragdoll doll to the same-named child in the visible
        // rig and copies its active state. Children with no match are hidden, so the doll shown by
        // `DollFall` wears the same items.
        Transform boards = doll.transform.FindChild("Armature");
        Transform boards2 = switcher.FindChild("SkatergirlRigged/Armature");
        int ctr = 0;
        while (ctr < boards.childCount)
        {
            if (boards2.FindChild(boards.GetChild(ctr).name))
            {
                boards.GetChild(ctr).gameObject.SetActive(boards2.FindChild(boards.GetChild(ctr).name).active);
            }
            else
            {
                boards.GetChild(ctr).gameObject.SetActive(false);
            }
            ctr++;
        }
        // The doll stays hidden until `DollFall` places it at the player.
        doll.SetActive(false);
    }
    
    /// <summary>
    /// Rocket-board state, entered through `StartHover` and lasting `hoverTime` seconds. Speed
    /// grows by 5/s up to 25, with no turbo boost.
    /// </summary>
    public virtual void Hover()
    {
        hoverTime -= dT;
        guiControl.UpdateRocketBar(hoverTime);
        if (command == new Action(Falling))
        {
            return;
        }
        turning = false;
        if (isMobile)
        {
            speed += dT * 5;
            // On mobile the lane logic sets the x velocity, and only the forward part of `v` comes
            // from the yaw.
            this.proccessLane();
            if (!turning)
            {
                v.x = 0;
                Vector3 lanePos = me.position;
                lanePos.x = lanes[currentLane];
                me.position = lanePos;
                Vector3 hoverAngles = me.eulerAngles;
                // The yaw eases back to straight ahead slowly here (`dT * 0.5`), compared with `dT
                // * 3` on the ground.
                hoverAngles.y = Mathf.LerpAngle(me.eulerAngles.y, 0, dT * 0.5f);
                me.eulerAngles = hoverAngles;
                anim.CrossFade(isGoofy ? "StandGoofy" : "Stand", 0.5f);
            }
            if (speed > 25)
            {
                speed = 25;
            }
            v.z = Mathf.Cos(me.eulerAngles.y * Mathf.Deg2Rad) * speed;
        }
        else
        {
            // Both arrows are checked in turn, so holding both applies left then right within the
            // same frame.
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                Vector3 leftAngles = me.eulerAngles;
                leftAngles.y = Mathf.LerpAngle(me.eulerAngles.y, -60, dT * 2);
                me.eulerAngles = leftAngles;
                turning = true;
                anim.CrossFade(isGoofy ? "TurnLeftGoofy" : "TurnLeft", 0.5f);
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                Vector3 rightAngles = me.eulerAngles;
                rightAngles.y = Mathf.LerpAngle(me.eulerAngles.y, 60, dT * 2);
                me.eulerAngles = rightAngles;
                turning = true;
                anim.CrossFade(isGoofy ? "TurnRightGoofy" : "TurnRight", 0.5f);
            }
            if (!turning)
            {
                Vector3 straightAngles = me.eulerAngles;
                straightAngles.y = Mathf.LerpAngle(me.eulerAngles.y, 0, dT * 0.5f);
                me.eulerAngles = straightAngles;
                anim.CrossFade(isGoofy ? "StandGoofy" : "Stand", 0.5f);
            }
            if (Input.GetKey(KeyCode.UpArrow))
            {
                speed += dT * 5;
            }
            if (speed > 25)
            {
                speed = 25;
            }
            v.x = Mathf.Sin(me.eulerAngles.y * Mathf.Deg2Rad) * speed;
            v.z = Mathf.Cos(me.eulerAngles.y * Mathf.Deg2Rad) * speed;
        }
        Vector3 hoverVelocity = rigidBody.velocity;
        hoverVelocity.x = Mathf.Lerp(rigidBody.velocity.x, v.x, dT * 5);
        rigidBody.velocity = hoverVelocity;
        hoverVelocity = rigidBody.velocity;
        hoverVelocity.z = Mathf.Lerp(rigidBody.velocity.z, v.z, dT * 5);
        rigidBody.velocity = hoverVelocity;
        // Hover height eases from the previous level's height to the current one across each
        // 80-unit segment, plus 5. For example, prev 0, current 10 and z 100 give 100 % 80 = 20,
        // then 20 / 80 = 0.25, then 2.5 + 5 = 7.5.
        float h = Mathf.Lerp(subLevelPool.prevLevelHeight, subLevelPool.levelHeight, (me.position.z % 80) / 80) + 5;
        // Below that height an upward acceleration of 40 lifts the board. Above it any falling
        // velocity is cancelled, so the board settles around the height instead of dropping.
        if (me.position.y < h)
        {
            rigidBody.AddForce(Vector3.up * 40, ForceMode.Acceleration);
        }
        else
        {
            if (rigidBody.velocity.y < 0)
            {
                hoverVelocity = rigidBody.velocity;
                hoverVelocity.y = 0;
                rigidBody.velocity = hoverVelocity;
            }
        }
        Vector3 tilt = me.eulerAngles;
        // Pitch follows speed, so the board noses up to 37.5 degrees at the 25 cap.
        tilt.x = speed * 1.5f;
        me.eulerAngles = tilt;
        v1.x = 0;
        v1.y = me.position.y + 10;
        v1.z = me.position.z;
        // When the rocket runs out the camera returns to the Cam Target child and the skateboard
        // reappears. Entering Jumping with `isJumping` set lets the next upward-facing contact
        // land the player back into Grounded.
        if (hoverTime <= 0)
        {
            ((SmoothFollow)Camera.main.GetComponent(typeof(SmoothFollow))).target = camTarget;
            hoverBoard.SetActiveRecursively(false);
            skateBoard.SetActiveRecursively(true);
            command = new Action(Jumping);
            isJumping = true;
        }
    }
    
    public virtual void Jump()
    {
        jumpReq = true;
    }
    
    /// <summary>
    /// Gives 10 seconds of hover. The camera follows the player transform itself rather than Cam
    /// Target, and rotation is reset so Hover starts level and facing forward.
    /// </summary>
    public virtual void StartHover()
    {
        hoverTime = 10;
        hoverBoard.SetActiveRecursively(true);
        skateBoard.SetActiveRecursively(false);
        ((SmoothFollow)Camera.main.GetComponent(typeof(SmoothFollow))).target = this.me;
        command = new Action(this.Hover);
        me.rotation = Quaternion.identity;
    }
    
    /// <summary>
    /// Gives 10 seconds of shield. While the shield object is active, `Update` counts it down and
    /// the collision handlers skip front-hit falls.
    /// </summary>
    public virtual void StartShield()
    {
        shieldTime = 10;
        shield.SetActiveRecursively(true);
    }
    
    public virtual void Update()
    {
        // Scaling the physics step with `timeScale` keeps 50 physics steps per real second during
        // slow motion, because the step is measured in scaled time.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        if (Input.touchCount > 0)
        {
            // The swipe is measured from where the first touch began, not frame to frame, so
            // holding a drag keeps `accX` high until `proccessLane` consumes it.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                startX = Input.GetTouch(0).position.x;
            }
            if (!ignoreTouch)
            {
                accX = (Input.GetTouch(0).position.x - startX) * 5 / Screen.width;
                accX = Mathf.Clamp(accX, -1, 1);
            }
        }
        else
        {
            accX = 0;
            ignoreTouch = false;
        }
        // After the finish only a fall in progress keeps running. R reloads the game scene and
        // Escape goes to the title.
        if (finished)
        {
            if (command == new Action(Falling))
            {
                command();
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                Application.LoadLevel("game");
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.LoadLevel("title");
            }
            guiControl.ShowFinish();
            Vector3 brakeVelocity = rigidBody.velocity;
            // Velocity decays toward zero with factor `dT`, about 1.7% per frame at 60 fps. Once
            // forward speed drops under 1 the stop pose plays.
            brakeVelocity.z = Mathf.Lerp(rigidBody.velocity.z, 0, dT);
            rigidBody.velocity = brakeVelocity;
            brakeVelocity = rigidBody.velocity;
            brakeVelocity.x = Mathf.Lerp(rigidBody.velocity.x, 0, dT);
            rigidBody.velocity = brakeVelocity;
            if (rigidBody.velocity.z < 1)
            {
                anim.CrossFade(isGoofy ? "stopGoofy" : "stop", 0.5f);
            }
            else
            {
                anim.CrossFade(isGoofy ? "StandGoofy" : "Stand", 0.5f);
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Escape) && Time.timeScale > 0)
            {
                guiControl.ShowPaws();
            }
            Vector3 iconPos = icon.transform.position;
            // Maps distance to the icon's screen height: 0.1 at the start and 0.85 at `80 *
            // raceLength`, clamped to 0.88 just below. With `raceLength` 10, z 400 gives 0.1 + 0.5
            // * 0.75 = 0.475.
            iconPos.y = 0.1f + (me.position.z / (80f * raceLength)) * 0.75f;
            icon.transform.position = iconPos;
            if (icon.transform.position.y > 0.88f)
            {
                iconPos = icon.transform.position;
                iconPos.y = 0.88f;
                icon.transform.position = iconPos;
            }
            // Stops the board from rolling backwards, in every state except Falling.
            if (command != new Action(Falling))
            {
                if (rigidBody.velocity.z < 0)
                {
                    Vector3 forwardVelocity = rigidBody.velocity;
                    forwardVelocity.z = 0;
                    rigidBody.velocity = forwardVelocity;
                }
            }
            // `dT` is refreshed here, before the timers and the state call that use it. The
            // collision callbacks reuse the value from the last `Update`.
            dT = Time.deltaTime;
            // The bar shows the value from before this frame's drain.
            guiControl.UpdateTurboBar(turbo);
            turbo -= dT;
            if (turbo < 0)
            {
                turbo = 0;
            }
            snow.enableEmission = false;
            speedFX.SetActive((turbo > 0) && (command != new Action(Falling)));
            if (shield.active)
            {
                // Scrolls the shield texture 5 units per second so the effect appears to move.
                Vector2 offset = shield.renderer.material.mainTextureOffset;
                offset.y = shield.renderer.material.mainTextureOffset.y + dT * 5;
                shield.renderer.material.mainTextureOffset = offset;
                shieldTime -= dT;
                guiControl.UpdateShieldBar(shieldTime);
                if (shieldTime <= 0)
                {
                    shield.SetActive(false);
                }
            }
            if (immune > 0)
            {
                immune -= dT;
            }
            if (command != null)
            {
                command();
            }
        }
    }
    
    /// <summary>
    /// Ground state, entered by landing in `OnCollisionEnter`/`OnCollisionStay` or by respawn. It
    /// sets speed, steering and animation, then eases the rigidbody toward `v` and handles jump
    /// input.
    /// </summary>
    void Grounded()
    {
        if (command == new Action(Falling))
        {
            return;
        }
        turning = false;
        if (isMobile)
        {
            // `canBreak` is read before the timer is decremented, so a braking period of 1 second
            // lasts until the timer is at or below zero. True means no braking, so the player
            // accelerates.
            bool canBreak = braking <= 0;
            braking -= dT;
            if (Input.touchCount > 0)
            {
                // Only a mostly vertical downward swipe, more than 5 pixels in one frame, starts
                // braking.
                if (Mathf.Abs(Input.GetTouch(0).deltaPosition.x) < Mathf.Abs(Input.GetTouch(0).deltaPosition.y))
                {
                    if (Input.GetTouch(0).deltaPosition.y < -5)
                    {
                        braking = 1;
                    }
                }
            }
            if (canBreak)
            {
                if (turbo > 0)
                {
                    speed += dT * 25;
                }
                else
                {
                    speed += dT * 5;
                }
            }
            else if (speed > 0)
            {
                speed -= dT * 10;
                anim.CrossFade(isGoofy ? "BrakeGoofy" : "Brake", 0.1f);
            }
            else
            {
                speed = 0;
            }
            // Lane steering runs after speed is set, so `proccessLane`'s z lerp uses the previous
            // frame's `v.z`.
            this.proccessLane();
            if (!turning)
            {
                // Snapping to the lane centre and straightening happen only when not braking, so a
                // brake started mid-lane-change keeps the current x.
                if (canBreak)
                {
                    v.x = 0;
                    Vector3 lanePos = me.position;
                    lanePos.x = lanes[currentLane];
                    me.position = lanePos;
                    Vector3 straightAngles = me.eulerAngles;
                    straightAngles.y = Mathf.LerpAngle(me.eulerAngles.y, 0, dT * 3);
                    me.eulerAngles = straightAngles;
                    anim.CrossFade(isGoofy ? "StandGoofy" : "Stand", 0.5f);
                }
            }
            // Below 18 the paddling animation plays while accelerating. It overrides the Stand
            // cross-fade above in the same frame.
            if (speed < 18)
            {
                if (canBreak)
                {
                    anim.CrossFade(isGoofy ? "paddleGoofy" : "paddle", 0.1f);
                }
            }
            // Speed is capped after acceleration: 25 with turbo, 20 without. When turbo runs out
            // at 25, the next frame clamps speed straight to 20.
            if (turbo > 0)
            {
                if (speed > 25)
                {
                    speed = 25;
                }
            }
            else
            {
                if (speed > 20)
                {
                    speed = 20;
                }
            }
            v.z = Mathf.Cos(me.eulerAngles.y * Mathf.Deg2Rad) * speed;
        }
        else
        {
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                Vector3 leftAngles = me.eulerAngles;
                leftAngles.y = Mathf.LerpAngle(me.eulerAngles.y, -60, dT * 2);
                me.eulerAngles = leftAngles;
                turning = true;
                anim.CrossFade(isGoofy ? "TurnLeftGoofy" : "TurnLeft", 0.5f);
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                Vector3 rightAngles = me.eulerAngles;
                rightAngles.y = Mathf.LerpAngle(me.eulerAngles.y, 60, dT * 2);
                me.eulerAngles = rightAngles;
                turning = true;
                anim.CrossFade(isGoofy ? "TurnRightGoofy" : "TurnRight", 0.5f);
            }
            if (!turning)
            {
                Vector3 straightAngles = me.eulerAngles;
                straightAngles.y = Mathf.LerpAngle(me.eulerAngles.y, 0, dT * 3);
                me.eulerAngles = straightAngles;
                // Holding Space shows the crouch. The ollie itself fires on release, further
                // below.
                if (Input.GetKey(KeyCode.Space))
                {
                    anim.CrossFade(isGoofy ? "PreOllieGoofy" : "PreOllie", 0.5f);
                }
                else
                {
                    anim.CrossFade(isGoofy ? "StandGoofy" : "Stand", 0.5f);
                }
            }
            if (Input.GetKey(KeyCode.UpArrow))
            {
                if (turbo > 0)
                {
                    speed += dT * 25;
                }
                else
                {
                    speed += dT * 5;
                }
                if (speed < 18)
                {
                    anim.CrossFade(isGoofy ? "paddleGoofy" : "paddle", 0.1f);
                }
            }
            else
            {
                if (Input.GetKey(KeyCode.DownArrow))
                {
                    if (speed > 0)
                    {
                        speed -= dT * 10;
                        anim.CrossFade(isGoofy ? "BrakeGoofy" : "Brake", 0.25f);
                    }
                    else
                    {
                        speed = 0;
                    }
                }
            }
            if (turbo > 0)
            {
                if (speed > 25)
                {
                    speed = 25;
                }
            }
            else
            {
                if (speed > 20)
                {
                    speed = 20;
                }
            }
            // Desktop travel follows the board's yaw, so turning sends the player sideways at
            // `sin(yaw) * speed`.
            v.x = Mathf.Sin(me.eulerAngles.y * Mathf.Deg2Rad) * speed;
            v.z = Mathf.Cos(me.eulerAngles.y * Mathf.Deg2Rad) * speed;
        }
        Vector3 groundVelocity = rigidBody.velocity;
        // Each axis moves `dT * 5` of the way to its target per frame, about 8% at 60 fps, which
        // gives the board momentum.
        groundVelocity.x = Mathf.Lerp(rigidBody.velocity.x, v.x, dT * 5);
        rigidBody.velocity = groundVelocity;
        groundVelocity = rigidBody.velocity;
        groundVelocity.z = Mathf.Lerp(rigidBody.velocity.z, v.z, dT * 5);
        rigidBody.velocity = groundVelocity;
        if (isMobile)
        {
            // A mobile jump needs a fresh touch, no jump already under way, upward velocity under
            // 9, and a mostly vertical upward swipe faster than the threshold. It adds 10 upward
            // and raises speed to at least 10.
            if (Input.touchCount > 0 && !ignoreTouch)
            {
                if (rigidBody.velocity.y < 9 && !isJumping)
                {
                    if (Input.GetTouch(0).deltaPosition.y > minimumJumpSlideVelocity)
                    {
                        if (Mathf.Abs(Input.GetTouch(0).deltaPosition.x) < Mathf.Abs(Input.GetTouch(0).deltaPosition.y))
                        {
                            // Blocks the same touch from also triggering a lane change or a second
                            // jump.
                            ignoreTouch = true;
                            accX = 0;
                            anim.CrossFade(isGoofy ? "OllieGoofy" : "Ollie", 0.2f);
                            groundVelocity = rigidBody.velocity;
                            groundVelocity.y = rigidBody.velocity.y + 10;
                            rigidBody.velocity = groundVelocity;
                            if (speed < 10)
                            {
                                speed = 10;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (Input.GetKeyUp(KeyCode.Space))
            {
                // Jumping only adds upward velocity. The switch to the Jumping state comes from
                // `OnCollisionExit` once contact is lost.
                if (!isJumping)
                {
                    anim.CrossFade(isGoofy ? "OllieGoofy" : "Ollie", 0.2f);
                    groundVelocity = rigidBody.velocity;
                    groundVelocity.y = rigidBody.velocity.y + 9;
                    rigidBody.velocity = groundVelocity;
                }
            }
        }
        // A stopped board shows the stop pose, overriding the animations chosen earlier this
        // frame.
        if (speed < 0.0001f)
        {
            anim.CrossFade(isGoofy ? "stopGoofy" : "stop", 0.25f);
        }
    }
    
    /// <summary>
    /// Grind state, entered from `OnTriggerEnter` or `OnCollisionEnter` on a grindable. It keeps
    /// forward speed at the last target `v.z` (at least 2), removes sideways motion, and reports a
    /// trick code chosen from the yaw that `OnCollisionEnter` snapped to a multiple of 90.
    /// </summary>
    void Grinding()
    {
        float ang;
        Vector3 grindVelocity = rigidBody.velocity;
        grindVelocity.z = v.z;
        rigidBody.velocity = grindVelocity;
        grindVelocity = rigidBody.velocity;
        grindVelocity.x = 0;
        rigidBody.velocity = grindVelocity;
        if (this.rigidbody.velocity.z < 2)
        {
            grindVelocity = rigidBody.velocity;
            grindVelocity.z = 2;
            rigidBody.velocity = grindVelocity;
        }
        // Yaw 0 or 180 reports trick code 1 without changing the animation. 90 and 270 report
        // BoardSlide (code 2) or BlindSideGrind (code 3), depending on stance. Any other value
        // falls through to BoardSlide.
        ang = me.eulerAngles.y;
        if (ang == 0)
        {
            guiControl.TrickTry(angGain, 1, rigidBody.velocity.z);
        }
        else
        {
            if (ang == 90)
            {
                if (isGoofy)
                {
                    guiControl.TrickTry(angGain, 2, rigidBody.velocity.z);
                    anim.CrossFade("BoardSlide", 0.2f);
                }
                else
                {
                    guiControl.TrickTry(angGain, 3, rigidBody.velocity.z);
                    anim.CrossFade("BlindSideGrind", 0.2f);
                }
            }
            else
            {
                if (ang == -90)
                {
                    if (!isGoofy)
                    {
                        guiControl.TrickTry(angGain, 2, rigidBody.velocity.z);
                        anim.CrossFade("BoardSlide", 0.2f);
                    }
                    else
                    {
                        guiControl.TrickTry(angGain, 3, rigidBody.velocity.z);
                        anim.CrossFade("BlindSideGrind", 0.2f);
                    }
                }
                else
                {
                    if (ang == 270)
                    {
                        if (!isGoofy)
                        {
                            guiControl.TrickTry(angGain, 2, rigidBody.velocity.z);
                            anim.CrossFade("BoardSlide", 0.2f);
                        }
                        else
                        {
                            guiControl.TrickTry(angGain, 3, rigidBody.velocity.z);
                            anim.CrossFade("BlindSideGrind", 0.2f);
                        }
                    }
                    else
                    {
                        if (ang == -270)
                        {
                            if (isGoofy)
                            {
                                guiControl.TrickTry(angGain, 2, rigidBody.velocity.z);
                                anim.CrossFade("BoardSlide", 0.2f);
                            }
                            else
                            {
                                guiControl.TrickTry(angGain, 3, rigidBody.velocity.z);
                                anim.CrossFade("BlindSideGrind", 0.2f);
                            }
                        }
                        else
                        {
                            if (ang == 180)
                            {
                                guiControl.TrickTry(angGain, 1, rigidBody.velocity.z);
                            }
                            else
                            {
                                guiControl.TrickTry(angGain, 2, rigidBody.velocity.z);
                                anim.CrossFade("BoardSlide", 0.2f);
                            }
                        }
                    }
                }
            }
        }
        // Jumping off a rail adds 9 upward on a vertical upward swipe or a Space release. The
        // state changes to Jumping when the rail contact ends.
        if (isMobile)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).deltaPosition.y > minimumJumpSlideVelocity)
                {
                    if (Mathf.Abs(Input.GetTouch(0).deltaPosition.x) < Mathf.Abs(Input.GetTouch(0).deltaPosition.y))
                    {
                        anim.CrossFade(isGoofy ? "OllieGoofy" : "Ollie", 0.5f);
                        grindVelocity = rigidBody.velocity;
                        grindVelocity.y = rigidBody.velocity.y + 9;
                        rigidBody.velocity = grindVelocity;
                    }
                }
            }
        }
        else
        {
            if (Input.GetKeyUp(KeyCode.Space))
            {
                anim.CrossFade(isGoofy ? "OllieGoofy" : "Ollie", 0.5f);
                grindVelocity = rigidBody.velocity;
                grindVelocity.y = rigidBody.velocity.y + 9;
                rigidBody.velocity = grindVelocity;
            }
        }
    }
    
    /// <summary>
    /// Adds turbo seconds capped at 10. For example, 8 + 5 gives 10.
    /// </summary>
    public virtual void TurboAdd(float turboAdd)
    {
        turbo += turboAdd;
        if (turbo > 10)
        {
            turbo = 10;
        }
    }
    
    /// <summary>
    /// Mobile lane steering shared by Grounded, Hover, Jumping and Kicking. It picks a new
    /// `wantedLane` only when the player is settled in a lane, then moves sideways at
    /// `mobileSwitchSpeed` until the lane's x is reached or passed, and snaps there.
    /// </summary>
    void proccessLane()
    {
        if (currentLane == wantedLane)
        {
            // One step per swipe: `accX` is zeroed and `ignoreTouch` set, and `Update` stops
            // refreshing `accX` until every finger lifts. Lane indices stay within 0 and
            // `lanes.Length - 1`.
            if (accX < -turnTreshold && wantedLane > 0)
            {
                wantedLane--;
                accX = 0;
                ignoreTouch = true;
            }
            if (accX > turnTreshold && wantedLane < lanes.Length - 1)
            {
                wantedLane++;
                accX = 0;
                ignoreTouch = true;
            }
        }
        if (currentLane > wantedLane)
        {
            // While the target lane is still to the left, the board leans toward -60 yaw. Once x
            // passes it, position and yaw snap and `currentLane` catches up. For lanes 2 units
            // apart and a switch speed of 10, this takes about 0.2 s.
            if (me.position.x > lanes[wantedLane])
            {
                Vector3 leftAngles = me.eulerAngles;
                leftAngles.y = Mathf.LerpAngle(me.eulerAngles.y, -60, dT * 2);
                me.eulerAngles = leftAngles;
                turning = true;
                anim.CrossFade(isGoofy ? "TurnLeftGoofy" : "TurnLeft", 0.5f);
                v.x = -mobileSwitchSpeed;
            }
            else
            {
                Vector3 lanePos = me.position;
                lanePos.x = lanes[wantedLane];
                me.position = lanePos;
                currentLane = wantedLane;
                Vector3 laneAngles = me.eulerAngles;
                laneAngles.y = 0;
                me.eulerAngles = laneAngles;
                v.x = 0;
            }
        }
        if (currentLane < wantedLane)
        {
            if (me.position.x < lanes[wantedLane])
            {
                Vector3 rightAngles = me.eulerAngles;
                rightAngles.y = Mathf.LerpAngle(me.eulerAngles.y, 60, dT * 2);
                me.eulerAngles = rightAngles;
                turning = true;
                anim.CrossFade(isGoofy ? "TurnRightGoofy" : "TurnRight", 0.5f);
                v.x = mobileSwitchSpeed;
            }
            else
            {
                Vector3 lanePos = me.position;
                lanePos.x = lanes[wantedLane];
                me.position = lanePos;
                currentLane = wantedLane;
                Vector3 laneAngles = me.eulerAngles;
                laneAngles.y = 0;
                me.eulerAngles = laneAngles;
                v.x = 0;
            }
        }
        Vector3 laneVelocity = rigidBody.velocity;
        // Sideways velocity is set directly rather than lerped, so lane moves start and stop at
        // once, while forward velocity still eases.
        laneVelocity.x = v.x;
        rigidBody.velocity = laneVelocity;
        laneVelocity = rigidBody.velocity;
        laneVelocity.z = Mathf.Lerp(rigidBody.velocity.z, v.z, dT * 5);
        rigidBody.velocity = laneVelocity;
    }
    
    /// <summary>
    /// Airborne state. Mobile players can still change lanes and start a flip with a downward
    /// swipe. Desktop players spin at 200 degrees per second and start a flip with Space.
    /// </summary>
    void Jumping()
    {
        anim.CrossFade(isGoofy ? "OllieGoofy" : "Ollie", 0.5f);
        if (isMobile)
        {
            this.proccessLane();
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).deltaPosition.y < -(minimumJumpSlideVelocity))
                {
                    if (Mathf.Abs(Input.GetTouch(0).deltaPosition.x) < Mathf.Abs(Input.GetTouch(0).deltaPosition.y))
                    {
                        // On mobile the flip is picked at random: HeelFlip scores style 5 and
                        // KickFlip style 4.
                        if (UnityEngine.Random.value > 0.5f)
                        {
                            kickAnimation = "HeelFlip";
                            stylePoint = 5;
                        }
                        else
                        {
                            kickAnimation = "KickFlip";
                            stylePoint = 4;
                        }
                        command = new Action(this.Kicking);
                    }
                }
            }
        }
        else
        {
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                Vector3 spinAngles = me.eulerAngles;
                spinAngles.y = me.eulerAngles.y - dT * 200;
                me.eulerAngles = spinAngles;
                angGain = (int)(angGain - dT * 200);
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                Vector3 spinAngles = me.eulerAngles;
                spinAngles.y = me.eulerAngles.y + dT * 200;
                me.eulerAngles = spinAngles;
                angGain = (int)(angGain + dT * 200);
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // On desktop, holding Right when Space is pressed chooses HeelFlip, and anything
                // else chooses KickFlip.
                if (Input.GetKey(KeyCode.RightArrow))
                {
                    kickAnimation = "HeelFlip";
                    stylePoint = 5;
                }
                else
                {
                    kickAnimation = "KickFlip";
                    stylePoint = 4;
                }
                command = new Action(Kicking);
            }
        }
        // Trick code 0 is reported every frame once the player has been airborne for more than 0.5
        // seconds.
        if (jumpCtr > 0.5f)
        {
            guiControl.TrickTry(angGain, 0, rigidBody.velocity.z);
        }
        else
        {
            jumpCtr += dT;
        }
    }
    
    /// <summary>
    /// Plays the chosen flip and returns to Jumping once 80% of the clip has played. It shares
    /// `jumpCtr` with Jumping, since only `OnCollisionExit` resets it.
    /// </summary>
    void Kicking()
    {
        anim.CrossFade(kickAnimation, 0.1f);
        if (isMobile)
        {
            this.proccessLane();
        }
        else
        {
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                Vector3 spinAngles = me.eulerAngles;
                spinAngles.y = me.eulerAngles.y - dT * 200;
                me.eulerAngles = spinAngles;
                angGain = (int)(angGain - dT * 200);
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                Vector3 spinAngles = me.eulerAngles;
                spinAngles.y = me.eulerAngles.y + dT * 200;
                me.eulerAngles = spinAngles;
                angGain = (int)(angGain + dT * 200);
            }
        }
        // Landing in `OnCollisionEnter` while still in this state counts as a failed flip and
        // calls `Fall`.
        if (anim[kickAnimation].normalizedTime > 0.8f)
        {
            command = new Action(Jumping);
        }
        if (jumpCtr > 0.5f)
        {
            guiControl.TrickTry(angGain, stylePoint, rigidBody.velocity.z);
        }
        else
        {
            jumpCtr += dT;
        }
    }
    
    /// <summary>
    /// Any collider contact ending starts a jump, except while falling or hovering. If another
    /// ground contact remains, `OnCollisionStay` returns the player to Grounded on its next call.
    /// </summary>
    public virtual void OnCollisionExit(Collision hit)
    {
        if (command == new Action(Falling) || command == new Action(Hover))
        {
            return;
        }
        angGain = 0;
        isJumping = true;
        // Sounds play only when the listener volume is above zero.
        if (AudioListener.volume > 0)
        {
            audioSource.PlayOneShot(jumpSound);
        }
        command = new Action(this.Jumping);
        jumpCtr = 0;
    }
    
    /// <summary>
    /// Entering a trigger tagged "grindable" starts grinding, except during a fall or hover.
    /// </summary>
    public virtual void OnTriggerEnter(Collider hit)
    {
        if (hit.tag == "grindable" && command != new Action(Falling) && command != new Action(Hover))
        {
            command = new Action(this.Grinding);
        }
    }
    
    /// <summary>
    /// Classifies a new contact. Walls ahead can cause a fall, and side walls on mobile push the
    /// lane change back. The averaged normal decides between a failed flip, a grind on a grindable,
    /// or a normal landing. Finally speed is recomputed from the velocity along the facing.
    /// </summary>
    public virtual void OnCollisionEnter(Collision hit)
    {
        int i;
        float wantedRot;
        if (command == new Action(Grinding) || command == new Action(Falling))
        {
            return;
        }
        normalAvg = Vector3.zero;
        for (i = 0; i < hit.contacts.Length; i++)
        {
            normalAvg += hit.contacts[i].normal;
            // A normal with z below -0.65 faces back along the direction of travel, meaning an
            // obstacle ahead. It causes a fall only when away from the last fall spot, unshielded,
            // faster than `hitTreshold`, and no longer immune.
            if (hit.contacts[i].normal.z < -0.65f)
            {
                if (Mathf.Abs(fallPlace.z - me.position.z) > 2)
                {
                    if (!shield.active)
                    {
                        if (Mathf.Abs(speed) > hitTreshold)
                        {
                            if (immune <= 0)
                            {
                                fallPlace = me.position;
                                this.Fall();
                                return;
                            }
                        }
                    }
                }
            }
            if (Mathf.Abs(hit.contacts[i].normal.x) > 0.5f)
            {
                if (isMobile)
                {
                    // A normal with positive x means the wall is on the left. If the player was
                    // moving left, the lane change reverses: `currentLane` takes the blocked lane
                    // and `wantedLane` steps back right, so `proccessLane` returns the player. The
                    // negative-x case mirrors this.
                    if (hit.contacts[i].normal.x > 0)
                    {
                        if (wantedLane < currentLane)
                        {
                            currentLane = wantedLane;
                            wantedLane++;
                            accX = 0;
                            ignoreTouch = true;
                            break;
                        }
                    }
                    else
                    {
                        if (wantedLane > currentLane)
                        {
                            currentLane = wantedLane;
                            wantedLane--;
                            accX = 0;
                            ignoreTouch = true;
                            break;
                        }
                    }
                }
            }
        }
        normalAvg /= hit.contacts.Length;
        wantedRot = default(float);
        // A contact averaging mostly upward (small x and z) counts as a landing surface.
        if (Mathf.Abs(normalAvg.x) < 0.5f)
        {
            if (Mathf.Abs(normalAvg.z) < 0.75f)
            {
                if (command != new Action(Hover))
                {
                    if (command == new Action(Kicking))
                    {
                        fallPlace = me.position;
                        this.Fall();
                        return;
                    }
                    else
                    {
                        if (hit.gameObject.tag == "grindable")
                        {
                            Vector3 grindAngles = me.eulerAngles;
                            grindAngles.x = 0;
                            me.eulerAngles = grindAngles;
                            grindAngles = me.eulerAngles;
                            // The grind yaw snaps to the nearest multiple of 90, then is brought
                            // into [0, 360). The +36000 lifts large negative values first, since
                            // C# `%` keeps the sign of the dividend. For example, yaw 200 gives
                            // round(2.22) = 2, so 180.
                            grindAngles.y = (Mathf.Round(me.eulerAngles.y / 90)) * 90;
                            me.eulerAngles = grindAngles;
                            if (me.eulerAngles.y <= -180)
                            {
                                grindAngles = me.eulerAngles;
                                grindAngles.y = me.eulerAngles.y + 36000;
                                me.eulerAngles = grindAngles;
                            }
                            grindAngles = me.eulerAngles;
                            grindAngles.y = me.eulerAngles.y % 360;
                            me.eulerAngles = grindAngles;
                            command = new Action(Grinding);
                            return;
                        }
                        else
                        {
                            StartCoroutine(guiControl.TrickDone(true));
                            isJumping = false;
                            audioSource.ignoreListenerVolume = false;
                            if (AudioListener.volume > 0)
                            {
                                audioSource.PlayOneShot(landSound);
                            }
                            command = new Action(Grounded);
                            // Heading of travel in degrees measured from +z toward +x. Velocity
                            // (0, 0, 10) gives 0 and (10, 0, 0) gives 90.
                            wantedRot = 90 - Mathf.Atan2(rigidBody.velocity.z, rigidBody.velocity.x) * Mathf.Rad2Deg;
                            // Facing more than 90 degrees away from travel means the player landed
                            // backwards. The stance flips, the body turns 180 to face travel, and
                            // the rig under the switcher turns back 180, so the model keeps its
                            // world facing.
                            if (Mathf.DeltaAngle(me.eulerAngles.y, wantedRot) > 90)
                            {
                                isGoofy = !isGoofy;
                                Vector3 landAngles = me.eulerAngles;
                                landAngles.y = me.eulerAngles.y - 180;
                                me.eulerAngles = landAngles;
                                Vector3 switchAngles = switcher.localEulerAngles;
                                switchAngles.y = switcher.localEulerAngles.y + 180;
                                switcher.localEulerAngles = switchAngles;
                            }
                            else
                            {
                                if (Mathf.DeltaAngle(me.eulerAngles.y, wantedRot) < -90)
                                {
                                    isGoofy = !isGoofy;
                                    Vector3 landAngles = me.eulerAngles;
                                    landAngles.y = me.eulerAngles.y + 180;
                                    me.eulerAngles = landAngles;
                                    Vector3 switchAngles = switcher.localEulerAngles;
                                    switchAngles.y = switcher.localEulerAngles.y + 180;
                                    switcher.localEulerAngles = switchAngles;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Speed becomes the velocity projected onto the facing. `wantedRot` stays 0 unless a
        // normal landing set it. For example, |v| 10 with yaw 30 and `wantedRot` 0 gives 10 × cos
        // 30 ≈ 8.66.
        speed = Mathf.Abs(rigidBody.velocity.magnitude * Mathf.Cos((me.eulerAngles.y - wantedRot) * Mathf.Deg2Rad));
    }
    
    /// <summary>
    /// Penalises 500 points, throws the ragdoll, ends any hover, and enters Falling. `DollFall`
    /// runs before speed is zeroed, so the ragdoll's forward impulse uses the speed at impact.
    /// </summary>
    public virtual void Fall()
    {
        SubstractScore(500);
        ((SmoothFollow)Camera.main.GetComponent(typeof(SmoothFollow))).target = camTarget;
        DollFall();
        Vector3 fallVelocity = rigidBody.velocity;
        // z is set to -1 before the later zeroing.
        fallVelocity.z = -1;
        rigidBody.velocity = fallVelocity;
        StartCoroutine(guiControl.TrickDone(false));
        fallTime = 0;
        command = new Action(Falling);
        if (AudioListener.volume > 0)
        {
            audioSource.PlayOneShot(fallSound);
        }
        speed = 0;
        hoverTime = 0;
        guiControl.UpdateRocketBar(0);
        if (UnityEngine.Random.value < 0.5f)
        {
            fallAnim = "Fall";
        }
        else
        {
            fallAnim = "Fall2";
        }
        // Velocity is cleared, and the board swap undoes a hover interrupted by the fall.
        rigidBody.velocity = Vector3.zero;
        hoverBoard.SetActiveRecursively(false);
        skateBoard.SetActiveRecursively(true);
    }
    
    /// <summary>
    /// Shows the ragdoll at the player's pose and hides the animated rig. Its impulse is 20 upward
    /// plus `speed * 10` forward, so at speed 20 it flies forward with 200.
    /// </summary>
    public virtual void DollFall()
    {
        doll.SetActive(true);
        doll.transform.position = me.position;
        doll.transform.rotation = me.rotation;
        doll.rigidbody.AddForce(new Vector3(0, 20, speed * 10), ForceMode.Impulse);
        switcher.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Runs while down, also after the finish through `Update`. Velocity halves every frame until,
    /// after 2 seconds, the player respawns.
    /// </summary>
    public virtual void Falling()
    {
        rigidBody.velocity = rigidBody.velocity * 0.5f;
        anim.CrossFade(fallAnim, 0.2f);
        fallTime += dT;
        if (fallTime > 2)
        {
            // Respawn x is the current lane centre on mobile or 0 on desktop. The player is lifted
            // 1 unit, then a 0.25-radius sphere is cast down to place them 1.5 above the surface
            // below.
            Vector3 respawnPos = me.position;
            if (isMobile)
            {
                respawnPos.x = lanes[currentLane];
            }
            else
            {
                respawnPos.x = 0;
            }
            me.position = respawnPos;
            respawnPos = me.position;
            respawnPos.y = me.position.y + 1;
            me.position = respawnPos;
            if (Physics.SphereCast(me.position, 0.25f, Vector3.down, out rayHit, 9999))
            {
                respawnPos = me.position;
                respawnPos.y = rayHit.point.y + 1.5f;
                me.position = respawnPos;
            }
            // Resets rotation, stance and the rig's yaw, swaps the ragdoll back for the rig, and
            // grants 2 seconds of immunity against front hits.
            me.rotation = Quaternion.identity;
            command = new Action(Grounded);
            anim.Stop();
            doll.SetActive(false);
            isGoofy = false;
            Vector3 resetAngles = me.eulerAngles;
            resetAngles.y = 0;
            me.eulerAngles = resetAngles;
            Vector3 switcherAngles = switcher.localEulerAngles;
            switcherAngles.y = 0;
            switcher.localEulerAngles = switcherAngles;
            switcher.gameObject.SetActive(true);
            immune = 2;
        }
    }
    
    /// <summary>
    /// Runs for each ongoing contact. Side walls straighten a grounded player and cancel a mobile
    /// lane change into them, front walls can cause a fall as in `OnCollisionEnter`, an
    /// upward-facing contact keeps or returns the player to Grounded, and the body tilts to match
    /// the slope's normal.
    /// </summary>
    public virtual void OnCollisionStay(Collision hit)
    {
        int i;
        float temp;
        if (command == new Action(Grinding) || command == new Action(Falling))
        {
            return;
        }
        normalAvg = Vector3.zero;
        for (i = 0; i < hit.contacts.Length; i++)
        {
            normalAvg += hit.contacts[i].normal;
            if (Mathf.Abs(hit.contacts[i].normal.x) > 0.65f)
            {
                if (command == new Action(Grounded))
                {
                    Vector3 wallAngles = this.transform.eulerAngles;
                    wallAngles.y = 0;
                    this.transform.eulerAngles = wallAngles;
                    if (isMobile)
                    {
                        if (hit.contacts[i].normal.x > 0)
                        {
                            // Unlike `OnCollisionEnter`, this leaves `currentLane` alone. Stepping
                            // `wantedLane` back toward it aborts the lane change in place.
                            if (wantedLane < currentLane)
                            {
                                wantedLane++;
                                accX = 0;
                                ignoreTouch = true;
                                break;
                            }
                        }
                        else
                        {
                            if (wantedLane > currentLane)
                            {
                                wantedLane--;
                                accX = 0;
                                ignoreTouch = true;
                                break;
                            }
                        }
                    }
                }
            }
            if (hit.contacts[i].normal.z < -0.65f)
            {
                if (Mathf.Abs(fallPlace.z - me.position.z) > 2)
                {
                    if (!shield.active)
                    {
                        if (Mathf.Abs(speed) > hitTreshold)
                        {
                            if (immune <= 0)
                            {
                                fallPlace = me.position;
                                this.Fall();
                                return;
                            }
                        }
                    }
                }
            }
        }
        tempRotY = me.eulerAngles.y;
        // Normalising keeps only the direction of the summed normals, so the thresholds below do
        // not depend on the contact count.
        normalAvg = normalAvg.normalized;
        if (Mathf.Abs(normalAvg.x) < 0.5f)
        {
            if (Mathf.Abs(normalAvg.z) < 0.75f)
            {
                if (Mathf.Abs(normalAvg.y) > 0.5f)
                {
                    if (command != new Action(Hover))
                    {
                        // The land sound plays only when arriving from a jump, not on every frame
                        // of ground contact.
                        if (isJumping)
                        {
                            if (AudioListener.volume > 0)
                            {
                                audioSource.PlayOneShot(landSound);
                            }
                        }
                        isJumping = false;
                        command = new Action(Grounded);
                    }
                }
            }
        }
        if (Mathf.Abs(normalAvg.z) < 0.5f)
        {
            // Aligning the up axis to a mostly vertical normal tilts the body to the slope but
            // also overwrites the yaw. That yaw was saved in `tempRotY` above.
            me.rotation = Quaternion.FromToRotation(Vector3.up, normalAvg);
        }
        // The pitch is replaced by `Mathf.Sin` of the yaw change, which always lies in [-1, 1]
        // degrees. Then the saved yaw is restored and roll cleared.
        temp = Mathf.Sin(tempRotY - me.eulerAngles.y);
        Vector3 stayAngles = me.eulerAngles;
        stayAngles.x = temp;
        me.eulerAngles = stayAngles;
        stayAngles = me.eulerAngles;
        stayAngles.y = tempRotY;
        me.eulerAngles = stayAngles;
        stayAngles = me.eulerAngles;
        stayAngles.z = 0;
        me.eulerAngles = stayAngles;
    }

}
