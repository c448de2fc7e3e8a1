/*
 * Drives the race HUD: it loads the saved score and selected level, runs a once-per-second
 * countdown, and turns trick reports into score and turbo. TrickTry accumulates a pending gain and
 * shows it. TrickDone then either banks that gain times the rotation multiplier or discards it,
 * and resets the gain, so the two are called in that order for each trick. The Update*Bar methods
 * resize gauge textures and switch on a pickup object when a gauge first appears. ShowFinish ranks
 * the player against rivals by track position and stores the best placement per level.
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GUIControl : MonoBehaviour
{
    private GUIText trick;

    public GUIText scoreText;

    public int score;

    private string[] styleText;

    /// <summary>
    /// Bonus weights indexed by the same style number as styleText. TrickTry turns weight w into a
    /// gain factor of w × 0.5 + 1.
    /// </summary>
    private float[] styleScore;

    /// <summary>
    /// Gain of the trick in progress. It builds up over TrickTry calls and is banked or dropped by
    /// TrickDone.
    /// </summary>
    private float scoreGain;

    private float ang;

    private ArrayList tricks;

    private GUIText timeText;

    private Player player;

    private GUITexture turboBar;

    private int multiplier;

    public GameObject SpeedBoost;

    public GameObject ForceShield;

    public GameObject HoverBoard;

    public bool finished;

    public int timeLeft;

    public GUIText levelText;

    public GameObject paws;

    public GameObject mobileOnly;

    private GameObject finish;

    private GameObject progress;

    private GameObject turboGroup;

    private GameObject rocketBar;

    private GUITexture rocketGauge;

    private GameObject shieldBar;

    private GUITexture shieldGauge;

    private GUIText place;

    private int lvl;

    private string[] postStrings;

    public GUIControl()
    {
        styleText = new string[]{"Ollie", "50-50", "Board Grind", "Blind Side Grind", "KickFlip", "HeelFlip"};
        styleScore = new float[]{0f, 1, 2, 3, 1.5f, 1.5f};
        multiplier = 1;
        timeLeft = 60;
        postStrings = new string[]{"1ST", "2ND", "3RD", "4TH", "5TH", "6TH", "7TH"};
    }

    public virtual void Start()
    {
        // The scene opens with scaled time frozen, and TrickTry ignores calls while it stays at
        // zero.
        UnityEngine.Time.timeScale = 0f;
        finish = transform.FindChild("Finish").gameObject;
        progress = transform.FindChild("InGame").gameObject;
        place = finish.transform.FindChild("Place").guiText;
        place.text = "---";
        finish.SetActive(false);
        trick = transform.FindChild("Trick").guiText;
        scoreText = transform.FindChild("Score").guiText;
        turboGroup = transform.FindChild("TurboBar").gameObject;
        turboBar = transform.FindChild("TurboBar/turboBar").guiTexture;
        rocketBar = transform.FindChild("rocketBar").gameObject;
        rocketGauge = transform.FindChild("rocketBar/turboBar").guiTexture;
        shieldBar = transform.FindChild("shieldBar").gameObject;
        shieldGauge = transform.FindChild("shieldBar/turboBar").guiTexture;
        rocketBar.SetActive(false);
        shieldBar.SetActive(false);
        player = (Player) GameObject.Find("Player").GetComponent(typeof(Player));
        // Score carries over from the saved value rather than starting at zero.
        score = PlayerPrefs.GetInt("Score", 0);
        scoreGain = 0f;
        timeLeft = 60;
        int num = 0;
        Rect pixelInset = turboBar.pixelInset;
        num = (int) (pixelInset.width = num);
        turboBar.pixelInset = pixelInset;
        // Counts timeLeft down once a second. InvokeRepeating runs on scaled time, so it waits
        // while the time scale is zero.
        InvokeRepeating("timer", 1f, 1f);
        lvl = PlayerPrefs.GetInt("levelSelect", 1);
        levelText.text = RuntimeServices.op_Addition("LEVEL ", lvl.ToString());
        scoreText.text = RuntimeServices.op_Addition("SCORE : ", score.ToString());
    }

    public virtual void ShowPaws()
    {
        UnityEngine.Time.timeScale = 0f;
        paws.SetActive(true);
    }

    public virtual void SubstractScore(int amount)
    {
        score -= amount;
        // The score is clamped so penalties never take it below zero.
        if (score < 0)
        {
            score = 0;
        }
        scoreText.text = RuntimeServices.op_Addition("SCORE  : ", score.ToString());
    }

    public virtual void OnApplicationFocus(bool focusStatus)
    {
        // Pauses only when focus is lost while the game is running, so an already paused game is
        // left alone.
        if (!focusStatus && !((double)UnityEngine.Time.timeScale <= 0.0))
        {
            ShowPaws();
        }
    }

    public virtual void ShowFinish()
    {
        // The active check makes repeat calls do nothing once the finish panel is shown.
        if (!finish.active)
        {
            progress.SetActive(false);
            finish.SetActive(true);
            turboGroup.SetActive(false);
            int num = 1;
            GameObject[] array = GameObject.FindGameObjectsWithTag("Rival");
            // Placement starts at 1 and rises for each rival further along z than the player. With
            // two rivals ahead, the player places 3rd.
            for (int i = 0; i < array.Length; i++)
            {
                if (!((double)player.transform.position.z >= (double)array[i].transform.position.z))
                {
                    num++;
                }
            }
            // Best placement per level is saved under "post" plus the level number, defaulting to
            // 4. It is only overwritten by a better, lower result.
            int num2 = PlayerPrefs.GetInt(RuntimeServices.op_Addition("post", lvl.ToString()), 4);
            if (num < num2)
            {
                PlayerPrefs.SetInt(RuntimeServices.op_Addition("post", lvl.ToString()), num);
            }
            // The condition reduces to first place on a level below 5.
            finish.transform.FindChild("Next Level").gameObject.SetActive(num <= 1 && (num > 1 || lvl < 5));
            if (num <= 1)
            {
                if (lvl < 5)
                {
                    ((GUIText) finish.transform.FindChild("PressAnuKey").guiText).text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("(YOU WIN! GO TO NEXT LEVEL WITH ", (lvl + 1).ToString()), " RIVALS)");
                }
                else
                {
                    ((GUIText) finish.transform.FindChild("PressAnuKey").guiText).text = "(YOU WIN! CONGRATULATION)";
                }
            }
            else
            {
                if (lvl < 5)
                {
                    ((GUIText) finish.transform.FindChild("PressAnuKey").guiText).text = "(FINISH AT 1ST POSITON TO UNLOCK NEXT LEVEL)";
                }
                else
                {
                    ((GUIText) finish.transform.FindChild("PressAnuKey").guiText).text = "(YOU FAILED TO FINISH AT FIRST POSITION)";
                }
            }
            place.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("YOU PLACE\n", postStrings[num - 1]), "\nWITH SCORE "), score.ToString());
        }
    }

    public virtual void timer()
    {
        timeLeft--;
        if (timeLeft < 0)
        {
            timeLeft = 0;
        }
    }

    public virtual void TrickTry(float angle, int style, float speed)
    {
        // Tricks are ignored while paused.
        if ((double)UnityEngine.Time.timeScale == 0.0)
        {
            return;
        }
        trick.color = Color.white;
        // The angle snaps to the nearest half turn: 370 becomes 360, 100 becomes 180, and 80
        // becomes 0.
        ang = UnityEngine.Mathf.Abs((float)(UnityEngine.Mathf.Round((float)((double)angle / 180.0)) * 180.0));
        // Gain grows by |(weight × 0.5 + 1) × speed|. A KickFlip at speed 20 adds (1.5 × 0.5 + 1)
        // × 20 = 35.
        scoreGain += UnityEngine.Mathf.Abs((float)((double)((float)((double)styleScore[style] * 0.5 + 1.0)) * (double)speed));
        if (!((double)ang <= 0.0))
        {
            ShowTrick(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(ang.ToString(), " "), styleText[style]), "\n"), UnityEngine.Mathf.Floor(scoreGain).ToString()));
            // Each full turn adds one to the multiplier: 360 gives 2, 540 gives 2, and 720 gives
            // 3.
            multiplier = (int) (UnityEngine.Mathf.Floor((float)((double)ang / 360.0)) + 1.0);
        }
        else
        {
            ShowTrick(RuntimeServices.op_Addition(RuntimeServices.op_Addition(styleText[style], "\n"), UnityEngine.Mathf.Floor(scoreGain).ToString()));
            // Without rotation, the text shows only the style and the multiplier falls back to 1.
            multiplier = 1;
        }
    }

    public virtual IEnumerator TrickDone(bool success)
    {
        if (success)
        {
            trick.color = Color.yellow;
            // On success the gain times the multiplier is added to the score, and a thousandth of
            // it goes to the player's turbo. Gain 35 at multiplier 2 adds 70 points and 0.07
            // turbo.
            score = (int) ((float) score + scoreGain * (float) multiplier);
            scoreText.text = RuntimeServices.op_Addition("SCORE  : ", score.ToString());
            player.TurboAdd((float)((double)((float)((double)scoreGain * (double)multiplier)) / 1000.0));
        }
        else
        {
            trick.color = Color.red;
        }
        scoreGain = 0f;
        // The result colour stays visible for one second of scaled time before the text clears,
        // unless a new trick has been shown since.
        string shown = trick.text;
        yield return new WaitForSeconds(1f);
        if (trick.text == shown)
        {
            trick.text = string.Empty;
            trick.gameObject.SetActive(false);
        }
    }

    public virtual void UpdateTurboBar(float turbo)
    {
        // The speed boost object is switched on only when a full gauge of 10 arrives while the
        // gauge is hidden.
        if ((double)turbo >= 10.0 && !turboGroup.active)
        {
            SpeedBoost.SetActive(true);
        }
        turboGroup.SetActive(turbo > 0f);
        // Width scales at 16 pixels per turbo unit, so 10 fills 160 and 5 fills 80.
        float num = (float)((double)turbo * 160.0 / 10.0);
        Rect pixelInset = turboBar.pixelInset;
        num = (int) (pixelInset.width = num);
        turboBar.pixelInset = pixelInset;
    }

    public virtual void UpdateRocketBar(float rocketTime)
    {
        // Switches HoverBoard on at the moment the rocket gauge first appears. This gauge uses the
        // same 16 pixels per unit.
        if ((double)rocketTime > 0.0 && !rocketBar.active)
        {
            HoverBoard.SetActive(true);
        }
        rocketBar.SetActive(rocketTime > 0f);
        float num = (float)((double)rocketTime * 160.0 / 10.0);
        Rect pixelInset = rocketGauge.pixelInset;
        num = (int) (pixelInset.width = num);
        rocketGauge.pixelInset = pixelInset;
    }

    public virtual void UpdateShieldBar(float shieldTime)
    {
        // Same pattern for the shield gauge, switching ForceShield on when it first appears.
        if ((double)shieldTime > 0.0 && !shieldBar.active)
        {
            ForceShield.SetActive(true);
        }
        shieldBar.SetActive(shieldTime > 0f);
        float num = (float)((double)shieldTime * 160.0 / 10.0);
        Rect pixelInset = shieldGauge.pixelInset;
        num = (int) (pixelInset.width = num);
        shieldGauge.pixelInset = pixelInset;
    }

    public virtual void ShowTrick(string text)
    {
        // Re-enables the trick text and its children, which TrickDone hides after a result.
        trick.gameObject.SetActiveRecursively(true);
        trick.text = text;
    }
}
