/*
 * Checks the racing world by driving real scenes. Each test boots a scene or starts a race through
 * the Session base, then steers it with Play strings: holding keys, running for some seconds or
 * clicking buttons. It moves objects with Put and asserts on positions, speeds, HUD state and
 * saved preferences. Several tests set UnityEngine.Random.seed just before a trigger, so a random
 * pick repeats on every run. Examples are which power-up shows and whether the bonus is placed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : Session
{
    /// <summary>
    /// Rivals are looked up by the "Rival" tag on every read, with no caching, so the list holds
    /// whichever tagged objects exist at that moment. Tests index it by position in whatever order
    /// FindGameObjectsWithTag returns.
    /// </summary>
    static AI[] Rivals => GameObject.FindGameObjectsWithTag("Rival").Select(r => r.GetComponent<AI>()).ToArray();

    /// <summary>
    /// Returns the names of g's direct children that are active, in child order. The bonus tests
    /// expect exactly one of them, the chosen power-up, to be active.
    /// </summary>
    static string[] Shown(GameObject g) => Enumerable.Range(0, g.transform.childCount).Select(g.transform.GetChild).Where(c => c.gameObject.active).Select(c => c.name).ToArray();

    /// <summary>
    /// Each row pairs a seed with the power-up child that seed is expected to show. The branches
    /// below then check that power-up's effect.
    /// </summary>
    [Theory]
    [InlineData(0, "slowMoCam")]
    [InlineData(27, "speedBoost")]
    [InlineData(10, "shield")]
    [InlineData(6, "rocket")]
    public void RidingThroughTheBonusGivesItsPowerUp(int seed, string shown)
    {
        Race();
        // The seed is set after Race and right before Triggered, so the random choice made during
        // the trigger is the same on every run.
        UnityEngine.Random.seed = seed;
        Named("Start Piece").GetComponent<SubLevel>().Triggered();
        GameObject bonus = Named("bonus");
        Assert.Equal(new[] { shown }, Shown(bonus));
        Play("hold UpArrow", "run 2");
        // Only the rider's x changes to match the bonus; its height and track position stay. The
        // rider therefore meets the bonus by riding forward into it.
        Put(Rider, At(bonus).x, At(Rider).y, At(Rider).z);
        Play("run 4");
        // A collected bonus is expected to be lifted far above the track, not deactivated.
        Assert.True(At(bonus).y > 9999f);
        if (shown == "slowMoCam")
        {
            // Slow motion halves the time scale and hides the first rival's skinned meshes. Both
            // are expected back to normal by the end of the next six-second run.
            Assert.Equal(0.5f, Time.timeScale);
            Assert.All(Rivals[0].gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(), r => Assert.False(r.enabled));
            Play("run 6");
            Assert.Equal(1f, Time.timeScale);
            Assert.All(Rivals[0].gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(), r => Assert.True(r.enabled));
        }
        else if (shown == "speedBoost")
        {
            // The speed boost leaves turbo between 9 and 10, turns on the SpeedBoost flash and
            // widens the turbo bar past 140 pixels.
            Assert.InRange(Player.turbo, 9f, 10f);
            Assert.True(Hud.SpeedBoost.active);
            Assert.True(Hudpart("TurboBar/turboBar").GetComponent<GUITexture>().pixelInset.width > 140f);
        }
        else if (shown == "shield")
        {
            Assert.True(Player.shield.active);
            Assert.True(Hud.ForceShield.active);
            Assert.True(Hudpart("shieldBar").active);
        }
        else
        {
            // In the remaining case the camera follows the rider transform itself and the hover
            // board HUD shows. After GrindTrigger and seven more seconds, the camera is back on
            // "Cam Target" and the hover board is off.
            Assert.Same(Rider.transform, Camera.main.GetComponent<SmoothFollow>().target);
            Assert.True(Hud.HoverBoard.active);
            Play("run 3");
            Assert.True(At(Rider).y > 4f);
            GrindTrigger(Rider);
            Play("run 7");
            Assert.Equal("Cam Target", Camera.main.GetComponent<SmoothFollow>().target.name);
            Assert.False(Player.hoverBoard.active);
        }
    }

    [Fact]
    public void ARivalTakingTheBoostGetsTurbo()
    {
        Race();
        AI rival = Rivals[0];
        GameObject bonus = Named("bonus");
        // The bonus stays inactive while it is moved to the rival's x, 8 units down the track, and
        // the seed is set. Its activation therefore runs with seed 3, in the rival's path.
        bonus.SetActive(false);
        Put(bonus, At(rival.gameObject).x, 1f, 8f);
        UnityEngine.Random.seed = 3;
        bonus.SetActive(true);
        Play("run 2");
        Assert.InRange(rival.turbo, 8f, 10f);
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(0, true)]
    public void AboutFourPiecesInTenPlaceTheBonus70Ahead(int seed, bool placed)
    {
        Race();
        UnityEngine.Random.seed = seed;
        Named("Start Piece").GetComponent<SubLevel>().Triggered();
        GameObject bonus = Named("bonus");
        // Seed 1 is expected to leave the bonus inactive and seed 0 to place it. A placed bonus
        // sits at z 70 and height 2, with x anywhere from -10 to 9.
        Assert.Equal(placed, bonus.active);
        if (placed)
        {
            Assert.Equal(70f, At(bonus).z);
            Assert.InRange(At(bonus).x, -10f, 9f);
            Assert.Equal(2f, At(bonus).y);
        }
    }

    [Fact]
    public void TriggersLayPiecesAheadAndHideThoseBehind()
    {
        Race();
        Play("hold UpArrow", "run 3");
        // Single needs exactly one pooled piece to be active after three seconds of riding.
        SubLevel second = Pool.SubLevels.Single(p => p.gameObject.active);
        // Both sides go through Vector3.ToString, so the match is only as precise as the printed
        // form, which places the next piece 80 units along z.
        Assert.Equal(new Vector3(0f, -0.01f, 80f).ToString(), At(second.gameObject).ToString());
        Play("run 4.5");
        Assert.False(Named("Start Piece").active);
        // After 4.5 more seconds the start piece is hidden, the farthest active piece is at z 160
        // and distToFinish reads 28.
        Assert.Equal(160f, Pool.SubLevels.Where(p => p.gameObject.active).Max(p => At(p.gameObject).z));
        Assert.Equal(28, Pool.distToFinish);
    }

    [Fact]
    public void PiecesComeFromTheFreeOnesAndTheFinishAfterTheCount()
    {
        Boot("game", level: 2);
        Play("run 0.1");
        Assert.Equal(50, Pool.distToFinish);
        SubLevel[] pieces = Pool.SubLevels;
        // With the first three pooled pieces active, GetRandomSubLevel must return the fourth.
        // Once all four are active it must return null, so it only hands out inactive pieces.
        foreach (SubLevel piece in pieces.Take(3))
        {
            piece.gameObject.SetActive(true);
        }
        Assert.Same(pieces[3], Pool.GetRandomSubLevel());
        pieces[3].gameObject.SetActive(true);
        Assert.Null(Pool.GetRandomSubLevel());
        // The two calls above plus these 48 make 50, which matches level 2's starting
        // distToFinish. The 51st call must return the finish piece.
        for (int i = 0; i < 48; i++)
        {
            Assert.NotSame(Pool.finish, Pool.GetRandomSubLevel());
        }
        Assert.Same(Pool.finish, Pool.GetRandomSubLevel());
    }

    [Fact]
    public void TheLevelSetsRivalsAndCars()
    {
        Boot("game", level: 3);
        Play("run 0.1");
        Assert.Equal(3, Count("Rival"));
        // Level 3 is expected to set three rivals, six active cars and a distance of 70.
        Assert.Equal(6, Engine.Objects.Count(g => g.active && g.GetComponent<Car>()));
        Assert.Equal(70, Pool.distToFinish);
    }

    [Fact]
    public void HoldingUpRidesToTheFinishAndTheTitleShowsTheRank()
    {
        Boot("title");
        Play("click level1", "run 0.2", "click continue", "hold UpArrow");
        // Steps in tenths of a second, at most 1800 times, until the player is flagged finished.
        // The assert below fails if the cap is reached first.
        for (int steps = 0; steps < 1800 && !Player.finished; steps++)
        {
            Play("run 0.1");
        }
        Assert.True(Player.finished);
        // Place is one plus the number of rivals whose z is past the rider's at finish. The text
        // lookup only has 1ST and 2ND, so the test expects at most one rival ahead.
        int place = Rivals.Count(r => At(r.gameObject).z > At(Rider).z) + 1;
        Play("run 30");
        // Thirty seconds after the finish, the rider's forward velocity must round to 0 at one
        // decimal.
        Assert.Equal(0f, Rider.rigidbody.velocity.z, 1);
        Assert.Equal("YOU PLACE\n" + new[] { "1ST", "2ND" }[place - 1] + "\nWITH SCORE " + Hud.score, Text("Finish/Place"));
        Assert.Equal(place == 1, Hudpart("Finish/Next Level").active);
        Play("click backtomenu", "run 0.1");
        // Back on the title screen, post1 is expected to show the rank saved for level 1.
        Assert.Equal("RANK " + place, GameObject.Find("post1").GetComponent<GUIText>().text);
    }

    [Theory]
    [InlineData(3, 0, 4, "1ST", 1, true, "(YOU WIN! GO TO NEXT LEVEL WITH 4 RIVALS)")]
    [InlineData(3, 1, 1, "2ND", 1, false, "(FINISH AT 1ST POSITON TO UNLOCK NEXT LEVEL)")]
    [InlineData(5, 0, 4, "1ST", 1, false, "(YOU WIN! CONGRATULATION)")]
    [InlineData(5, 5, 4, "6TH", 4, false, "(YOU FAILED TO FINISH AT FIRST POSITION)")]
    public void FinishPlacesRanksAndOffersTheNextLevel(int level, int ahead, int saved, string place, int rank, bool next, string message)
    {
        // The columns are: level, rivals placed ahead, saved rank, place text, rank stored
        // afterwards, whether Next Level shows, and the message. Row two keeps a saved 1 after a
        // 2nd place, so the stored rank is the best one, not the latest.
        Boot("game", level: level, prefs: ("post" + level, saved));
        Play("run 0.1");
        AI[] rivals = Rivals;
        for (int i = 0; i < rivals.Length; i++)
        {
            // Rivals before index ahead go 10 units up the track and the rest 10 back. The
            // player's place is then ahead + 1, as in row four, where five ahead gives 6TH.
            Put(rivals[i].gameObject, 0f, 0.5f, i < ahead ? 10f : -10f);
        }
        Player.finished = true;
        Play("run 0.1");
        Assert.Equal("YOU PLACE\n" + place + "\nWITH SCORE 0", Text("Finish/Place"));
        // The default of 4 only applies if nothing is stored under the key.
        Assert.Equal(rank, PlayerPrefs.GetInt("post" + level, 4));
        Assert.Equal(next, Hudpart("Finish/Next Level").active);
        Assert.Equal(message, Text("Finish/PressAnuKey"));
    }

    [Fact]
    public void FinishPanelLeadsToTheNextLevelOrBack()
    {
        // A saved Score of 300 must carry over to the next level's HUD.
        Boot("game", level: 2, prefs: ("Score", 300));
        Play("run 0.1");
        Player.finished = true;
        Play("run 0.1", "click nextlevel", "run 0.1");
        Assert.Equal("LEVEL 3", Text("Level"));
        Assert.Equal(300, Hud.score);
        Player.finished = true;
        // R is expected to restart the race and clear finished, and Escape to return to the title
        // scene.
        Play("press R", "run 0.1");
        Assert.False(Player.finished);
        Player.finished = true;
        Play("press Escape", "run 0.1");
        Assert.Equal("title", Engine.Scene);
    }

    [Fact]
    public void RivalsRideCatchUpAndStopAfterTheFinish()
    {
        Race(level: 2);
        Play("hold UpArrow", "run 10");
        // After ten seconds at full throttle, every rival rides at 23 to 29 and is past z 150.
        Assert.All(Rivals, r => Assert.InRange(r.speed, 23f, 29f));
        Assert.All(Rivals, r => Assert.True(At(r.gameObject).z > 150f));
        AI behind = Rivals[0];
        // A rival put 50 behind the rider must gain more than 5 units within a second.
        Put(behind.gameObject, 0f, 0.5f, At(Rider).z - 50f);
        Play("run 1");
        Assert.True(At(behind.gameObject).z > At(Rider).z - 45f);
        // Fall followed by GrindTrigger on the rival is expected to leave its doll inactive within
        // 2.1 seconds.
        behind.Fall();
        GrindTrigger(behind.gameObject);
        Play("run 2.1");
        Assert.False(behind.doll.active);
        AI finished = Rivals[1];
        // Setting finished on a rival must bring its forward velocity to between -1 and 3 within
        // three seconds.
        finished.finished = true;
        Play("run 3");
        Assert.InRange(finished.rigidbody.velocity.z, -1f, 3f);
    }

    [Fact]
    public void ARivalFarAheadIsParkedOnceAndResumesWithItsSpeed()
    {
        Race();
        Place("Street", 80f);
        GameObject rival = Rivals[0].gameObject;
        // With the rider standing still, the rival gets more than 80 ahead and is then held nearly
        // motionless.
        Play("run 7");
        Assert.True(At(rival).z > At(Rider).z + 80f);
        Assert.InRange(rival.rigidbody.velocity.z, 0f, 2f);
        Play("hold UpArrow");
        // Steps in 0.02-second slices until the rider is back within 80, after which the rival
        // must ride at 21 again.
        while (At(rival).z > At(Rider).z + 80f)
        {
            Play("run 0.02");
        }
        Assert.Equal(21f, rival.rigidbody.velocity.z, 1);
    }

    [Fact]
    public void RivalOlliesWhatIsAhead()
    {
        Race();
        Place("Rail", 80f);
        AI rival = Rivals[0];
        Put(rival.gameObject, 4f, 0.5f, 95f);
        // Keeping the rider 5 behind the rival stays well inside the 80-unit range where rivals
        // are held.
        Put(Rider, 0f, 0.5f, 90f);
        float highest = 0f;
        // 150 steps of 0.02 seconds is three seconds. A peak height above 2 shows the rival left
        // the ground near the rail.
        for (int i = 0; i < 150; i++)
        {
            Play("run 0.02");
            highest = System.Math.Max(highest, At(rival.gameObject).y);
        }
        Assert.True(highest > 2f);
    }

    /// <summary>
    /// Like Rivals, this is rebuilt on every read from the active objects with a Car, so a car a
    /// test disables drops out at once.
    /// </summary>
    static Car[] Cars => Engine.Objects.Where(g => g.active && g.GetComponent<Car>()).Select(g => g.GetComponent<Car>()).ToArray();

    [Fact]
    public void CarsKeepTheirLanesAndRespawnAroundTheRider()
    {
        Race();
        Play("hold UpArrow", "run 20");
        Assert.Equal(4, Cars.Length);
        foreach (Car car in Cars)
        {
            float x = At(car.gameObject).x;
            // A car with a yaw over 90 degrees must be in the -3 to -1.5 lane, and the others in
            // 1.5 to 3. All of them must be within 5 behind to 90 ahead of the rider.
            Assert.True(car.transform.eulerAngles.y > 90f ? x >= -3f && x < -1.5f : x >= 1.5f && x <= 3f);
            Assert.InRange(At(car.gameObject).z - At(Rider).z, -5f, 90f);
        }
    }

    [Fact]
    public void RespawnPutsACarInItsLaneAheadOrBehindAtItsSpeed()
    {
        Race();
        Place("Street", 80f);
        Put(Rider, 0f, 0.5f, 40f);
        Car car = Cars[0];
        foreach (Car other in Cars.Skip(1))
        {
            // Only the first car stays active, so each respawn measures that car alone.
            other.gameObject.SetActive(false);
        }
        int fast = 0, slow = 0;
        for (int i = 0; i < 12; i++)
        {
            car.Respawn();
            float x = At(car.gameObject).x, ahead = At(car.gameObject).z - 40f;
            // Around a rider at z 40, cars with a yaw over 90 degrees respawn 87 ahead at speed 10
            // to 14. Faster same-way cars appear 5 behind at x 3, and slower ones 77 ahead. The
            // final assert needs both same-way kinds within the twelve respawns.
            if (car.transform.eulerAngles.y > 90f)
            {
                Assert.InRange(x, -3f, -1.5f);
                Assert.Equal(87f, ahead, 1);
                Assert.InRange(car.maxSpeed, 10f, 14f);
            }
            else if (car.maxSpeed > 10f)
            {
                fast++;
                Assert.Equal(3f, x);
                Assert.Equal(-5f, ahead, 1);
                Assert.InRange(car.maxSpeed, 11f, 14f);
            }
            else
            {
                slow++;
                Assert.InRange(x, 1.5f, 3f);
                Assert.Equal(77f, ahead, 1);
                Assert.InRange(car.maxSpeed, 5f, 10f);
            }
        }
        Assert.True(fast > 0 && slow > 0);
    }

    [Fact]
    public void ACarStopsAndHonksWhileItsBumperIsBlocked()
    {
        Race();
        Car car = Cars.First(c => c.transform.eulerAngles.y < 90f);
        // The rider is put in the car's lane, 3.5 ahead of a car facing the same way.
        Put(Rider, At(car.gameObject).x, 0.5f, At(car.gameObject).z + 3.5f);
        Play("run 2.5");
        Assert.Equal(0f, car.rigidbody.velocity.z);
        // Splitting on "sound horn" gives more than two parts only if the text holds it at least
        // twice.
        Assert.True(output.ToString().Split("sound horn").Length > 2);
    }

    [Fact]
    public void CrossTrafficCrossesAndWraps()
    {
        Race();
        // The crossing car starts at local x 11 and must be at -11 to -9 one second later, with no
        // velocity along the track.
        Transform cross = Place("Cross", 80f).GetComponentInChildren(typeof(HCar)).transform;
        cross.localPosition = new Vector3(11f, 0.5f, 50f);
        Play("run 1");
        Assert.InRange(cross.localPosition.x, -11f, -9f);
        Assert.Equal(0f, cross.GetComponent<Rigidbody>().velocity.z);
    }

    [Fact]
    public void HittingACrateCostsSpeedAndPointsAndKnocksItAway()
    {
        Race(prefs: ("Score", 1000));
        SubLevel piece = Place("Obstacle", 80f);
        GameObject crate = piece.transform.FindChild("Crate").gameObject;
        Put(Rider, -5f, 0.5f, 100f);
        Player.speed = 20f;
        Rider.rigidbody.velocity = new Vector3(0f, 0f, 20f);
        // The crate is at local z 40 on a piece placed at 80, so it is 20 ahead of the rider at
        // speed 20 and gets hit within 0.95 seconds. The hit halves speed to 10 and takes 50 off
        // 1000.
        Play("run 0.95");
        Assert.Equal(10f, Player.speed, 1);
        Assert.Equal(950, Hud.score);
        Assert.True(crate.rigidbody.velocity.magnitude > 0.5f);
        Play("run 1");
        // The score stays at 950 a second later, so one hit is charged only once.
        Assert.False(Player.doll.active);
        Assert.Equal(950, Hud.score);
        // Turning the piece off and on must put the crate back at its local spot and stop it.
        piece.gameObject.SetActive(false);
        piece.gameObject.SetActive(true);
        Assert.Equal(new Vector3(-5f, 0.5f, 40f).ToString(), crate.transform.localPosition.ToString());
        Assert.Equal(0f, crate.rigidbody.velocity.magnitude);
    }

    [Fact]
    public void ARivalHittingACrateLosesHalfItsSpeedAndTheScoreStopsAtZero()
    {
        Race(prefs: ("Score", 20));
        Place("Obstacle", 80f);
        AI rival = Rivals[0];
        Put(Rider, 0f, 0.5f, 100f);
        Put(rival.gameObject, -5f, 0.5f, 110f);
        rival.speed = 20f;
        rival.rigidbody.velocity = new Vector3(0f, 0f, 20f);
        // The crate is 10 ahead of the rival at speed 20, so the rival hits it within 0.45 seconds
        // and drops to about half of 20.
        Play("run 0.45");
        Assert.InRange(rival.speed, 10f, 11f);
        // Taking 50 from a score of 20 must stop at 0 rather than go negative.
        Hud.SubstractScore(50);
        Assert.Equal(0, Hud.score);
    }

    [Fact]
    public void FlashesFadeAndGrowThenHideShadowsCopyAndCarsGetPaint()
    {
        Race();
        // A full turbo of 10 shows the flash. Half a second later it is half faded and grown past
        // 0.7 scale, and it is gone by 1.1 seconds.
        Player.turbo = 10f;
        Play("run 0.5");
        Assert.True(Hud.SpeedBoost.active);
        Assert.InRange(Hud.SpeedBoost.GetComponent<GUITexture>().color.a, 0.4f, 0.6f);
        Assert.True(Hud.SpeedBoost.transform.localScale.x > 0.7f);
        Play("run 0.6");
        Assert.False(Hud.SpeedBoost.active);
        Hud.SubstractScore(0);
        Play("run 0.1");
        GUIText shadow = Hudpart("Score/Shadow").GetComponent<GUIText>();
        // The shadow text must copy the score text, shifted one pixel right and one pixel down.
        Assert.Equal(Text("Score"), shadow.text);
        Assert.Equal((1f, -1f), (shadow.pixelOffset.x, shadow.pixelOffset.y));
        Transform body = Cars[0].transform.FindChild("car/Body");
        // Each car body's texture must be one of those listed in its RandomMat.
        Assert.Contains(body.GetComponent<MeshRenderer>().material.mainTexture, body.GetComponent<RandomMat>().mats.Select(m => m.mainTexture));
    }

    [Fact]
    public void TricksRoundToHalfTurnsAndScoreGainTimesTurns()
    {
        Race();
        // An angle of 200 shows as 180, and -540 shows as 540, so rounding goes by size. An angle
        // of 90 on trick 4 shows no angle.
        Hud.TrickTry(200f, 0, 10f);
        Assert.Equal("180 Ollie\n10", Text("Trick"));
        Hud.TrickTry(300f, 3, 10f);
        Assert.Equal("360 Blind Side Grind\n35", Text("Trick"));
        // A landed trick adds 70 to the score and 0.07 to turbo.
        Player.StartCoroutine(Hud.TrickDone(true));
        Assert.Equal(70, Hud.score);
        Assert.Equal(0.07f, Player.turbo, 3);
        Hud.TrickTry(90f, 4, 10f);
        Assert.Equal("KickFlip\n17", Text("Trick"));
        Hud.TrickTry(-540f, 0, 10f);
        Assert.Equal("540 Ollie\n27", Text("Trick"));
        // A failed landing adds nothing, so the score stays at 70.
        Player.StartCoroutine(Hud.TrickDone(false));
        Assert.Equal(70, Hud.score);
        Hud.TrickTry(0f, 0, 10f);
        Assert.Equal("Ollie\n10", Text("Trick"));
        // While timeScale is 0, TrickTry must leave the trick text as it was.
        Time.timeScale = 0f;
        Hud.TrickTry(360f, 5, 10f);
        Assert.Equal("Ollie\n10", Text("Trick"));
    }
}
