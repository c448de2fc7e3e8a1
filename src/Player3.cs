/*
 * Drives a Unity skateboarder through a per-frame state machine: the `command` delegate holds one
 * of Grounded, Jumping, Kicking, Grinding, Hover or Falling, and Update calls it once per frame
 * while the race is not finished. Collision and trigger callbacks move the rider between states:
 * leaving a surface starts a jump, touching a floor lands, a grindable surface starts a grind, and
 * a hard frontal hit starts a fall. Speed, turbo, shield and hover timers, trick spin and landing
 * stance are kept in fields shared by all of these methods. Start must run first, because it
 * caches the transform, rigidbody, animation and level pool that every state uses. Falls swap the
 * rider for a separate doll object until Falling respawns her.
 */
using UnityEngine;

[System.Serializable]
public class Player3 : MonoBehaviour {
    public GUIControl guiControl;
    public Transform switcher;
	public ParticleSystem snow;
	public GameObject speedFX;
	public GameObject doll;
	public GameObject skateBoard;
	public GameObject hoverBoard;
	
	public GameObject shield;
	
    public bool isMobile = false;
    /// <summary>
    /// Least magnitude of `accX` (range -1..1) that counts as a steer left or right on mobile.
    /// </summary>
    public float turnTreshold = 0.25f;
    /// <summary>
    /// Compared against the touch's per-frame `deltaPosition.y` in pixels; a swipe up faster than
    /// this starts an ollie, and a swipe down faster than this starts a flip while airborne.
    /// </summary>
    public float minimumJumpSlideVelocity = 10;
    public float moveSidewaysForce = 10;

    private Rigidbody rigidBody;
    private Transform me;
    private float dT;
    private bool turning = false;
	private bool isJumping = false;
	/// <summary>
	/// The current state method, which Update calls each frame; states are tested with `==` against
	/// a new delegate, which is true when the target and the method are the same.
	/// </summary>
	private System.Action command;
    
    private Vector3 v;
    private Animation anim;
    private bool isGoofy = false;
    /// <summary>
    /// Seconds spent airborne since the last take-off; once it passes 0.5, the trick is reported to
    /// the GUI every frame.
    /// </summary>
    private float jumpCtr = 0;
    /// <summary>
    /// Seconds left during which frontal hits cannot cause a fall; set to 2 on respawn.
    /// </summary>
    private float immune = 0;
    /// <summary>
    /// Mobile brake timer: a downward swipe sets it to 1, so braking lasts about one second.
    /// </summary>
    private float braking = 0;
    /// <summary>
    /// Seconds of turbo left, counted down in Update and capped at 10 by TurboAdd; while above
    /// zero, ground acceleration and top speed both rise.
    /// </summary>
    public float turbo = 0;
    private AudioSource audioSource;
    public AudioClip jumpSound;
    public AudioClip landSound;
    public AudioClip fallSound;
    public GUITexture icon;
    public bool finished = false;

    /// <summary>
    /// A frontal hit only causes a fall when the absolute value of `speed` is above this.
    /// </summary>
    public float hitTreshold;
    
    private float shieldTime = 0;        
    /// <summary>
    /// Position of the last fall; a new fall needs the rider to be more than 2 units away from it
    /// in z, so one obstacle cannot trip her repeatedly.
    /// </summary>
    private Vector3 fallPlace = Vector3.zero;
    private float hoverTime = 0;
    /// <summary>
    /// Whole degrees of yaw spun during the current jump, signed by direction, passed to the GUI as
    /// the trick's rotation.
    /// </summary>
    private int angGain = 0;
    
    private int raceLength;
    
    public float speed;
    private SubLevelPool subLevelPool;
    private Transform camTarget;
    /// <summary>
    /// Horizontal touch drag scaled to -1..1, computed in Update and read by the mobile steering
    /// code.
    /// </summary>
    private float accX;
    public bool jumpReq = false;
    private Vector3 v1;
    private RaycastHit rayHit ;
    private float startX;    
    /// <summary>
    /// Holds the flip animation name and, in `stylePoint`, its score code; both are converted back
    /// to string and int when Kicking uses them.
    /// </summary>
    private object kickAnimation;
    private object stylePoint;
    private float tempRotY;
    private Vector3 normalAvg;
    private float fallTime;
    
    private string commDebug;
    private string fallAnim;
    /// <summary>
    /// Runs every 0.5 s. It casts down from 3 units ahead of the rider; when nothing is found
    /// below, it casts again from 999 units higher and puts the rider 1 unit above whatever surface
    /// that second cast hits.
    /// </summary>
    public virtual void CheckHeight() {
        var origin = me.position;
        origin.z = origin.z + 3;
        // The first cast found ground below, so the rider's height is left alone.
        if (Physics.Raycast(origin, Vector3.down, out rayHit, 9999)) {
        }
        else {
            origin.y = origin.y + 999;
            if (Physics.Raycast(origin, Vector3.down, out rayHit, 9999)) {
                var position = me.position;
                position.y = rayHit.point.y + 1;
                me.position = position;
            }
        }
        return;
    }
    
    public virtual void SubstractScore(int amount) {
        guiControl.SubstractScore(amount);
        return;
    }
    
