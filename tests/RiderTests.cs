/*
 * Drives races through the Session helpers, where Race boots the game scene and clicks continue
 * and Play feeds text commands (run seconds, hold, release, press, click, touch). Each test then
 * checks the rider's position, the Player and HUD fields, and the time scale. Boot clears
 * PlayerPrefs and reseeds Random every time it runs. So when a test calls Race twice, its second
 * part starts again from the same seed and only the prefs passed to that call.
 */
using UnityEngine;
using Xunit;

public class RiderTests : Session
{
    [Fact]
    public void RaceStartsFrozenPausesResumesRestartsAndLeaves()
    {
        // The game scene opens paused, so after half a second the time scale is still 0 and the
        // Paws panel shows.
        Boot("game");
        Play("run 0.5");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Hudpart("Paws").active);
        Play("click continue", "hold UpArrow", "run 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Hudpart("Paws").active);
        // Escape, losing focus and the pause button must each pause the race. The stub's
        // Time.Advance multiplies by timeScale, so a paused second gives deltaTime 0 and z can be
        // compared exactly.
        foreach (string pause in new[] { "press Escape", "focus off", "click pawsbtn" })
        {
            Play(pause);
            float z = At(Rider).z;
            Play("run 1");
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Hudpart("Paws").active);
            Assert.Equal(z, At(Rider).z);
            Play("click continue", "run 0.5");
            Assert.True(At(Rider).z > z);
        }
        // Restart reloads the game scene with the rider back at z 2, paused again.
        Play("click pawsbtn", "click restart", "run 0.1");
        Assert.Equal("game", Engine.Scene);
        Assert.Equal(2f, At(Rider).z, 2);
        Assert.Equal(0f, Time.timeScale);
        Play("click backtomenu", "run 0.1");
        Assert.Equal("title", Engine.Scene);
    }

    [Fact]
    public void KeysSpeedUpBrakeSteerAndOllie()
    {
        Race();
        Play("hold UpArrow", "run 6");
        Assert.Equal(20f, Player.speed);
        Assert.Equal(20f, Rider.rigidbody.velocity.z, 1);
        // The icon's height tracks distance, so at z 1200 it would be 0.1 + 1200 / 2400 * 0.75 =
        // 0.475.
        Assert.Equal(0.1f + At(Rider).z / (80f * 30f) * 0.75f, Player.icon.transform.position.y, 4);
        Play("release UpArrow", "hold DownArrow", "run 1");
        Assert.InRange(Player.speed, 9f, 12f);
        Play("release DownArrow", "hold LeftArrow", "run 0.5");
        // Steering left gives a negative heading, which eulerAngles reads back wrapped into
        // 0..360, hence 300..359.
        Assert.InRange(Rider.transform.eulerAngles.y, 300f, 359f);
        Assert.True(At(Rider).x < -0.5f);
        Play("release LeftArrow", "press Space", "run 0.3");
        Assert.True(At(Rider).y > 1.5f);
    }

    [Fact]
    public void SpinsAndFlipsScoreOnLandingAndAFlipLandedIsACrash()
    {
        Race();
        Play("hold UpArrow", "run 6", "press Space", "hold RightArrow", "run 0.6");
        // A Space and then a held RightArrow in the air reads 180 Ollie, and a second Space before
        // landing turns it into 180 KickFlip.
        Assert.StartsWith("180 Ollie\n", Text("Trick"));
        Play("release RightArrow", "press Space", "run 0.1");
        Assert.StartsWith("180 KickFlip\n", Text("Trick"));
        Play("run 1.5");
        Assert.True(Hud.score > 0);
        Assert.True(Player.turbo > 0f);

        Race(prefs: ("Score", 1000));
        // Here the flip starts 1.2 s into the jump, and landing with it turns on the ragdoll and
        // takes the saved 1000 score down to 500.
        Play("hold UpArrow", "run 6", "press Space", "run 1.2", "hold RightArrow", "press Space", "run 0.1");
        Assert.StartsWith("HeelFlip\n", Text("Trick"));
        Play("run 1");
        Assert.True(Player.doll.active);
        Assert.Equal(500, Hud.score);
    }

    [Theory]
    [InlineData(0f, false, "50-50")]
    [InlineData(80f, false, "Blind Side Grind")]
    [InlineData(100f, true, "Board Grind")]
    [InlineData(-80f, false, "Board Grind")]
    [InlineData(170f, false, "50-50")]
    public void LandingOnARailGrindsByHeadingAndStance(float heading, bool goofy, string grind)
    {
        Race();
        Place("Rail", 80f);
        Play("hold UpArrow", "run 3");
        // isGoofy is non-public, so reflection sets the stance before the rider is dropped from y
        // 2 at z 110 onto the rail placed at z 80.
        typeof(Player).GetField("isGoofy", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Player, goofy);
        Rider.transform.eulerAngles = new Vector3(0f, heading, 0f);
        Put(Rider, 4f, 2f, 110f);
        Play("run 0.6");
        Assert.StartsWith(grind + "\n", Text("Trick"));
        Assert.Equal(0f, Rider.rigidbody.velocity.x);
    }

    [Fact]
    public void HeadOnHitThrowsTheRagdollAndRespawnsTheRider()
    {
        Race(prefs: ("Score", 1000));
        Place("Rail", 80f);
        Put(Rider, 4f, 0.5f, 60f);
        Play("hold UpArrow", "run 5");
        // Riding into the rail at y 0.5 from z 60 is a head-on hit, which turns on the ragdoll and
        // halves the saved 1000.
        Assert.True(Player.doll.active);
        Assert.Equal(500, Hud.score);
        GrindTrigger(Rider);
        // After 2.1 s the ragdoll is gone and the rider is back at x 0, about y 0.5.
        Play("release UpArrow", "run 2.1");
        Assert.False(Player.doll.active);
        Assert.Equal(0f, At(Rider).x);
        Assert.Equal(0.5f, At(Rider).y, 1);
    }

    [Fact]
    public void NoCrashWithShieldBelowThresholdOrWhileImmune()
    {
        Race();
        Place("Rail", 80f);
        Put(Rider, 4f, 0.5f, 60f);
        // There are three cases: a shield, a start at z 95 with only 0.8 s of throttle, and a
        // second hit at speed 20 half a second after a respawn. None of them may throw the
        // ragdoll.
        Player.StartShield();
        Play("hold UpArrow", "run 5");
        Assert.False(Player.doll.active);
        Assert.True(At(Rider).z < 105f);

        Race();
        Place("Rail", 80f);
        Put(Rider, 4f, 0.5f, 95f);
        Play("hold UpArrow", "run 0.8", "release UpArrow", "run 3");
        Assert.False(Player.doll.active);
        Assert.True(At(Rider).z < 105f);

        Race();
        Place("Rail", 80f);
        Put(Rider, 4f, 0.5f, 60f);
        Play("hold UpArrow", "run 5");
        Assert.True(Player.doll.active);
        Play("run 2.1");
        Place("Rail", 160f);
        Put(Rider, 4f, 0.5f, 182f);
        Player.speed = 20f;
        Play("run 0.5");
        Assert.False(Player.doll.active);
    }

    [Fact]
    public void DragChangesOneLaneSwipesOllieFlipAndBrake()
    {
        Race("mobile");
        // The stub screen is 800 by 480, so 400 240 is its centre, and a 200 px drag right moves
        // one lane, from x 0 to x 2.
        Play("run 2", "touch 400 240", "run 0.1", "touch 600 240", "run 1", "untouch", "run 0.1");
        Assert.Equal(2f, At(Rider).x);
        // Dragging up makes an ollie. A quick downward swipe in the air flips, while one held 0.5
        // s on the ground brakes by more than 4.
        Play("touch 400 240", "run 0.1", "touch 400 300", "run 0.1", "untouch", "run 0.3");
        Assert.True(At(Rider).y > 1.5f);
        Play("touch 400 300", "run 0.05", "touch 400 200", "run 0.1", "untouch");
        Assert.Contains("Flip", Text("Trick"));
        Play("run 3");
        float speed = Player.speed;
        Play("touch 400 300", "run 0.05", "touch 400 200", "run 0.5", "untouch");
        Assert.True(Player.speed < speed - 4f);
    }

    [Fact]
    public void LanesStopAtTheEdge()
    {
        Race("mobile");
        for (int i = 0; i < 4; i++)
        {
            // Four 60 px drags right would reach x 8 at 2 per lane, but the lane stops at 6.
            Play("touch 400 240", "run 0.1", "touch 460 240", "run 0.8", "untouch", "run 0.1");
        }
        Assert.Equal(6f, At(Rider).x);
        Assert.Equal(6, Player.wantedLane);
    }
}
