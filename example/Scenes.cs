/*
 * Builds the two scenes, "title" and "game", as Engine scene builders; Register must run before
 * Engine.Boot loads either. A builder only makes objects and fills the scripts' fields. Engine
 * sends no Awake or OnEnable while it runs and wakes the scene objects only after it returns, so
 * fields set after AddComponent are ready by then. The track pieces and the hit area that scripts
 * clone are built like any object, then taken out of the scene with Engine.Prefab. GUI positions
 * are fractions of the screen.
 */
using System;
using UnityEngine;

/// <summary>
/// The two scenes that the scripts load by name, built in code with only what the scripts look up.
/// Missing art (textures, meshes, clips, sounds) is a blank placeholder.
/// </summary>
public static class Scenes
{
    /// <summary>Gives the rider isMobile (touch play).</summary>
    public static bool Mobile;

    /// <summary>
    /// These bones are made under every Armature, by Rig and by Ragdoll; Rig looks up Cap by this
    /// name.
    /// </summary>
    static readonly string[] Bones = { "Hips", "Spine", "Head", "Cap", "Board" };

    /// <summary>
    /// Start x of each rival; its length sets how many rivals and rival icons the race gets, five
    /// here.
    /// </summary>
    static readonly float[] RivalX = { -6f, 6f, -8f, 8f, -10f };

    public static void Register()
    {
        Engine.Register("title", Title);
        Engine.Register("game", Game);
    }

    static void Title()
    {
        Transform menu = Make("Menu", null, Vector3.zero).transform;
        MakeButton("Start", menu, 0.5f, 0.8f);
        // One texture serves all five level buttons as disabledImg, and Program prints a button as
        // locked while its texture is this one.
        Texture2D locked = Blank("locked");
        LevelStars stars = Make("Stars", menu, Vector3.zero).AddComponent<LevelStars>();
        // Three star images for each of five levels, handed below to the separate fields stars1 to
        // stars5.
        GameObject[][] sets = new GameObject[5][];
        stars.post = new GUIText[5];
        for (int i = 0; i < 5; i++)
        {
            // Levels sit 0.16 apart, so level1 is at 0.18 and level5 at 0.82.
            float x = 0.18f + 0.16f * i;
            MakeButton("level" + (i + 1), menu, x, 0.55f).disabledImg = locked;
            sets[i] = new GameObject[3];
            for (int j = 0; j < 3; j++)
            {
                // j - 1 runs -1, 0, 1, so each level's stars sit at x - 0.03, x and x + 0.03, with
                // names such as star3.2.
                sets[i][j] = Image("star" + (i + 1) + "." + (j + 1), stars.transform, x + 0.03f * (j - 1), 0.42f).gameObject;
            }
            stars.post[i] = Text("post" + (i + 1), stars.transform, x, 0.36f);
        }
        stars.stars1 = sets[0];
        stars.stars2 = sets[1];
        stars.stars3 = sets[2];
        stars.stars4 = sets[3];
        stars.stars5 = sets[4];
        // Both sound buttons share one spot. Each shows the other and hides itself, so a press
        // swaps them.
        Button soundOn = MakeButton("soundonbtn", menu, 0.92f, 0.88f);
        Button soundOff = MakeButton("soundoffbtn", menu, 0.92f, 0.88f);
        soundOn.somethingToShow = soundOff.gameObject;
        soundOn.somethingToHide = soundOn.gameObject;
        soundOff.somethingToShow = soundOn.gameObject;
        soundOff.somethingToHide = soundOff.gameObject;
        MakeButton("option", menu, 0.08f, 0.1f);
        MakeButton("pelderen", menu, 0.3f, 0.1f);
        MakeButton("google-play-logo", menu, 0.6f, 0.1f);
        MakeButton("exitbtn", menu, 0.92f, 0.1f);
    }

