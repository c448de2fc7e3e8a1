/*
 * A computer-controlled racer that runs against the Player on a track built by SubLevelPool. Start
 * caches components and must run before Update, which then does the per-frame work: it hides
 * renderers when time is scaled, slows the racer once finished, and moves the progress icon. It
 * also snaps the racer to the ground and boosts it when it falls behind, parks it when it gets too
 * far ahead, and finally calls the current state handler held in command. The collision and
 * trigger callbacks swap that handler among Grounded, Jumping, Kicking, Grinding and Falling.
 * These states share speed, turbo, isGoofy and the animation clips.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class AI : MonoBehaviour
{
	public Transform switcher;

	public ParticleSystem snow;

	public GameObject doll;

	private Rigidbody rigidBody;

	private Transform me;

	private float dT;

	private bool turning;

	private bool isJumping;

	/// <summary>
	/// Current state handler, called at the end of each Update; it stays null until the first
	/// collision or trigger assigns one.
	/// </summary>
	private Action command;

	private Vector3 v;

	private Animation anim;

	private bool isGoofy;

	private Player player;

	private int jumpTurn;

	private float fallTime;

	/// <summary>
	/// Used as a divisor for the icon's progress; Start replaces it with distToFinish.
	/// </summary>
	private int raceLength = 1;

	/// <summary>
	/// Seconds left during which a steep hit cannot trigger Fall; Falling sets it to 2 and Update
	/// counts it down.
	/// </summary>
	private float immune;

	private CharacterController charCon;

	private bool preferLeft;

	public GameObject speedFX;

	public bool finished;

	public GUITexture icon;

	/// <summary>
	/// Boost timer; it drops by deltaTime each frame, and while it is positive Grounded raises the
	/// speed cap and the speed effect shows.
	/// </summary>
	public float turbo;

	private float zlag;

	private int difficulty;

	public float speed;

	private SubLevelPool subLevelPool;

	/// <summary>
	/// The time scale seen last frame, so renderers are toggled only when it changes.
	/// </summary>
	private float lastTimeScale;

	/// <summary>
	/// -9999 on x marks "no speed stored".
	/// </summary>
	private Vector3 lastSpeed = new Vector3(-9999f, 0f, 0f);

	private float ready2Jump = 1f;

	/// <summary>
	/// Holds the trick clip name picked in Jumping; Kicking coerces it to string before use.
	/// </summary>
	private object kickAnimation;

	/// <summary>
	/// Boxed yaw saved before OnCollisionStay re-tilts the transform, then restored afterwards.
	/// </summary>
	private object tempRotY;

	private Vector3 normalAvg;

	private string fallAnim;

	public virtual void Start()
	{
		icon.gameObject.SetActive(value: true);
		raceLength = ((SubLevelPool)Camera.main.GetComponent(typeof(SubLevelPool))).distToFinish;
		player = (Player)GameObject.Find("Player").GetComponent(typeof(Player));
		me = transform;
		isGoofy = false;
		rigidBody = GetComponent<Rigidbody>();
		anim = (Animation)GetComponentInChildren(typeof(Animation));
		// Turn clips play at double speed, and the fall and ollie clips hold their last frame.
		anim["TurnLeft"].speed = (anim["TurnRight"].speed = (anim["TurnLeftGoofy"].speed = (anim["TurnRightGoofy"].speed = 2f)));
		anim["Fall2"].wrapMode = (anim["Fall"].wrapMode = (anim["Ollie"].wrapMode = (anim["OllieGoofy"].wrapMode = WrapMode.ClampForever)));
		anim["stop"].wrapMode = (anim["stopGoofy"].wrapMode = (anim["Brake"].wrapMode = (anim["BrakeGoofy"].wrapMode = (anim["paddle"].wrapMode = (anim["paddleGoofy"].wrapMode = WrapMode.Loop)))));
		anim["paddle"].speed = (anim["paddleGoofy"].speed = 1.75f);
		turbo = 0f;
		charCon = (CharacterController)base.gameObject.GetComponent(typeof(CharacterController));
		difficulty = ((SubLevelPool)Camera.main.GetComponent(typeof(SubLevelPool))).difficulty;
		subLevelPool = (SubLevelPool)Camera.main.GetComponent(typeof(SubLevelPool));
		doll.SetActive(value: false);
		// Ground recovery runs every 0.5 s, starting 0.5 s after Start.
		InvokeRepeating("CheckHeight", 0.5f, 0.5f);
	}

	/// <summary>
	/// Casts down from 3 units ahead; if nothing is below, it recasts from 999 units higher and
	/// puts the racer 1.5 above the hit. It can lift the racer but never lowers it when ground is
	/// already found.
	/// </summary>
	public virtual void CheckHeight()
	{
		Vector3 position = me.position;
		position.z += 3f;
		RaycastHit hitInfo = default(RaycastHit);
		if (!Physics.Raycast(position, Vector3.down, out hitInfo, 9999f))
		{
			position.y += 999f;
			if (Physics.Raycast(position, Vector3.down, out hitInfo, 9999f))
			{
				float y = hitInfo.point.y + 1.5f;
				Vector3 position2 = me.position;
				position2.y = y;
				me.position = position2;
			}
		}
	}

	public virtual void Update()
	{
		dT = Time.deltaTime;
		if (!(immune <= 0f))
		{
			immune -= dT;
		}
		// Renderers show only at time scale 1, for example they hide during slow motion or pause.
		if (lastTimeScale != Time.timeScale)
		{
			SkinnedMeshRenderer[] componentsInChildren = base.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].enabled = Time.timeScale == 1f;
			}
			MeshRenderer[] componentsInChildren2 = base.gameObject.GetComponentsInChildren<MeshRenderer>();
			for (int i = 0; i < componentsInChildren2.Length; i++)
			{
				componentsInChildren2[i].enabled = Time.timeScale == 1f;
			}
		}
		lastTimeScale = Time.timeScale;
		// After the finish, x and z velocity ease toward 0 by a deltaTime fraction each frame; at
		// 60 fps each frame keeps about 98.3%.
		if (finished)
		{
			Vector3 velocity = base.GetComponent<Rigidbody>().velocity;
			velocity.z = Mathf.Lerp(GetComponent<Rigidbody>().velocity.z, 0f, Time.deltaTime);
			base.GetComponent<Rigidbody>().velocity = velocity;
			Vector3 velocity2 = base.GetComponent<Rigidbody>().velocity;
			velocity2.x = Mathf.Lerp(GetComponent<Rigidbody>().velocity.x, 0f, Time.deltaTime);
			base.GetComponent<Rigidbody>().velocity = velocity2;
			if (rigidBody.velocity.z >= 1f)
			{
				anim.CrossFade((!isGoofy) ? "Stand" : "StandGoofy", 0.5f);
			}
			else
			{
				anim.CrossFade((!isGoofy) ? "stop" : "stopGoofy", 0.5f);
			}
		}
		else
		{
			// If the player reference is lost, re-find it by tag and skip the rest of this frame.
			if ((UnityEngine.Object)player == (UnityEngine.Object)null)
			{
				player = (Player)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Player));
				return;
			}
			Vector3 velocity3 = rigidBody.velocity;
			velocity3.y = Mathf.Clamp(rigidBody.velocity.y, -20f, 20f);
			rigidBody.velocity = velocity3;
			turbo -= Time.deltaTime;
			Vector3 position = icon.transform.position;
			position.y = 0.1f + me.position.z / (80f * (float)raceLength) * 0.75f;
			icon.transform.position = position;
			// While the ragdoll is out, the icon tracks it instead of the hidden racer.
			if (doll.gameObject.active)
			{
				Vector3 position2 = icon.transform.position;
				position2.y = 0.1f + doll.transform.position.z / (80f * (float)raceLength) * 0.75f;
				icon.transform.position = position2;
			}
			if (icon.transform.position.y > 0.88f)
			{
				Vector3 position3 = icon.transform.position;
				position3.y = 0.88f;
				icon.transform.position = position3;
			}
			speedFX.SetActive(turbo > 0f && !(command == new Action(Falling)));
			snow.enableEmission = false;
			RaycastHit hitInfo = default(RaycastHit);
			// Catch-up when more than 3 units behind the player and not falling: turbo is set to
			// difficulty, x is clamped to ±11, and the racer is dropped onto the ground found
			// under a point 10 above the player's height.
			if (me.position.z < player.transform.position.z - 3f && !(command == new Action(Falling)))
			{
				turbo = difficulty;
				Vector3 position4 = me.position;
				position4.x = Mathf.Clamp(me.position.x, -11f, 11f);
				me.position = position4;
				Vector3 origin = me.position;
				origin.y = player.transform.position.y + 10f;
				if (Physics.Raycast(origin, Vector3.down, out hitInfo, 9999f))
				{
					me.position = hitInfo.point;
					Vector3 position5 = me.position;
					position5.y = me.position.y + 1.5f;
					me.position = position5;
				}
				float num = 0f;
				// Target forward speed grows with the gap; with difficulty 2, a 50-unit gap gives
				// 20+2+12.5 = 34.5 and a 10-unit gap gives 17+2+1 = 20. The lerp only raises
				// velocity and never slows the racer.
				num = ((!(me.position.z < player.transform.position.z - 40f)) ? (17 + difficulty + Mathf.Abs(me.position.z - player.transform.position.z) * 0.1f) : (20 + difficulty + Mathf.Abs(me.position.z - player.transform.position.z) * 0.25f));
				if (!(rigidBody.velocity.z >= num))
				{
					Vector3 velocity4 = rigidBody.velocity;
					velocity4.z = Mathf.Lerp(rigidBody.velocity.z, num, dT);
					rigidBody.velocity = velocity4;
				}
			}
			else if (me.position.z < player.transform.position.z - 2f && Physics.Raycast(me.position, Vector3.down, out hitInfo, 9999f))
			{
				me.position = hitInfo.point;
				Vector3 position6 = me.position;
				position6.y = me.position.y + 0.5f;
				me.position = position6;
			}
			// More than 80 ahead, the racer is pinned at levelHeight + 1.5; the -9999 check makes
			// only the first such frame store the velocity before zeroing it.
			if (me.position.z > player.transform.position.z + 80f)
			{
				Vector3 position7 = me.position;
				position7.y = subLevelPool.levelHeight + 1.5f;
				me.position = position7;
				if (lastSpeed.x == -9999f)
				{
					lastSpeed = rigidBody.velocity;
					rigidBody.velocity = Vector3.zero;
				}
			}
			else if (me.position.z > player.transform.position.z + 75f && lastSpeed.x != -9999f)
			{
				RaycastHit hitInfo2 = default(RaycastHit);
				if (!Physics.Raycast(me.position, Vector3.down, out hitInfo2, 9999f))
				{
					Vector3 position8 = me.position;
					position8.y = me.position.y - 9999f;
					me.position = position8;
					if (Physics.Raycast(me.position, Vector3.down, out hitInfo2, 9999f))
					{
						me.position = hitInfo2.point;
						Vector3 position10 = me.position;
						position10.y = me.position.y + 1f;
						me.position = position10;
					}
				}
				rigidBody.velocity = lastSpeed;
				lastSpeed = Vector3.one * -9999f;
			}
			// The state handler runs last, so it works on the position and velocity adjusted
			// above.
			if (command != null)
			{
				command();
			}
		}
	}

	/// <summary>
	/// Accelerates by 5 per second unless 70 or more ahead of the player. Speed is capped at 25 +
	/// 2×difficulty with turbo, else 19 + 2×difficulty, and turbo itself is capped at 10.
	/// </summary>
	private void Grounded()
	{
		turning = false;
		if (!(me.position.z >= player.transform.position.z + 70f))
		{
			speed += Time.deltaTime * 5f;
		}
		if (turbo > 0f)
		{
			if (turbo > 10f)
			{
				turbo = 10f;
			}
			if (speed > 25 + difficulty * 2)
			{
				speed = 25 + difficulty * 2;
			}
		}
		else if (speed > 19 + difficulty * 2)
		{
			speed = 19 + difficulty * 2;
		}
		// Two 10-unit feelers splay at ±(32 − speed) degrees, narrowing as speed rises; at speed
		// 20 they sit at ±12°. The first feeler is checked first and turns toward yaw 60, the
		// second toward −60, at a rate scaled by difficulty.
		Vector3 vector = Quaternion.Euler(0f, -32f + speed, 0f) * me.forward;
		Vector3 vector2 = Quaternion.Euler(0f, 32f - speed, 0f) * me.forward;
		bool flag = Physics.Raycast(me.position, vector, 10f);
		bool flag2 = Physics.Raycast(me.position, vector2, 10f);
		Debug.DrawRay(me.position, vector * 6f, flag ? Color.red : Color.green);
		Debug.DrawRay(me.position, vector2 * 6f, flag2 ? Color.red : Color.green);
		if (flag)
		{
			Vector3 eulerAngles = me.eulerAngles;
			eulerAngles.y = Mathf.LerpAngle(me.eulerAngles.y, 60f, dT * difficulty);
			me.eulerAngles = eulerAngles;
			turning = true;
			anim.CrossFade((!isGoofy) ? "TurnLeft" : "TurnLeftGoofy", 0.5f);
		}
		else if (flag2)
		{
			Vector3 eulerAngles2 = me.eulerAngles;
			eulerAngles2.y = Mathf.LerpAngle(me.eulerAngles.y, -60f, dT * difficulty);
			me.eulerAngles = eulerAngles2;
			turning = true;
			anim.CrossFade((!isGoofy) ? "TurnRight" : "TurnRightGoofy", 0.5f);
		}
		// With no obstacle, yaw relaxes toward 0; below speed 10 the paddle crossfade replaces the
		// stand clip.
		if (!turning)
		{
			Vector3 eulerAngles3 = me.eulerAngles;
			eulerAngles3.y = Mathf.LerpAngle(me.eulerAngles.y, 0f, dT * 3f);
			me.eulerAngles = eulerAngles3;
			anim.CrossFade((!isGoofy) ? "Stand" : "StandGoofy", 0.5f);
			if (!(speed >= 10f))
			{
				anim.CrossFade((!isGoofy) ? "paddle" : "paddleGoofy", 0.1f);
			}
		}
		// Desired velocity comes from yaw and speed; yaw 30 at speed 20 gives x = 10 and z ≈ 17.3,
		// blended in at dT×5.
		v.x = Mathf.Sin(me.eulerAngles.y * ((float)Math.PI / 180f)) * speed;
		v.z = Mathf.Cos(me.eulerAngles.y * ((float)Math.PI / 180f)) * speed;
		Vector3 velocity = rigidBody.velocity;
		velocity.x = Mathf.Lerp(rigidBody.velocity.x, v.x, dT * 5f);
		rigidBody.velocity = velocity;
		Vector3 velocity2 = rigidBody.velocity;
		velocity2.z = Mathf.Lerp(rigidBody.velocity.z, v.z, dT * 5f);
		rigidBody.velocity = velocity2;
		Vector3 position = me.position;
		position.y -= 0.5f;
		// A low forward ray, 0.5 units down and 5 long, triggers a 9-unit upward hop when it hits,
		// the racer is not airborne, the cooldown is done and z is past 3.
		bool flag3 = Physics.Raycast(position, me.forward, 5f);
		Debug.DrawRay(position, me.forward * 6f, flag3 ? Color.blue : Color.yellow);
		if (flag3 && !isJumping && !(ready2Jump < 1f) && !(me.position.z <= 3f))
		{
			ready2Jump = 0f;
			Vector3 velocity3 = rigidBody.velocity;
			velocity3.y = rigidBody.velocity.y + 9f;
			rigidBody.velocity = velocity3;
		}
		if (!(ready2Jump >= 1f))
		{
			ready2Jump += Time.deltaTime;
		}
	}

	/// <summary>
	/// Keeps the forward speed last set by Grounded, removes sideways motion, and enforces at least
	/// 2 forward.
	/// </summary>
	private void Grinding()
	{
		float z = v.z;
		Vector3 velocity = rigidBody.velocity;
		velocity.z = z;
		rigidBody.velocity = velocity;
		int x = 0;
		Vector3 velocity2 = rigidBody.velocity;
		velocity2.x = x;
		rigidBody.velocity = velocity2;
		if (!(GetComponent<Rigidbody>().velocity.z >= 2f))
		{
			int z2 = 2;
			Vector3 velocity3 = rigidBody.velocity;
			velocity3.z = z2;
			rigidBody.velocity = velocity3;
		}
	}

	private void Jumping()
	{
		anim.CrossFade((!isGoofy) ? "Ollie" : "OllieGoofy", 0.2f);
		// Near the ground and aligned within 5° of 0 or 180 yaw, it just holds the ollie and waits
		// for the landing collision. Otherwise it spins at 200°/s times jumpTurn and has a 50%
		// chance each frame to start a flip trick.
		if (Physics.Raycast(me.position, -me.up, 1f) && (me.eulerAngles.y % 180f < 5f || me.eulerAngles.y % 180f > 175f))
		{
			return;
		}
		Vector3 eulerAngles = me.eulerAngles;
		eulerAngles.y = me.eulerAngles.y - dT * 200f * jumpTurn;
		me.eulerAngles = eulerAngles;
		if (UnityEngine.Random.value > 0.5f)
		{
			kickAnimation = ((!(UnityEngine.Random.value > 0.5f)) ? "KickFlip" : "HeelFlip");
			command = new Action(Kicking);
		}
	}

	/// <summary>
	/// Plays the chosen trick clip, with the same landing check as Jumping; after 80% of the clip
	/// it returns to Jumping.
	/// </summary>
	private void Kicking()
	{
		UnityEngine.Animation animation = anim;
		object obj = kickAnimation;
		if (!(obj is string))
		{
			obj = RuntimeServices.Coerce(obj, typeof(string));
		}
		animation.CrossFade((string)obj, 0.1f);
		if (Physics.Raycast(me.position, -me.up, 1f) && (me.eulerAngles.y % 180f < 5f || me.eulerAngles.y % 180f > 175f))
		{
			return;
		}
		UnityEngine.Animation animation2 = anim;
		object obj2 = kickAnimation;
		if (!(obj2 is string))
		{
			obj2 = RuntimeServices.Coerce(obj2, typeof(string));
		}
		if (!(animation2[(string)obj2].normalizedTime <= 0.8f))
		{
			command = new Action(Jumping);
		}
	}

	public virtual void OnCollisionExit(Collision hit)
	{
		if (!(command == new Action(Falling)))
		{
			// Floor of a value in [-0.9, 1.9) gives -1, 0 or 1, so the jump spins left, not at
			// all, or right.
			jumpTurn = Mathf.FloorToInt(UnityEngine.Random.Range(-0.9f, 1.9f));
			isJumping = true;
			command = new Action(Jumping);
		}
	}

	public virtual void OnTriggerEnter(Collider hit)
	{
		if (hit.tag == "grindable" && !(command == new Action(Falling)))
		{
			command = new Action(Grinding);
		}
	}

	/// <summary>
	/// Starts a crash: launches the ragdoll, zeroes speed and velocity, picks one of two fall clips
	/// at random, and disables the CharacterController until Falling restores it.
	/// </summary>
	public virtual void Fall()
	{
		DollFall();
		Vector3 velocity = rigidBody.velocity;
		velocity.z = -1f;
		rigidBody.velocity = velocity;
		fallTime = 0f;
		command = new Action(Falling);
		speed = 0f;
		if (UnityEngine.Random.value < 0.5f)
		{
			fallAnim = "Fall";
		}
		else
		{
			fallAnim = "Fall2";
		}
		rigidBody.velocity = Vector3.zero;
		charCon.enabled = false;
	}

	public virtual void DollFall()
	{
		doll.SetActive(value: true);
		doll.transform.position = me.position;
		doll.transform.rotation = me.rotation;
		// Impulse of 20 up and speed×10 forward, taken before Fall zeroes speed.
		doll.GetComponent<Rigidbody>().AddForce(new Vector3(0f, 20f, speed * 10f), ForceMode.Impulse);
		switcher.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Halves velocity every frame. After 2 seconds it respawns the racer at the ragdoll's z, at x
	/// 0, sphere-casts from 0.5 up and puts it 1.5 above the ground. It then resets the pose,
	/// stance and switcher, returns to Grounded and grants 2 seconds of immunity.
	/// </summary>
	public virtual void Falling()
	{
		rigidBody.velocity = rigidBody.velocity * 0.5f;
		anim.CrossFade(fallAnim, 0.2f);
		fallTime += dT;
		if (!(fallTime <= 2f))
		{
			Vector3 position = me.position;
			position.z = doll.transform.position.z;
			me.position = position;
			charCon.enabled = true;
			fallTime = 0f;
			Vector3 position3 = me.position;
			position3.x = 0f;
			me.position = position3;
			Vector3 position5 = me.position;
			position5.y = me.position.y + 0.5f;
			me.position = position5;
			RaycastHit hitInfo = default(RaycastHit);
			if (Physics.SphereCast(me.position, 0.25f, Vector3.down, out hitInfo, 9999f))
			{
				Vector3 position7 = me.position;
				position7.y = hitInfo.point.y + 1.5f;
				me.position = position7;
			}
			me.rotation = Quaternion.identity;
			command = new Action(Grounded);
			anim.Stop();
			doll.SetActive(value: false);
			isGoofy = false;
			int y2 = 0;
			Vector3 eulerAngles = me.eulerAngles;
			eulerAngles.y = y2;
			me.eulerAngles = eulerAngles;
			int num = 0;
			Vector3 eulerAngles2 = switcher.localEulerAngles;
			eulerAngles2.y = num;
			switcher.localEulerAngles = eulerAngles2;
			switcher.gameObject.SetActive(value: true);
			immune = 2f;
		}
	}

	public virtual void OnCollisionEnter(Collision hit)
	{
		if (!(command == new Action(Grinding)) && !(command == new Action(Falling)))
		{
			// Averages contact normals; |x| < 0.5 and |z| < 0.75 means a mostly upward surface, so
			// this counts as a landing.
			normalAvg = Vector3.zero;
			for (int i = 0; i < hit.contacts.Length; i++)
			{
				normalAvg += hit.contacts[i].normal;
			}
			normalAvg /= (float)hit.contacts.Length;
			float num = 0f;
			if (Mathf.Abs(normalAvg.x) < 0.5f && Mathf.Abs(normalAvg.z) < 0.75f && !(command == new Action(Fall)))
			{
				if (hit.gameObject.tag == "grindable")
				{
					int x = 0;
					Vector3 eulerAngles = me.eulerAngles;
					eulerAngles.x = x;
					me.eulerAngles = eulerAngles;
					// Grind entry levels pitch and snaps yaw to the nearest 90°, for example 100°
					// becomes 90°.
					float roundedY = Mathf.Round(me.eulerAngles.y / 90f) * 90f;
					Vector3 eulerAngles2 = me.eulerAngles;
					eulerAngles2.y = roundedY;
					me.eulerAngles = eulerAngles2;
					command = new Action(Grinding);
					return;
				}
				isJumping = false;
				command = new Action(Grounded);
				// Compass heading of travel; velocity (0,0,10) gives 90 − 90 = 0. If the facing
				// differs by more than 90°, the body turns 180°, stance flips, and switcher turns
				// 180° to match.
				num = 90f - 57.29578f * Mathf.Atan2(rigidBody.velocity.z, rigidBody.velocity.x);
				if (Mathf.DeltaAngle(me.eulerAngles.y, num) > 90f)
				{
					isGoofy = !isGoofy;
					float y = me.eulerAngles.y - 180f;
					Vector3 eulerAngles3 = me.eulerAngles;
					eulerAngles3.y = y;
					me.eulerAngles = eulerAngles3;
					float y2 = switcher.localEulerAngles.y + 180f;
					Vector3 localEulerAngles = switcher.localEulerAngles;
					localEulerAngles.y = y2;
					switcher.localEulerAngles = localEulerAngles;
				}
				else if (Mathf.DeltaAngle(me.eulerAngles.y, num) < -90f)
				{
					isGoofy = !isGoofy;
					float y3 = me.eulerAngles.y + 180f;
					Vector3 eulerAngles4 = me.eulerAngles;
					eulerAngles4.y = y3;
					me.eulerAngles = eulerAngles4;
					float y4 = switcher.localEulerAngles.y + 180f;
					Vector3 localEulerAngles2 = switcher.localEulerAngles;
					localEulerAngles2.y = y4;
					switcher.localEulerAngles = localEulerAngles2;
				}
				turbo += UnityEngine.Random.Range(-2f, 2.5f) * difficulty;
			}
			else if (!(Mathf.Abs(normalAvg.z) <= 0.75f) && !(immune > 0f))
			{
				Fall();
			}
			// Speed becomes the velocity component along the facing; a 10-unit velocity 60° off
			// facing gives 5. In the non-landing branches num stays 0, so plain yaw is used.
			speed = Mathf.Abs(rigidBody.velocity.magnitude * Mathf.Cos((me.eulerAngles.y - num) * ((float)Math.PI / 180f)));
		}
	}

	public virtual void OnCollisionStay(Collision hit)
	{
		// While in contact, a side hit with |normal.x| > 0.75 during Grounded resets yaw to 0. The
		// same normal test as on entry picks Grounded or Fall.
		if (!(command == new Action(Grinding)) && !(command == new Action(Falling)))
		{
			tempRotY = me.eulerAngles.y;
			normalAvg = Vector3.zero;
			for (int i = 0; i < hit.contacts.Length; i++)
			{
				if (!(Mathf.Abs(hit.contacts[i].normal.x) <= 0.75f) && command == new Action(Grounded))
				{
					int y = 0;
					Vector3 eulerAngles = me.transform.eulerAngles;
					eulerAngles.y = y;
					me.transform.eulerAngles = eulerAngles;
				}
				normalAvg += hit.contacts[i].normal;
			}
			normalAvg /= (float)hit.contacts.Length;
			if (Mathf.Abs(normalAvg.x) < 0.5f && Mathf.Abs(normalAvg.z) < 0.75f)
			{
				isJumping = false;
				command = new Action(Grounded);
			}
			else if (!(Mathf.Abs(normalAvg.z) <= 0.75f) && !(immune > 0f))
			{
				Fall();
			}
			// Tilts to the averaged normal only when it has little z, then restores the saved yaw
			// and clears roll.
			if (!(Mathf.Abs(normalAvg.z) >= 0.5f))
			{
				me.rotation = Quaternion.FromToRotation(Vector3.up, normalAvg);
			}
			float rawValue = RuntimeServices.UnboxSingle(tempRotY);
			Vector3 eulerAngles2 = me.eulerAngles;
			eulerAngles2.y = rawValue;
			me.eulerAngles = eulerAngles2;
			int num = 0;
			Vector3 eulerAngles3 = me.eulerAngles;
			eulerAngles3.z = num;
			me.eulerAngles = eulerAngles3;
		}
	}
}
