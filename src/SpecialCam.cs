using System.Collections;
using UnityEngine;

public partial class SpecialCam
{
    /// <summary>
    /// The slow-motion power-up: the game runs at half speed for three seconds of game time, then at
    /// full speed again.
    /// </summary>
    public virtual IEnumerator showSlowMo()
    {
        Time.timeScale = 0.5f;
        yield return new WaitForSeconds(3f);
        Time.timeScale = 1f;
    }
}