    /// <summary>
    /// Caches components and sets animation playback, then prepares the doll used for falls and
    /// leaves it hidden.
    /// </summary>
    public virtual void Start() {
        me = base.gameObject.transform;
        isGoofy = false;
        rigidBody = base.gameObject.rigidbody;
        base.gameObject.rigidbody.velocity = Vector3.zero;
        anim = (Animation)base.gameObject.GetComponentInChildren(typeof(Animation));
        // Turn clips play at double speed, so steering poses are reached quickly.
        anim["TurnLeft"].speed = anim["TurnRight"].speed = anim["TurnLeftGoofy"].speed = anim["TurnRightGoofy"].speed = 2;
        // Fall and ollie clips hold their last frame until another clip takes over, while stop,
        // brake and paddle clips loop.
        anim["Fall"].wrapMode = anim["Fall2"].wrapMode = anim["Ollie"].wrapMode = anim["OllieGoofy"].wrapMode = WrapMode.ClampForever;
        anim["stop"].wrapMode = anim["stopGoofy"].wrapMode = anim["Brake"].wrapMode = anim["BrakeGoofy"].wrapMode = anim["paddle"].wrapMode = anim["paddleGoofy"].wrapMode = WrapMode.Loop;
        anim["paddle"].speed = anim["paddleGoofy"].speed = 1.75F;
        anim["PreOllie"].wrapMode = anim["PreOllieGoofy"].wrapMode = WrapMode.Loop;
        commDebug = "grounded";
        camTarget = base.gameObject.transform.FindChild("Cam Target");
        // `raceLength` counts level segments; Update multiplies it by 80, the segment length, to
        // map progress onto the HUD icon.
        raceLength = ((SubLevelPool)Camera.main.gameObject.GetComponent(typeof(SubLevelPool))).distToFinish;
        subLevelPool = (SubLevelPool)Camera.main.gameObject.GetComponent(typeof(SubLevelPool));
        audioSource = (AudioSource)base.gameObject.GetComponent(typeof(AudioSource));
        shield.SetActive(false);
        // Starts the periodic height check after half a second.
        InvokeRepeating("CheckHeight", 0.5F, 0.5F);
        switcher.gameObject.SendMessage("OnEnable", SendMessageOptions.DontRequireReceiver);
        var dollArmature = doll.transform.FindChild("Armature");
        var skaterArmature = switcher.FindChild("SkatergirlRigged/Armature");
        int childIndex;
        // Each doll bone is shown only if the skater rig has a bone of the same name that is
        // active, so the doll copies which parts are visible; unmatched doll bones are hidden.
        for (childIndex = 0; childIndex < dollArmature.childCount; childIndex++) {
            if (skaterArmature.FindChild(dollArmature.GetChild(childIndex).gameObject.name)) {
                dollArmature.GetChild(childIndex).gameObject.SetActive(skaterArmature.FindChild(dollArmature.GetChild(childIndex).gameObject.name).gameObject.active);
            }
            else {
                dollArmature.GetChild(childIndex).gameObject.SetActive(false);
            }
        }
        doll.SetActive(false);
    }
    
    /// <summary>
    /// Hover state: counts down hover time, steers and accelerates like Grounded but with a 25 cap,
    /// and holds the board about 5 units above the interpolated level height; when time runs out it
    /// returns to the skateboard in the Jumping state.
    /// </summary>
    public virtual void Hover() {
        hoverTime -= dT;
        guiControl.UpdateRocketBar(hoverTime);
        // A fall can start while the timer is already counted down above, so the update stops here
        // for the rest of the frame.
        if (command == new System.Action(this.Falling)) {
            return;
        }
        turning = false;
        if (isMobile) {
            // On mobile the hoverboard always gains 5 units/s each second; on keyboard only while
            // Up is held.
            speed += dT * 5;
            if (accX < -turnTreshold) {
                var euler = me.eulerAngles;
                // Target yaw is proportional to the drag, so a full drag (|accX| = 1) turns toward
                // ±60 degrees.
                euler.y = Mathf.LerpAngle(me.eulerAngles.y, -60 * Mathf.Abs(accX), dT * 4);
                me.eulerAngles = euler;
                turning = true;
                anim.CrossFade(!isGoofy ? "TurnLeft" : "TurnLeftGoofy", 0.5F);
            }
            if (accX > turnTreshold) {
                var euler = me.eulerAngles;
                euler.y = Mathf.LerpAngle(me.eulerAngles.y, 60 * Mathf.Abs(accX), dT * 4);
                me.eulerAngles = euler;
                turning = true;
                anim.CrossFade(!isGoofy ? "TurnRight" : "TurnRightGoofy", 0.5F);
            }
            if (!turning) {
                var euler = me.eulerAngles;
                euler.y = Mathf.LerpAngle(me.eulerAngles.y, 0, dT * 0.5F);
                me.eulerAngles = euler;
                anim.CrossFade(!isGoofy ? "Stand" : "StandGoofy", 0.5F);
            }
        }
        else {
            if (Input.GetKey(KeyCode.LeftArrow)) {
                var position = me.position;
                position.x = me.position.x - moveSidewaysForce * dT;
                me.position = position;
                turning = true;
                anim.CrossFade(!isGoofy ? "TurnLeft" : "TurnLeftGoofy", 0.5F);
            }
            if (Input.GetKey(KeyCode.RightArrow)) {
                var position = me.position;
                position.x = me.position.x + moveSidewaysForce * dT;
                me.position = position;
                turning = true;
                anim.CrossFade(!isGoofy ? "TurnRight" : "TurnRightGoofy", 0.5F);
            }
            if (!turning) {
                var euler = me.eulerAngles;
                euler.y = Mathf.LerpAngle(me.eulerAngles.y, 0, dT * 0.5F);
                me.eulerAngles = euler;
                anim.CrossFade(!isGoofy ? "Stand" : "StandGoofy", 0.5F);
            }
            if (Input.GetKey(KeyCode.UpArrow)) {
                speed += dT * 5;
            }
        }
        // Hover top speed is 25 units/s whether or not turbo is active.
        if (speed > 25) {
            speed = 25;
        }
        // Converts yaw degrees to radians to split speed into world x and z, with yaw 0 heading
        // along +z; for yaw 30 and speed 20 this gives x = 10 and z ≈ 17.3.
        v.x = Mathf.Sin(me.eulerAngles.y * 0.0174532925F) * speed;
        v.z = Mathf.Cos(me.eulerAngles.y * 0.0174532925F) * speed;
        var velocityX = rigidBody.velocity;
        // Each axis closes 5·dT of the gap to the target per frame, which is about 10% at 50 fps,
        // so turns and speed changes ease in.
        velocityX.x = Mathf.Lerp(rigidBody.velocity.x, v.x, dT * 5);
        rigidBody.velocity = velocityX;
        var velocityZ = rigidBody.velocity;
        velocityZ.z = Mathf.Lerp(rigidBody.velocity.z, v.z, dT * 5);
        rigidBody.velocity = velocityZ;
        // Level heights are blended across each 80-unit segment by how far into it the rider is;
        // at z = 120 the blend is 40/80 = 0.5, halfway between the previous and current level
        // heights, plus 5 units of clearance.
        float hoverHeight = Mathf.Lerp(subLevelPool.prevLevelHeight, subLevelPool.levelHeight, (me.position.z % 80) / 80) + 5;
        // Above the hover height any downward velocity is cancelled; below it an upward
        // acceleration of 40 pushes the board back up.
        if (me.position.y >= hoverHeight) {
            if (rigidBody.velocity.y < 0) {
                var velocity = rigidBody.velocity;
                velocity.y = 0;
                rigidBody.velocity = velocity;
            }
        }
        else {
            rigidBody.AddForce(Vector3.up * 40, ForceMode.Acceleration);
        }
        v1.x = 0;
        v1.y = me.position.y + 10;
        v1.z = me.position.z;
        var tilt = me.eulerAngles;
        // Pitches the board by 1.5 degrees per unit of speed, so it reaches 37.5 degrees at the 25
        // cap.
        tilt.x = speed * 1.5F;
        me.eulerAngles = tilt;
        // Camera goes back to the rider's camera target, the boards swap, and the rider continues
        // in the air as if jumping.
        if (hoverTime <= 0) {
            ((SmoothFollow)Camera.main.gameObject.GetComponent(typeof(SmoothFollow))).target = camTarget;
            hoverBoard.SetActiveRecursively(false);
            skateBoard.SetActiveRecursively(true);
            command = new System.Action(this.Jumping);
            isJumping = true;
        }
    }
    
