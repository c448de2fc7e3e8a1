/*
 * Runs a spinning pickup that is placed and enabled from outside. Each enable picks one of four
 * child effects at random, and touching the pickup applies the matching effect before lifting it
 * out of reach. The player can get every effect, while a rival only benefits from the speed boost.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public partial class SpecialCam : MonoBehaviour
{
    private Transform player;

    private Transform cam;

    public GameObject slowMoCam;

    public GameObject speedBoost;

    public GameObject rocket;

    public GameObject shield;

    private RaycastHit rayHit;

    public virtual void Start()
    {
        player = GameObject.Find("Player").transform;
        cam = UnityEngine.Camera.main.transform;
        // After caching the player and main camera transforms, the pickup starts hidden.
        gameObject.SetActive(false);
    }

    public virtual void OnTriggerEnter(Collider collider)
    {
        float num;
        Vector3 vector;
        float num2;
        Vector3 vector2;
        if (collider.tag == "Player")
        {
            // OnEnable leaves one child active, so only one of these branches applies per pickup.
            if (speedBoost.active)
            {
                ((Player) player.GetComponent(typeof(Player))).turbo = 10f;
            }
            else if (slowMoCam.active)
            {
                StartCoroutine_Auto(showSlowMo());
            }
            else
            {
                if (rocket.active)
                {
                    ((Player) player.GetComponent(typeof(Player))).StartHover();
                }
                else
                {
                    if (shield.active)
                    {
                        ((Player) player.GetComponent(typeof(Player))).StartShield();
                    }
                }
            }
            // The pickup is moved 99999 units up instead of being disabled, so it is out of reach
            // but stays active.
            num = transform.position.y + 99999f;
            vector = transform.position;
            num = (int) (vector.y = num);
            transform.position = vector;
        }
        if (collider.tag == "Rival")
        {
            if (speedBoost.active)
            {
                ((AI) collider.GetComponent(typeof(AI))).turbo = 10f;
            }
            num2 = transform.position.y + 99999f;
            vector2 = transform.position;
            num = (int) (vector2.y = num2);
            transform.position = vector2;
        }
    }

    public virtual void Update()
    {
        // Spins 120 degrees per second around the vertical axis.
        float num = transform.eulerAngles.y + UnityEngine.Time.deltaTime * 120f;
        Vector3 eulerAngles = transform.eulerAngles;
        eulerAngles.y = num;
        transform.eulerAngles = eulerAngles;
    }

    public virtual void OnEnable()
    {
        float num = UnityEngine.Random.value;
        // Random.value is split into quarters: below 0.25 gives slow motion, below 0.5 the speed
        // boost, below 0.75 the shield, and anything else the rocket. For example, 0.6 picks the
        // shield.
        if (!(num >= 0.25f))
        {
            rocket.SetActive(false);
            speedBoost.SetActive(false);
            slowMoCam.SetActive(true);
            shield.SetActive(false);
        }
        else if (!(num >= 0.5f))
        {
            rocket.SetActive(false);
            speedBoost.SetActive(true);
            slowMoCam.SetActive(false);
            shield.SetActive(false);
        }
        else if (!(num >= 0.75f))
        {
            rocket.SetActive(false);
            speedBoost.SetActive(false);
            slowMoCam.SetActive(false);
            shield.SetActive(true);
        }
        else
        {
            rocket.SetActive(true);
            speedBoost.SetActive(false);
            slowMoCam.SetActive(false);
            shield.SetActive(false);
        }
    }
}
