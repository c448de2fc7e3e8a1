/*
 * Checks the title screen through Session. Title boots it, waits past the first 5 s, saves the
 * given post ranks and reloads the title. The tests then click buttons and check lock images, rank
 * texts, star objects, volume, opened URLs and the quit flag.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests : Session
{
    /// <summary>The title after the first 5 s of a run (when the Start button no longer wipes the prefs), with saved ranks.</summary>
    void Title(params (string key, int value)[] ranks)
    {
        Boot("title");
        Play("run 5.1");
        foreach ((string key, int value) in ranks)
        {
            PlayerPrefs.SetInt(key, value);
        }
        Application.LoadLevel("title");
        Play("run 0.1");
    }

    static bool Locked(string level)
    {
        Button button = GameObject.Find(level).GetComponent<Button>();
        // A button counts as locked when its texture is the disabled image.
        return button.guiTexture.texture == button.disabledImg;
    }

    [Fact]
    public void LevelButtonLoadsTheGameAtItsLevel()
    {
        Title(("post2", 2));
        // Rank 2 on post2 unlocks level 3 but not level 4, so only the level3 click leaves the
        // title.
        Play("click level4", "run 0.1");
        Assert.Equal("title", Engine.Scene);
        Play("click level3", "run 0.1");
        Assert.Equal("game", Engine.Scene);
        Assert.Equal("LEVEL 3", Text("Level"));
    }

    [Fact]
    public void LevelLockFollowsTheRankOfTheLevelBefore()
    {
        // Any rank on a level unlocks the next one. Rank 3 on post1 opens level2 and rank 1 on
        // post4 opens level5, while level1 is open with no rank before it.
        Title(("post1", 3), ("post4", 1));
        Assert.False(Locked("level1"));
        Assert.False(Locked("level2"));
        Assert.True(Locked("level3"));
        Assert.True(Locked("level4"));
        Assert.False(Locked("level5"));
    }

    [Fact]
    public void RanksShowAsTextAndStars()
    {
        Title(("post1", 1), ("post2", 2), ("post3", 3));
        string[] texts = Enumerable.Range(1, 5).Select(i => GameObject.Find("post" + i).GetComponent<GUIText>().text).ToArray();
        // Stars are counted by which of star i.1 to i.3 GameObject.Find still returns, and rank n
        // shows 4 - n of them.
        int[] stars = Enumerable.Range(1, 5).Select(i => Enumerable.Range(1, 3).Count(j => GameObject.Find("star" + i + "." + j))).ToArray();
        Assert.Equal(new[] { "RANK 1", "RANK 2", "RANK 3", "UNRANKED", "UNRANKED" }, texts);
        Assert.Equal(new[] { 3, 2, 1, 0, 0 }, stars);
    }

    [Fact]
    public void SoundButtonsSwapAndSilenceTheGame()
    {
        Boot("title");
        Play("run 0.1", "click soundonbtn", "run 0.1");
        Assert.Equal(0f, AudioListener.volume);
        Assert.Null(GameObject.Find("soundonbtn"));
        int sounds = Engine.SoundsPlayed;
        // Once muted, no sound may play through a whole race.
        Play("click level1", "run 0.1", "click continue", "hold UpArrow", "run 8", "press Space", "run 2");
        Assert.Equal(sounds, Engine.SoundsPlayed);
        Play("click pawsbtn", "click backtomenu", "run 0.1");
        Assert.NotNull(GameObject.Find("soundoffbtn"));
        Assert.Null(GameObject.Find("soundonbtn"));
        Play("click soundoffbtn", "run 0.1");
        Assert.Equal(1f, AudioListener.volume);
        Assert.NotNull(GameObject.Find("soundonbtn"));
    }

    [Fact]
    public void OtherButtonsLightSizeOpenAndQuit()
    {
        Boot("title", prefs: ("post1", 2));
        Play("run 0.1");
        // Prefs saved before boot are gone 0.1 s in, so GetInt falls back to 4 for post1, which
        // Boot had set to 2.
        Assert.Equal(4, PlayerPrefs.GetInt("post1", 4));
        GUITexture option = GameObject.Find("option").GetComponent<GUITexture>();
        Assert.Equal((-30f, -30f, 60f, 60f), (option.pixelInset.x, option.pixelInset.y, option.pixelInset.width, option.pixelInset.height));
        Play("point option");
        // Pointing at option lights it to alpha 1 while pelderen stays at 0.25.
        Assert.Equal(1f, option.color.a);
        Assert.Equal(0.25f, GameObject.Find("pelderen").GetComponent<GUITexture>().color.a);
        Play("click google-play-logo", "click pelderen");
        Assert.Contains("open url http://www.games-portal.example/", output.ToString());
        Assert.Contains("open url https://play.google.com/store/apps/details?id=YOUR_APP_ID", output.ToString());
        Assert.False(Engine.QuitRequested);
        Play("click exitbtn");
        Assert.True(Engine.QuitRequested);
    }
}