    public virtual void Jump() {
        jumpReq = true;
    }
    
    /// <summary>
    /// Gives 10 seconds of hover, shows the hoverboard, points the camera straight at the rider and
    /// clears any tilt or spin.
    /// </summary>
    public virtual void StartHover() {
        hoverTime = 10;
        hoverBoard.SetActiveRecursively(true);
        skateBoard.SetActiveRecursively(false);
        ((SmoothFollow)Camera.main.gameObject.GetComponent(typeof(SmoothFollow))).target = me;
        command = new System.Action(this.Hover);
        me.rotation = Quaternion.identity;
    }
    
    /// <summary>
    /// Shows the shield for 10 seconds; Update counts the time down and hides it again.
    /// </summary>
    public virtual void StartShield() {
        shieldTime = 10;
        shield.SetActiveRecursively(true);
    }
    
    /// <summary>
    /// Per-frame input and HUD updates, then runs the current state; after the finish it only slows
    /// the rider to a stop and waits for restart or quit keys.
    /// </summary>
    public virtual void Update() {
        // Ties the physics step to time scale so there are still 50 physics steps per real second
        // when the game is slowed.
        Time.fixedDeltaTime = 0.02F * Time.timeScale;
        if (Input.touchCount > 0) {
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                startX = Input.GetTouch(0).position.x;
            }
            // Drag is measured from where the touch began and scaled so that a fifth of the screen
            // width reaches full steer; on a 1000-pixel-wide screen a 100-pixel drag gives 0.5.
            accX = (Input.GetTouch(0).position.x - startX) * 5F / Screen.width;
            accX = Mathf.Clamp(accX, -1, 1);
        }
        else {
            accX = 0;
        }
        // After the finish only a fall in progress keeps running; other states are no longer
        // called.
        if (finished) {
            if (command == new System.Action(this.Falling)) {
                command();
            }
            if (Input.GetKeyDown(KeyCode.R)) {
                Application.LoadLevel("game");
            }
            if (Input.GetKeyDown(KeyCode.Escape)) {
                Application.LoadLevel("title");
            }
            guiControl.ShowFinish();
            var velocityZ = rigidBody.velocity;
            // Both horizontal velocity components decay toward zero by a fraction dT per frame.
            velocityZ.z = Mathf.Lerp(rigidBody.velocity.z, 0, dT);
            rigidBody.velocity = velocityZ;
            var velocityX = rigidBody.velocity;
            velocityX.x = Mathf.Lerp(rigidBody.velocity.x, 0, dT);
            rigidBody.velocity = velocityX;
            // Below 1 unit/s forward the stop animation plays, otherwise the standing pose.
            if (rigidBody.velocity.z < 1) {
                anim.CrossFade(!isGoofy ? "stop" : "stopGoofy", 0.5F);
            }
            else {
                anim.CrossFade(!isGoofy ? "Stand" : "StandGoofy", 0.5F);
            }
        }
        else {
            if (Input.GetKeyDown(KeyCode.Escape) && Time.timeScale > 0) {
                guiControl.ShowPaws();
            }
            var iconPosition = icon.transform.position;
            // Progress icon moves from 0.1 up the screen by 0.75 times the share of the race
            // covered; with raceLength 10 the race is 800 units long and z = 400 puts the icon at
            // 0.475.
            iconPosition.y = 0.1F + me.position.z / (80F * raceLength) * 0.75F;
            icon.transform.position = iconPosition;
            // The icon is held at 0.88 at most, which it reaches just past the end of the race.
            if (icon.transform.position.y > 0.88F) {
                var clampedPosition = icon.transform.position;
                clampedPosition.y = 0.88F;
                icon.transform.position = clampedPosition;
            }
            // Stops the rider from drifting backwards uphill by cutting any negative z velocity.
            // This runs in every state except Falling.
            if (command != new System.Action(this.Falling)) {
                if (rigidBody.velocity.z <= 0) {
                    var velocity = rigidBody.velocity;
                    velocity.z = 0;
                    rigidBody.velocity = velocity;
                }
            }
            // dT is refreshed here, so state methods called later in this frame use this frame's
            // delta time.
            dT = Time.deltaTime;
            guiControl.UpdateTurboBar(turbo);
            turbo -= dT;
            if (turbo <= 0) {
                turbo = 0;
            }
            snow.enableEmission = false;
            // Speed effect shows only while turbo remains and the rider is not falling.
            speedFX.SetActive(turbo > 0 && command != new System.Action(this.Falling));
            if (shield.active) {
                // Scrolls the shield texture while it is shown and counts its time down.
                var offset = shield.renderer.material.mainTextureOffset;
                offset.y = shield.renderer.material.mainTextureOffset.y + dT * 5;
                shield.renderer.material.mainTextureOffset = offset;
                shieldTime -= dT;
                guiControl.UpdateShieldBar(shieldTime);
                if (shieldTime <= 0) {
                    shield.SetActive(false);
                }
            }
            if (immune > 0) {
                immune -= dT;
            }
            // Runs the current state; every state method reads `dT` and the input handled above.
            if (command != null) {
                command();
            }
        }
    }
    
    /// <summary>
    /// Ground state: applies acceleration, braking and steering from touch or keys, caps speed,
    /// turns speed and yaw into velocity, and launches ollies.
    /// </summary>
    private void Grounded() {
        if (command == new System.Action(this.Falling)) {
            return;
        }
        turning = false;
        if (isMobile) {
            // Read before the brake timer is decremented, so a swipe seen this frame only takes
            // effect next frame.
            bool notBraking = braking <= 0;
            braking -= dT;
            if (Input.touchCount > 0) {
                if (Mathf.Abs(Input.GetTouch(0).deltaPosition.x) < Mathf.Abs(Input.GetTouch(0).deltaPosition.y)) {
                    // A mostly vertical touch moving down more than 2 pixels in one frame starts a
                    // one-second brake.
                    if (Input.GetTouch(0).deltaPosition.y < -2) {
                        braking = 1;
                    }
                }
            }
            // Accelerates at 5 units/s per second, or 25 with turbo; braking removes 10 units/s
            // per second and never goes below zero.
            if (notBraking) {
                if (turbo > 0) {
                    speed += dT * 25;
                }
                else {
                    speed += dT * 5;
                }
            }
            else {
                if (speed > 0) {
                    speed -= dT * 10;
                    anim.CrossFade(!isGoofy ? "Brake" : "BrakeGoofy", 0.1F);
                }
                else {
                    speed = 0;
                }
            }
            // Paddle animation plays below 18 units/s while accelerating.
            if (speed < 18) {
                if (notBraking) {
                    anim.CrossFade(!isGoofy ? "paddle" : "paddleGoofy", 0.1F);
                }
            }
            // Ground steering eases yaw toward ±60·|accX| at half the rate of the hover steering.
            if (accX < -turnTreshold) {
                var euler = me.eulerAngles;
                euler.y = Mathf.LerpAngle(me.eulerAngles.y, -60 * Mathf.Abs(accX), dT * 2);
                me.eulerAngles = euler;
                turning = true;
                anim.CrossFade(!isGoofy ? "TurnLeft" : "TurnLeftGoofy", 0.5F);
            }
            if (accX > turnTreshold) {
                var euler = me.eulerAngles;
                euler.y = Mathf.LerpAngle(me.eulerAngles.y, 60 * Mathf.Abs(accX), dT * 2);
                me.eulerAngles = euler;
                turning = true;
                anim.CrossFade(!isGoofy ? "TurnRight" : "TurnRightGoofy", 0.5F);
            }
            // With no steer and no brake, yaw eases back to straight ahead.
            if (!turning) {
                if (notBraking) {
                    var euler = me.eulerAngles;
                    euler.y = Mathf.LerpAngle(me.eulerAngles.y, 0, dT * 3);
                    me.eulerAngles = euler;
                    anim.CrossFade(!isGoofy ? "Stand" : "StandGoofy", 0.5F);
                }
            }
        }
        else {
            if (Input.GetKey(KeyCode.LeftArrow)) {
                var position = me.position;
                position.x = me.position.x - moveSidewaysForce * dT;
                me.position = position;
                turning = true;
                anim.CrossFade(!isGoofy ? "TurnLeft" : "TurnLeftGoofy", 0.5F);
            }
            if (Input.GetKey(KeyCode.RightArrow)) {
                var position = me.position;
                position.x = me.position.x + moveSidewaysForce * dT;
                me.position = position;
                turning = true;
                anim.CrossFade(!isGoofy ? "TurnRight" : "TurnRightGoofy", 0.5F);
            }
            if (!turning) {
                var euler = me.eulerAngles;
                euler.y = Mathf.LerpAngle(me.eulerAngles.y, 0, dT * 3);
                me.eulerAngles = euler;
                // Holding Space shows the crouch before the ollie, which fires when Space is
                // released.
                if (Input.GetKey(KeyCode.Space)) {
                    anim.CrossFade(!isGoofy ? "PreOllie" : "PreOllieGoofy", 0.5F);
                }
                else {
                    anim.CrossFade(!isGoofy ? "Stand" : "StandGoofy", 0.5F);
                }
            }
            // Keyboard accelerates only while Up is held and brakes only while Down is held
            // without Up.
            if (Input.GetKey(KeyCode.UpArrow)) {
                if (turbo > 0) {
                    speed += dT * 25;
                }
                else {
                    speed += dT * 5;
                }
                if (speed < 18) {
                    anim.CrossFade(!isGoofy ? "paddle" : "paddleGoofy", 0.1F);
                }
            }
            else {
                if (Input.GetKey(KeyCode.DownArrow)) {
                    if (speed > 0) {
                        speed -= dT * 10;
                        anim.CrossFade(!isGoofy ? "Brake" : "BrakeGoofy", 0.25F);
                    }
                    else {
                        speed = 0;
                    }
                }
            }
        }
        // Top speed is 25 with turbo and 20 without.
        if (turbo > 0) {
            if (speed > 25) {
                speed = 25;
            }
        }
        else {
            if (speed > 20) {
                speed = 20;
            }
        }
        // Same yaw-to-velocity split and easing as in Hover.
        v.x = Mathf.Sin(me.eulerAngles.y * 0.0174532925F) * speed;
        v.z = Mathf.Cos(me.eulerAngles.y * 0.0174532925F) * speed;
        var velocityX = rigidBody.velocity;
        velocityX.x = Mathf.Lerp(rigidBody.velocity.x, v.x, dT * 5);
        rigidBody.velocity = velocityX;
        var velocityZ = rigidBody.velocity;
        velocityZ.z = Mathf.Lerp(rigidBody.velocity.z, v.z, dT * 5);
        rigidBody.velocity = velocityZ;
        if (isMobile) {
            if (Input.touchCount > 0) {
                // An ollie needs upward velocity below 9 and the rider not already marked as
                // jumping, so one swipe cannot stack lifts over several frames.
                if (rigidBody.velocity.y < 9) {
                    if (!isJumping) {
                        // The swipe must move up faster than the threshold and be more vertical
                        // than horizontal.
                        if (Input.GetTouch(0).deltaPosition.y > minimumJumpSlideVelocity) {
                            if (Mathf.Abs(Input.GetTouch(0).deltaPosition.x) < Mathf.Abs(Input.GetTouch(0).deltaPosition.y)) {
                                anim.CrossFade(!isGoofy ? "Ollie" : "OllieGoofy", 0.2F);
                                var velocity = rigidBody.velocity;
                                velocity.y = rigidBody.velocity.y + 8;
                                rigidBody.velocity = velocity;
                                // Mobile ollies also raise speed to at least 10 units/s.
                                if (speed < 10) {
                                    speed = 10;
                                }
                            }
                        }
                    }
                }
            }
        }
        else {
            // Keyboard ollie adds 9 units/s upward when Space is released; leaving the surface
            // then triggers OnCollisionExit, which switches to Jumping.
            if (Input.GetKeyUp(KeyCode.Space)) {
                if (!isJumping) {
                    anim.CrossFade(!isGoofy ? "Ollie" : "OllieGoofy", 0.2F);
                    var velocity = rigidBody.velocity;
                    velocity.y = rigidBody.velocity.y + 9;
                    rigidBody.velocity = velocity;
                }
            }
        }
        // Plays the stop pose once speed is effectively zero.
        if (speed < 0.0001F) {
            anim.CrossFade(!isGoofy ? "stop" : "stopGoofy", 0.25F);
        }
    }
    
    /// <summary>
    /// Grind state: holds forward speed at the last target z velocity (at least 2), removes
    /// sideways drift, reports the trick every frame by facing angle and stance, and allows jumping
    /// off.
    /// </summary>
    private void Grinding() {
        float yaw;
        var forward = rigidBody.velocity;
        // `v.z` is the forward target speed last computed by Grounded or Hover, so the grind keeps
        // that speed.
        forward.z = v.z;
        rigidBody.velocity = forward;
        var sideways = rigidBody.velocity;
        sideways.x = 0;
        rigidBody.velocity = sideways;
        if (rigidBody.velocity.z < 2) {
            var slowest = rigidBody.velocity;
            slowest.z = 2;
            rigidBody.velocity = slowest;
        }
        // Yaw was snapped to a multiple of 90 on contact. Facing straight ahead or back reports
        // style code 1; sideways reports 2 with BoardSlide or 3 with BlindSideGrind depending on
        // stance, and any other angle reports 2.
        yaw = me.eulerAngles.y;
        if (yaw == 0) {
            guiControl.TrickTry(angGain, 1, rigidBody.velocity.z);
        }
        else {
            if (yaw == 90) {
                if (isGoofy) {
                    guiControl.TrickTry(angGain, 2, rigidBody.velocity.z);
                    anim.CrossFade("BoardSlide", 0.2F);
                }
                else {
                    guiControl.TrickTry(angGain, 3, rigidBody.velocity.z);
                    anim.CrossFade("BlindSideGrind", 0.2F);
                }
            }
            else {
                if (yaw == -90) {
                    if (!isGoofy) {
                        guiControl.TrickTry(angGain, 2, rigidBody.velocity.z);
                        anim.CrossFade("BoardSlide", 0.2F);
                    }
                    else {
                        guiControl.TrickTry(angGain, 3, rigidBody.velocity.z);
                        anim.CrossFade("BlindSideGrind", 0.2F);
                    }
                }
                else {
                    if (yaw == 270) {
                        if (!isGoofy) {
                            guiControl.TrickTry(angGain, 2, rigidBody.velocity.z);
                            anim.CrossFade("BoardSlide", 0.2F);
                        }
                        else {
                            guiControl.TrickTry(angGain, 3, rigidBody.velocity.z);
                            anim.CrossFade("BlindSideGrind", 0.2F);
                        }
                    }
                    else {
                        if (yaw == -270) {
                            if (isGoofy) {
                                guiControl.TrickTry(angGain, 2, rigidBody.velocity.z);
                                anim.CrossFade("BoardSlide", 0.2F);
                            }
                            else {
                                guiControl.TrickTry(angGain, 3, rigidBody.velocity.z);
                                anim.CrossFade("BlindSideGrind", 0.2F);
                            }
                        }
                        else {
                            if (yaw == 180) {
                                guiControl.TrickTry(angGain, 1, rigidBody.velocity.z);
                            }
                            else {
                                guiControl.TrickTry(angGain, 2, rigidBody.velocity.z);
                                anim.CrossFade("BoardSlide", 0.2F);
                            }
                        }
                    }
                }
            }
        }
        // Jumping off the rail has no isJumping check; lifting clear of the rail fires
        // OnCollisionExit, which starts Jumping.
        if (isMobile) {
            if (Input.touchCount > 0) {
                if (Input.GetTouch(0).deltaPosition.y > minimumJumpSlideVelocity) {
                    if (Mathf.Abs(Input.GetTouch(0).deltaPosition.x) < Mathf.Abs(Input.GetTouch(0).deltaPosition.y)) {
                        anim.CrossFade(!isGoofy ? "Ollie" : "OllieGoofy", 0.5F);
                        var velocity = rigidBody.velocity;
                        velocity.y = rigidBody.velocity.y + 9;
                        rigidBody.velocity = velocity;
                    }
                }
            }
        }
        else {
            if (Input.GetKeyUp(KeyCode.Space)) {
                anim.CrossFade(!isGoofy ? "Ollie" : "OllieGoofy", 0.5F);
                var velocity = rigidBody.velocity;
                velocity.y = rigidBody.velocity.y + 9;
                rigidBody.velocity = velocity;
            }
        }
    }
    
    /// <summary>
    /// Adds turbo seconds, capped at 10 in total.
    /// </summary>
    public virtual void TurboAdd(float turboAdd) {
        turbo += turboAdd;
        if (turbo > 10) {
            turbo = 10;
        }
    }
    
    /// <summary>
    /// Airborne state: spins the rider at 200 degrees per second while steering and tracks the spin
    /// in `angGain`; a downward swipe or Space starts a flip.
    /// </summary>
    private void Jumping() {
        anim.CrossFade(!isGoofy ? "Ollie" : "OllieGoofy", 0.5F);
        if (isMobile) {
            if (Input.touchCount > 0) {
            }
            else {
                // Without a touch there is no steering input in the air.
                accX = 0;
            }
            if (accX < -turnTreshold) {
                var euler = me.eulerAngles;
                // At 60 fps, dT·200 ≈ 3.33, so yaw turns 3.33 degrees while the int cast adds 3 to
                // `angGain` in either direction.
                euler.y = me.eulerAngles.y - dT * 200;
                me.eulerAngles = euler;
                angGain = (int)(angGain - dT * 200);
            }
            if (accX > turnTreshold) {
                var euler = me.eulerAngles;
                euler.y = me.eulerAngles.y + dT * 200;
                me.eulerAngles = euler;
                angGain = (int)(angGain + dT * 200);
            }
            if (Input.touchCount > 0) {
                // A fast, mostly vertical downward swipe picks HeelFlip (code 5) or KickFlip (code
                // 4) at random.
                if (Input.GetTouch(0).deltaPosition.y < -minimumJumpSlideVelocity) {
                    if (Mathf.Abs(Input.GetTouch(0).deltaPosition.x) < Mathf.Abs(Input.GetTouch(0).deltaPosition.y)) {
                        if (Random.value > 0.5F) {
                            kickAnimation = "HeelFlip";
                            stylePoint = 5;
                        }
                        else {
                            kickAnimation = "KickFlip";
                            stylePoint = 4;
                        }
                        command = new System.Action(this.Kicking);
                    }
                }
            }
        }
        else {
            if (Input.GetKey(KeyCode.LeftArrow)) {
                var euler = me.eulerAngles;
                euler.y = me.eulerAngles.y - dT * 200;
                me.eulerAngles = euler;
                angGain = (int)(angGain - dT * 200);
            }
            if (Input.GetKey(KeyCode.RightArrow)) {
                var euler = me.eulerAngles;
                euler.y = me.eulerAngles.y + dT * 200;
                me.eulerAngles = euler;
                angGain = (int)(angGain + dT * 200);
            }
            // On keyboard, pressing Space picks HeelFlip if Right is held and KickFlip otherwise.
            if (Input.GetKeyDown(KeyCode.Space)) {
                if (Input.GetKey(KeyCode.RightArrow)) {
                    kickAnimation = "HeelFlip";
                    stylePoint = 5;
                }
                else {
                    kickAnimation = "KickFlip";
                    stylePoint = 4;
                }
                command = new System.Action(this.Kicking);
            }
        }
        // After half a second of airtime the current spin is reported every frame with style code
        // 0.
        if (jumpCtr <= 0.5F) {
            jumpCtr += dT;
        }
        else {
            guiControl.TrickTry(angGain, 0, rigidBody.velocity.z);
        }
    }
    
    /// <summary>
    /// Flip state: plays the chosen flip, still allows spinning, and goes back to Jumping once the
    /// clip passes 80% of its length. Landing while still in this state causes a fall.
    /// </summary>
    private void Kicking() {
        // `kickAnimation` is converted to a string before it is used as a clip name.
        anim.CrossFade((string)Boo.Lang.Runtime.RuntimeServices.Coerce(kickAnimation, typeof(string)), 0.1F);
        if (Input.GetKey(KeyCode.LeftArrow)) {
            var euler = me.eulerAngles;
            euler.y = me.eulerAngles.y - dT * 200;
            me.eulerAngles = euler;
            angGain = (int)(angGain - dT * 200);
        }
        if (Input.GetKey(KeyCode.RightArrow)) {
            var euler = me.eulerAngles;
            euler.y = me.eulerAngles.y + dT * 200;
            me.eulerAngles = euler;
            angGain = (int)(angGain + dT * 200);
        }
        if (anim[(string)Boo.Lang.Runtime.RuntimeServices.Coerce(kickAnimation, typeof(string))].normalizedTime > 0.8F) {
            command = new System.Action(this.Jumping);
        }
        // Like Jumping, but after half a second it reports with the flip's style code instead of
        // 0.
        if (jumpCtr <= 0.5F) {
            jumpCtr += dT;
        }
        else {
            guiControl.TrickTry(angGain, Boo.Lang.Runtime.RuntimeServices.UnboxInt32(stylePoint), rigidBody.velocity.z);
        }
    }
    
    /// <summary>
    /// Leaving any surface starts a jump, except while falling or hovering; it resets spin and
    /// airtime and plays the jump sound when audio is not muted.
    /// </summary>
    public virtual void OnCollisionExit(Collision hit) {
        if (command == new System.Action(this.Falling)) {
            return;
        }
        if (command == new System.Action(this.Hover)) {
            return;
        }
        angGain = 0;
        isJumping = true;
        if (AudioListener.volume > 0) {
            audioSource.PlayOneShot(jumpSound);
        }
        command = new System.Action(this.Jumping);
        jumpCtr = 0;
        return;
    }
    
    /// <summary>
    /// Entering a trigger tagged grindable starts a grind unless the rider is falling or hovering.
    /// </summary>
    public virtual void OnTriggerEnter(Collider hit) {
        if (hit.gameObject.tag == "grindable" && command != new System.Action(this.Falling) && command != new System.Action(this.Hover)) {
            command = new System.Action(this.Grinding);
        }
        return;
    }
    
    /// <summary>
    /// Decides what a new contact means: a hard frontal hit causes a fall; otherwise a floor-like
    /// contact lands the rider, starts a grind, or causes a fall when landing mid-flip. Landing
    /// also fixes the stance and recomputes speed.
    /// </summary>
    public virtual void OnCollisionEnter(Collision hit) {
        if (command == new System.Action(this.Grinding)) {
            return;
        }
        if (command == new System.Action(this.Falling)) {
            return;
        }
        // Contact normals are summed for the average while each contact is also checked for a
        // frontal hit.
        normalAvg = Vector3.zero;
        int contactIndex;
        for (contactIndex = 0; contactIndex < hit.contacts.Length; contactIndex++) {
            normalAvg += hit.contacts[contactIndex].normal;
            // A normal with z below -0.65 points back against forward travel, meaning the rider
            // struck something ahead.
            if (hit.contacts[contactIndex].normal.z < -0.65F) {
                // A fall needs more than 2 units from the last fall spot, no shield, speed above
                // the hit threshold and no immunity.
                if (Mathf.Abs(fallPlace.z - me.position.z) > 2 && !shield.active && Mathf.Abs(speed) > hitTreshold && immune <= 0) {
                    fallPlace = me.position;
                    Fall();
                    return;
                }
            }
        }
        normalAvg /= (float)hit.contacts.Length;
        float moveAngle = 0;
        // Average normal with small x and z counts as floor; while hovering, no landing happens.
        if (Mathf.Abs(normalAvg.x) < 0.5F && Mathf.Abs(normalAvg.z) < 0.75F && command != new System.Action(this.Hover)) {
            if (command == new System.Action(this.Kicking)) {
                fallPlace = me.position;
                Fall();
                return;
            }
            if (hit.gameObject.tag == "grindable") {
                var level = me.eulerAngles;
                level.x = 0;
                me.eulerAngles = level;
                var snapped = me.eulerAngles;
                // Rounds yaw to the nearest 90 degrees; 100 becomes 90 and 140 becomes 180,
                // matching the angles Grinding tests.
                snapped.y = Mathf.Round(me.eulerAngles.y / 90) * 90;
                me.eulerAngles = snapped;
                // Adding 36000, a multiple of 360, keeps the angle equivalent so that the modulo
                // below leaves a value in 0..360.
                if (me.eulerAngles.y <= -180) {
                    var shifted = me.eulerAngles;
                    shifted.y = me.eulerAngles.y + 36000;
                    me.eulerAngles = shifted;
                }
                var wrapped = me.eulerAngles;
                wrapped.y = me.eulerAngles.y % 360;
                me.eulerAngles = wrapped;
                command = new System.Action(this.Grinding);
                return;
            }
            // Landing normally ends the trick as a success, clears the jump flag and plays the
            // landing sound unless audio is muted.
            StartCoroutine(guiControl.TrickDone(true));
            isJumping = false;
            audioSource.ignoreListenerVolume = false;
            if (AudioListener.volume > 0) {
                audioSource.PlayOneShot(landSound);
            }
            command = new System.Action(this.Grounded);
            // Converts travel direction into the same degree convention as yaw, with 0 along +z
            // and 90 along +x; velocity (0, 10) in x and z gives atan2 = 90, so moveAngle is 0.
            moveAngle = 90 - 57.29578F * Mathf.Atan2(rigidBody.velocity.z, rigidBody.velocity.x);
            // If facing and travel differ by more than 90 degrees the rider landed backwards:
            // stance flips, the body turns 180 degrees, and the visual child turns another 180
            // degrees so the model still faces the same way.
            if (Mathf.DeltaAngle(me.eulerAngles.y, moveAngle) > 90) {
                isGoofy = !isGoofy;
                var euler = me.eulerAngles;
                euler.y = me.eulerAngles.y - 180;
                me.eulerAngles = euler;
                var switcherEuler = switcher.localEulerAngles;
                switcherEuler.y = switcher.localEulerAngles.y + 180;
                switcher.localEulerAngles = switcherEuler;
            }
            else {
                if (Mathf.DeltaAngle(me.eulerAngles.y, moveAngle) < -90) {
                    isGoofy = !isGoofy;
                    var euler = me.eulerAngles;
                    euler.y = me.eulerAngles.y + 180;
                    me.eulerAngles = euler;
                    var switcherEuler = switcher.localEulerAngles;
                    switcherEuler.y = switcher.localEulerAngles.y + 180;
                    switcher.localEulerAngles = switcherEuler;
                }
            }
        }
        // Speed becomes the part of the velocity along the facing direction; moving at 20 with
        // facing 30 degrees off travel gives 20·cos 30° ≈ 17.3. When no landing branch ran,
        // moveAngle stays 0.
        speed = Mathf.Abs(rigidBody.velocity.magnitude * Mathf.Cos((me.eulerAngles.y - moveAngle) * 0.0174532925F));
        return;
    }
    
    /// <summary>
    /// Starts a crash: the camera goes back to its target, the doll takes over, the trick ends as
    /// failed, hover ends, and the state becomes Falling with a random fall clip.
    /// </summary>
    public virtual void Fall() {
        ((SmoothFollow)Camera.main.gameObject.GetComponent(typeof(SmoothFollow))).target = camTarget;
        // Runs before speed is zeroed, because the doll's forward impulse is scaled by the speed
        // at the moment of the crash.
        DollFall();
        var velocity = rigidBody.velocity;
        velocity.z = -1;
        rigidBody.velocity = velocity;
        StartCoroutine(guiControl.TrickDone(false));
        fallTime = 0;
        command = new System.Action(this.Falling);
        if (AudioListener.volume > 0) {
            audioSource.PlayOneShot(fallSound);
        }
        speed = 0;
        hoverTime = 0;
        guiControl.UpdateRocketBar(0);
        // Chooses either fall clip with equal chance.
        if (Random.value < 0.5F) {
            fallAnim = "Fall";
        }
        else {
            fallAnim = "Fall2";
        }
        // The rider body stops dead while the doll carries the motion.
        rigidBody.velocity = Vector3.zero;
        hoverBoard.SetActiveRecursively(false);
        skateBoard.SetActiveRecursively(true);
    }
    
    /// <summary>
    /// Puts the doll at the rider's position and rotation, throws it up and forward, and hides the
    /// rider model.
    /// </summary>
    public virtual void DollFall() {
        doll.SetActive(true);
        doll.transform.position = me.position;
        doll.transform.rotation = me.rotation;
        // Impulse is 20 upward and 10 times speed forward; at speed 15 that is 150 along z.
        doll.rigidbody.AddForce(new Vector3(0, 20, speed * 10), ForceMode.Impulse);
        switcher.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Crash state: damps the rider's velocity and plays the fall clip, then after 2 seconds
    /// respawns her on the track centre line with a fresh stance and 2 seconds of immunity.
    /// </summary>
    public virtual void Falling() {
        // Halving velocity every frame stops the hidden body almost at once.
        rigidBody.velocity = rigidBody.velocity * 0.5F;
        anim.CrossFade(fallAnim, 0.2F);
        fallTime += dT;
        // The respawn waits until 2 seconds of fall time have passed.
        if (fallTime <= 2) {
        }
        else {
            // Respawn moves to x = 0, steps 1 unit up, then sphere-casts down to set her 1.5 units
            // above the ground found.
            var centered = me.position;
            centered.x = 0;
            me.position = centered;
            var raised = me.position;
            raised.y = me.position.y + 1;
            me.position = raised;
            if (Physics.SphereCast(me.position, 0.25F, Vector3.down, out rayHit, 9999)) {
                var grounded = me.position;
                grounded.y = rayHit.point.y + 1.5F;
                me.position = grounded;
            }
            me.rotation = Quaternion.identity;
            command = new System.Action(this.Grounded);
            anim.Stop();
            doll.SetActive(false);
            isGoofy = false;
            var euler = me.eulerAngles;
            euler.y = 0;
            me.eulerAngles = euler;
            var switcherEuler = switcher.localEulerAngles;
            switcherEuler.y = 0;
            switcher.localEulerAngles = switcherEuler;
            switcher.gameObject.SetActive(true);
            // Gives 2 seconds in which frontal hits cannot start another fall.
            immune = 2;
        }
    }
    
    /// <summary>
    /// Runs each physics step while in contact: checks side walls and frontal hits like
    /// OnCollisionEnter, settles the rider into Grounded on floor-like contact, and tilts her to
    /// the surface normal while keeping her yaw.
    /// </summary>
    public virtual void OnCollisionStay(Collision hit) {
        if (command == new System.Action(this.Grinding)) {
            return;
        }
        if (command == new System.Action(this.Falling)) {
            return;
        }
        normalAvg = Vector3.zero;
        int contactIndex;
        for (contactIndex = 0; contactIndex < hit.contacts.Length; contactIndex++) {
            normalAvg += hit.contacts[contactIndex].normal;
            // A mostly sideways normal (a side wall) straightens a grounded rider to face straight
            // ahead.
            if (Mathf.Abs(hit.contacts[contactIndex].normal.x) > 0.75F) {
                if (command == new System.Action(this.Grounded)) {
                    var straight = me.eulerAngles;
                    straight.y = 0;
                    me.eulerAngles = straight;
                }
            }
            // Same frontal-hit fall rule as in OnCollisionEnter.
            if (hit.contacts[contactIndex].normal.z < -0.65F) {
                if (Mathf.Abs(fallPlace.z - me.position.z) > 2 && !shield.active && Mathf.Abs(speed) > hitTreshold && immune <= 0) {
                    fallPlace = me.position;
                    Fall();
                    return;
                }
            }
        }
        // Yaw is saved so the surface alignment below can reset the rotation without losing the
        // heading.
        tempRotY = me.eulerAngles.y;
        // Here the average is normalized instead of divided by the contact count, so the floor
        // check below sees a unit vector.
        normalAvg = normalAvg.normalized;
        // Floor needs small x and z and a y magnitude above 0.5; hovering is excluded so the
        // hoverboard is not grounded.
        if (Mathf.Abs(normalAvg.x) < 0.5F && Mathf.Abs(normalAvg.z) < 0.75F && Mathf.Abs(normalAvg.y) > 0.5F && command != new System.Action(this.Hover)) {
            // The landing sound plays only when arriving from a jump, not on every frame of
            // contact.
            if (isJumping) {
                if (AudioListener.volume > 0) {
                    audioSource.PlayOneShot(landSound);
                }
            }
            isJumping = false;
            command = new System.Action(this.Grounded);
        }
        // Only surfaces whose normal has little forward or backward component tilt the rider to
        // match them.
        if (Mathf.Abs(normalAvg.z) < 0.5F) {
            me.rotation = Quaternion.FromToRotation(Vector3.up, normalAvg);
        }
        var pitch = me.eulerAngles;
        pitch.x = Mathf.Sin(tempRotY - me.eulerAngles.y);
        me.eulerAngles = pitch;
        // Restores the saved heading and clears roll after aligning to the surface.
        var heading = me.eulerAngles;
        heading.y = tempRotY;
        me.eulerAngles = heading;
        var roll = me.eulerAngles;
        roll.z = 0;
        me.eulerAngles = roll;
        return;
    }
    
    public virtual void Main() {
    }
}
