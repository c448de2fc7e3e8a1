/*
 * Owns the segment pool and the per-level setup. Awake clones each segment prefab and the finish
 * segment, disables them, and enables as many rivals and traffic cars as the selected level
 * allows. SubLevel draws from GetRandomSubLevel, which counts down to the finish and returns a
 * random inactive clone, so enabling a segment is what marks it as taken.
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class SubLevelPool : MonoBehaviour
{
    public SubLevel[] SubLevels;

    public int activeSubLevels;

    public SubLevel finish;

    public int distToFinish;

    public float levelHeight;

    public float prevLevelHeight;

    [NonSerialized]
    public static SubLevelPool instance;

    public int difficulty;

    private ArrayList SubLevelsPool;

    private int i;

    private ArrayList availableSubs;

    public SubLevelPool()
    {
        distToFinish = 10;
    }

    public virtual void Awake()
    {
        SubLevelsPool = new ArrayList();
        i = 0;
        // The loop's increment clause disables and records the clone created in the body, since
        // SubLevels[i] has already been replaced by then.
        for (; i < SubLevels.Length; SubLevels[i].gameObject.SetActive(false), SubLevelsPool.Add(SubLevels[i]), i++)
        {
            SubLevels[i] = (SubLevel) UnityEngine.Object.Instantiate(SubLevels[i]);
        }
        difficulty = PlayerPrefs.GetInt("levelSelect", 1);
        // Level 1 gives 30 segments before the finish; level 3 gives 70.
        distToFinish = PlayerPrefs.GetInt("levelSelect", 1) * 20 + 10;
        finish = (SubLevel) UnityEngine.Object.Instantiate(finish);
        finish.gameObject.SetActive(false);
        instance = this;
        GameObject[] array = null;
        array = GameObject.FindGameObjectsWithTag("Rival");
        i = 0;
        for (; i < array.Length; i++)
        {
            // Only the first levelSelect rivals stay active, so level 2 races two rivals.
            if (i >= PlayerPrefs.GetInt("levelSelect", 1))
            {
                array[i].SetActive(false);
            }
            else
            {
                array[i].SetActive(true);
            }
        }
        GameObject[] array2 = null;
        UnityScript.Lang.Array array3 = new UnityScript.Lang.Array();
        array2 = GameObject.FindGameObjectsWithTag("car");
        i = 0;
        for (; i < array2.Length; i++)
        {
            // Only tagged cars with child objects count. Of those, the first three plus the level
            // number are enabled.
            if (array2[i].transform.childCount > 0)
            {
                array3.Push(array2[i]);
            }
        }
        i = 0;
        for (; i < array3.length; i++)
        {
            if (i >= 3 + PlayerPrefs.GetInt("levelSelect", 1))
            {
                (array3[i] as GameObject).SetActive(false);
            }
            else
            {
                (array3[i] as GameObject).SetActive(true);
            }
        }
    }

    public virtual SubLevel GetRandomSubLevel()
    {
        SubLevel result;
        // Once the countdown reaches zero, every call returns the same finish segment.
        if (distToFinish <= 0)
        {
            result = finish;
        }
        else
        {
            // The countdown drops on every non-finish draw, including one that returns null.
            distToFinish--;
            activeSubLevels = 0;
            if (availableSubs != null)
            {
                availableSubs.Clear();
            }
            else
            {
                availableSubs = new ArrayList();
            }
            i = 0;
            for (; i < SubLevels.Length; i++)
            {
                if (SubLevels[i].gameObject.active)
                {
                    activeSubLevels++;
                }
                else
                {
                    availableSubs.Add(SubLevels[i]);
                }
            }
            if (availableSubs.Count > 0)
            {
                // The index floor(Random.value × (Count − 0.1)) stays below Count even at value 1:
                // four free segments give at most 3.
                object coerce3 = availableSubs[UnityEngine.Mathf.FloorToInt((float)((double)UnityEngine.Random.value * (double)(availableSubs.Count - 0.1f)))];
                if (!(coerce3 is SubLevel))
                {
                    coerce3 = RuntimeServices.Coerce(coerce3, typeof(SubLevel));
                }
                result = (SubLevel) coerce3;
            }
            else
            {
                result = null;
            }
        }
        return result;
    }
}