    static void Game()
    {
        // A trigger box 3 by 2 by 3, kept out of the scene; each crate's Hitable gets it as
        // hitArea.
        GameObject hitArea = Engine.Prefab(Make("Hit Area", null, Vector3.zero));
        Box(hitArea, Vector3.zero, new Vector3(3f, 2f, 3f), true);
        // The first piece stays in the scene at the origin, while the pieces below are prefabs for
        // SubLevelPool to clone.
        Piece("Start Piece", null, false);
        SubLevel[] pieces =
        {
            Prefab(Piece("Street", null, false)),
            Prefab(Piece("Obstacle", t =>
            {
                // Local to the piece, 5 left of the middle and halfway along its length of 80.
                GameObject crate = Make("Crate", t, new Vector3(-5f, 0.5f, 40f));
                Box(crate, Vector3.zero, Vector3.one);
                crate.AddComponent<Rigidbody>();
                crate.AddComponent<Hitable>().hitArea = hitArea;
            }, false)),
            Prefab(Piece("Rail", t => Box(Make("Rail", t, new Vector3(4f, 0.25f, 40f), "grindable"), Vector3.zero, new Vector3(0.4f, 0.5f, 30f)), false)),
            Prefab(Piece("Cross", t => Vehicle(t, new Vector3(-11f, 0.5f, 50f), 90f, new Vector3(4f, 1.5f, 2f)).AddComponent<HCar>(), false))
        };
        SubLevel finish = Prefab(Piece("Finish", null, true));

        GameObject hudObject = Make("HUD", null, Vector3.zero);
        GUIControl hud = hudObject.AddComponent<GUIControl>();
        Transform h = hudObject.transform;
        Transform finishPanel = Make("Finish", h, Vector3.zero).transform;
        Text("Place", finishPanel, 0.5f, 0.6f);
        Text("PressAnuKey", finishPanel, 0.5f, 0.45f);
        // NextLevel sits under its own "Next Level" object inside the Finish panel.
        MakeButton("NextLevel", Make("Next Level", finishPanel, Vector3.zero).transform, 0.65f, 0.3f);
        MakeButton("restart", finishPanel, 0.5f, 0.3f);
        MakeButton("backtomenu", finishPanel, 0.35f, 0.3f);
        Transform inGame = Make("InGame", h, Vector3.zero).transform;
        Button pawsButton = MakeButton("pawsbtn", inGame, 0.94f, 0.88f);
        GUITexture icon = Image("icon", inGame, 0.96f, 0.1f);
        // One hidden icon per rival, each handed to its rival's AI below.
        GUITexture[] rivalIcons = new GUITexture[RivalX.Length];
        for (int i = 0; i < rivalIcons.Length; i++)
        {
            rivalIcons[i] = Image("icon" + (i + 1), inGame, 0.96f, 0.1f);
            rivalIcons[i].gameObject.SetActive(false);
        }
        Text("Trick", h, 0.5f, 0.75f);
        // The Score text has a child named Shadow, which carries the TextShadow.
        Text("Shadow", Text("Score", h, 0.15f, 0.92f).transform, 0f, 0f).gameObject.AddComponent<TextShadow>();
        hud.levelText = Text("Level", h, 0.15f, 0.85f);
        // Three parents, each with a child image named turboBar; Program's gauges line tells them
        // apart by the parent's name.
        foreach (string bar in new[] { "TurboBar", "rocketBar", "shieldBar" })
        {
            Image("turboBar", Make(bar, h, Vector3.zero).transform, 0.3f, 0.05f);
        }
        hud.SpeedBoost = Flash("SpeedBoost", h);
        hud.ForceShield = Flash("ForceShield", h);
        hud.HoverBoard = Flash("HoverBoard", h);
        GameObject paws = Make("Paws", h, Vector3.zero);
        // continue hides the Paws panel and pawsbtn shows it. restart and backtomenu use the same
        // names here as in the Finish panel.
        MakeButton("continue", paws.transform, 0.5f, 0.55f).somethingToHide = paws;
        MakeButton("restart", paws.transform, 0.35f, 0.4f);
        MakeButton("backtomenu", paws.transform, 0.65f, 0.4f);
        pawsButton.somethingToShow = paws;
        hud.paws = paws;

        // At z 70 and 2 above the ground, a trigger box with four named children for SpecialCam.
        // Program prints the bonus with whichever of them are active.
        GameObject bonus = Make("bonus", null, new Vector3(0f, 2f, 70f));
        Box(bonus, Vector3.zero, new Vector3(2f, 4f, 2f), true);
        SpecialCam special = bonus.AddComponent<SpecialCam>();
        special.slowMoCam = Make("slowMoCam", bonus.transform, Vector3.zero);
        special.speedBoost = Make("speedBoost", bonus.transform, Vector3.zero);
        special.rocket = Make("rocket", bonus.transform, Vector3.zero);
        special.shield = Make("shield", bonus.transform, Vector3.zero);

        // Named and tagged Player, which is the name Program looks up with GameObject.Find.
        GameObject rider = Racer("Player", "Player", new Vector3(0f, 0.5f, 2f));
        rider.AddComponent<AudioSource>();
        // The camera follows this point, 1.5 above the rider, rather than the rider itself.
        Transform camTarget = Make("Cam Target", rider.transform, new Vector3(0f, 1.5f, 0f)).transform;
        Player player = rider.AddComponent<Player>();
        player.guiControl = hud;
        player.switcher = Rig(rider.transform);
        player.snow = Make("Snow", rider.transform, Vector3.zero).AddComponent<ParticleSystem>();
        player.speedFX = Make("SpeedFX", rider.transform, Vector3.zero);
        player.doll = Ragdoll("Ragdoll");
        // Both boards hang under the switcher, and the hoverboard starts hidden.
        player.skateBoard = Make("Skateboard", player.switcher, Vector3.zero);
        player.hoverBoard = Make("Hoverboard", player.switcher, Vector3.zero);
        player.hoverBoard.SetActive(false);
        player.shield = Make("Shield", rider.transform, Vector3.zero);
        player.shield.AddComponent<MeshRenderer>();
        player.icon = icon;
        player.hitTreshold = 5f;
        player.jumpSound = new AudioClip { name = "jump" };
        player.landSound = new AudioClip { name = "land" };
        player.fallSound = new AudioClip { name = "fall" };
        player.isMobile = Mobile;
        // Seven lanes 2 apart, from -6 to 6, with the middle one at the rider's start x of 0.
        player.lanes = new[] { -6f, -4f, -2f, 0f, 2f, 4f, 6f };

        for (int i = 0; i < RivalX.Length; i++)
        {
            // Rivals start level with the rider at z 2, at x -6, 6, -8, 8 and -10.
            GameObject rival = Racer("Rival" + (i + 1), "Rival", new Vector3(RivalX[i], 0.5f, 2f));
            rival.AddComponent<CharacterController>();
            AI ai = rival.AddComponent<AI>();
            ai.switcher = Rig(rival.transform);
            ai.snow = Make("Snow", rival.transform, Vector3.zero).AddComponent<ParticleSystem>();
            ai.speedFX = Make("SpeedFX", rival.transform, Vector3.zero);
            ai.doll = Ragdoll("Rival Ragdoll" + (i + 1));
            ai.icon = rivalIcons[i];
        }
        // Eight cars in two columns. Even i sit at x -2.25 turned 180 degrees, odd i at x 2.25
        // facing ahead, at z 20, 27 and on to 69.
        for (int i = 0; i < 8; i++)
        {
            bool left = i % 2 == 0;
            Vehicle(null, new Vector3(left ? -2.25f : 2.25f, 0.5f, 20f + 7f * i), left ? 180f : 0f, new Vector3(2f, 1.5f, 4f)).AddComponent<Car>();
        }

        // The camera carries SubLevelPool, fed with the prefab pieces and the finish, and
        // SmoothFollow aimed at the Cam Target.
        GameObject cam = Make("Main Camera", null, new Vector3(0f, 6.5f, -8f), "MainCamera");
        cam.AddComponent<Camera>();
        SubLevelPool pool = cam.AddComponent<SubLevelPool>();
        pool.SubLevels = pieces;
        pool.finish = finish;
        cam.AddComponent<SmoothFollow>().target = camTarget;
    }

    /// <summary>A track piece 80 long: ground between two walls, the origin of the next piece, and its trigger.</summary>
    static SubLevel Piece(string name, Action<Transform> extras, bool isFinish)
    {
        GameObject root = Make(name, null, Vector3.zero);
        SubLevel piece = root.AddComponent<SubLevel>();
        // The next piece is placed at this origin, 80 ahead, where this piece's ground ends.
        piece.SubLevelOrigin = Make("SubLevelOrigin", root.transform, new Vector3(0f, 0f, 80f)).transform;
        // Centre -0.5 and height 1 put the ground's top at y 0. It runs from z 0 to 80 and from x
        // -15 to 15.
        Box(Make("Ground", root.transform, Vector3.zero), new Vector3(0f, -0.5f, 40f), new Vector3(30f, 1f, 80f));
        // Walls 1 thick at x 15.5 and -15.5 close the ground's sides, 6 high from y 0.
        Box(Make("Wall", root.transform, new Vector3(-15.5f, 0f, 40f)), new Vector3(0f, 3f, 0f), new Vector3(1f, 6f, 80f));
        Box(Make("Wall", root.transform, new Vector3(15.5f, 0f, 40f)), new Vector3(0f, 3f, 0f), new Vector3(1f, 6f, 80f));
        GameObject trigger = Make("Trigger", root.transform, new Vector3(0f, 0f, 10f));
        // The trigger spans 30 wide and 50 high (y -5 to 45) across the road at z 10.
        Box(trigger, new Vector3(0f, 20f, 0f), new Vector3(30f, 50f, 2f), true);
        trigger.AddComponent<SubLevelTrigger>().isFinish = isFinish;
        // Extras are made last as children of the piece root, so Prefab takes them out of the
        // scene with it.
        extras?.Invoke(root.transform);
        return piece;
    }

    static SubLevel Prefab(SubLevel piece)
    {
        Engine.Prefab(piece.gameObject);
        return piece;
    }

    /// <summary>
    /// A car named and tagged "car" (as Car.Respawn, CarBumper and SubLevelPool look for it), with its
    /// collider and horn; its child "car" holds the body and wheels; a bumper lies ahead of it.
    /// </summary>
    static GameObject Vehicle(Transform parent, Vector3 at, float yaw, Vector3 size)
    {
        // The root and its child are both named car, but only the root carries the tag.
        GameObject root = Make("car", parent, at, "car");
        // Yaw 180 turns the car to face -z.
        root.transform.eulerAngles = new Vector3(0f, yaw, 0f);
        root.AddComponent<Rigidbody>();
        Box(root, new Vector3(0f, 0.75f, 0f), size);
        root.AddComponent<AudioSource>().clip = new AudioClip { name = "horn" };
        GameObject body = Make("car", root.transform, Vector3.zero);
        GameObject paint = Make("Body", body.transform, Vector3.zero);
        paint.AddComponent<MeshRenderer>();
        paint.AddComponent<RandomMat>().mats = new[] { Paint("red"), Paint("blue"), Paint("white") };
        Make("FWheel", body.transform, new Vector3(0f, 0.4f, 1.3f));
        Make("RWheel", body.transform, new Vector3(0f, 0.4f, -1.3f));
        // The bumper trigger lies 3 ahead along the car's own z, so it turns with the yaw.
        GameObject bumper = Make("Bumper", root.transform, new Vector3(0f, 0f, 3f));
        Box(bumper, new Vector3(0f, 0.75f, 0f), new Vector3(2f, 1.5f, 2f), true);
        bumper.AddComponent<CarBumper>();
        return root;
    }

    static GameObject Racer(string name, string tag, Vector3 at)
    {
        GameObject racer = Make(name, null, at, tag);
        racer.AddComponent<Rigidbody>();
        Box(racer, Vector3.zero, new Vector3(0.8f, 1f, 0.8f));
        return racer;
    }

    /// <summary>The visible rider: the switcher with its Animation, mesh and skeleton.</summary>
    static Transform Rig(Transform parent)
    {
        Transform switcher = Make("switcher", parent, Vector3.zero).transform;
        switcher.gameObject.AddComponent<Animation>();
        Transform model = Make("SkatergirlRigged", switcher, Vector3.zero).transform;
        model.gameObject.AddComponent<SkinnedMeshRenderer>();
        Skeleton(Make("Armature", model, Vector3.zero).transform);
        // Skeleton makes Cap under Armature, and it is hidden here; Ragdoll's skeleton keeps it
        // shown.
        model.FindChild("Armature/Cap").gameObject.SetActive(false);
        return switcher;
    }

    static GameObject Ragdoll(string name)
    {
        GameObject doll = Make(name, null, Vector3.zero);
        // Mass 50, and hidden until a script shows it.
        doll.AddComponent<Rigidbody>().mass = 50f;
        Box(doll, Vector3.zero, new Vector3(0.6f, 0.6f, 1.6f));
        Skeleton(Make("Armature", doll.transform, Vector3.zero).transform);
        doll.SetActive(false);
        return doll;
    }

    static void Skeleton(Transform armature)
    {
        foreach (string bone in Bones)
        {
            Make(bone, armature, Vector3.zero);
        }
    }

    static GameObject Flash(string name, Transform parent)
    {
        GameObject flash = Image(name, parent, 0.5f, 0.5f).gameObject;
        flash.AddComponent<FadeAndHide>().growth = 1f;
        flash.SetActive(false);
        return flash;
    }

    static GameObject Make(string name, Transform parent, Vector3 at, string tag = null)
    {
        GameObject g = new GameObject(name);
        // With no tag given, the object keeps the tag the new GameObject already has.
        g.tag = tag ?? g.tag;
        // The parent is set first so the position is local to it; a null parent leaves a root
        // placed in the world.
        g.transform.parent = parent;
        g.transform.localPosition = at;
        return g;
    }

    static void Box(GameObject g, Vector3 center, Vector3 size, bool trigger = false)
    {
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
    }

    /// <summary>A button sized from its localScale, as Button.Start reads it: 60 by 60 pixels at 800 by 480.</summary>
    static Button MakeButton(string name, Transform parent, float x, float y)
    {
        GameObject g = Make(name, parent, new Vector3(x, y, 0f));
        g.transform.localScale = new Vector3(60f, 60f, 1f);
        g.AddComponent<GUITexture>().texture = Blank("button");
        return g.AddComponent<Button>();
    }

    static GUITexture Image(string name, Transform parent, float x, float y)
    {
        GUITexture image = Make(name, parent, new Vector3(x, y, 0f)).AddComponent<GUITexture>();
        image.texture = Blank(name);
        // A 20 by 20 pixel image centred on its position.
        image.pixelInset = new Rect(-10f, -10f, 20f, 20f);
        return image;
    }

    static GUIText Text(string name, Transform parent, float x, float y) => Make(name, parent, new Vector3(x, y, 0f)).AddComponent<GUIText>();

    static Texture2D Blank(string name) => new Texture2D { name = name };

    static Material Paint(string name) => new Material { mainTexture = Blank(name) };
}
