/*
 * Builds every scene and prefab in code, so the game's scripts find their fields filled as they
 * would be from an editor. Register ties four scene names to builder methods. Each builder except
 * Lite first calls Common for the controllers, camera and canvas, then adds its own objects. Small
 * helpers make plain objects, sprites, colliders and UI parts. The prefab builders hand their
 * finished object to Engine.MakePrefab and keep what it returns. The two layer constants feed both
 * the objects' layers and the masks that players, movers and the spawner use, so the two must
 * change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InControl;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace WelneDor.BitPit.Host
{
    /// <summary>
    /// Builds each scene in code with what the game's scripts expect, fields set as an inspector
    /// would. Prefabs are built here too and taken out of the scene.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Masks below are built as 1 &lt;&lt; layer, so the blocks layer gives 256 and the players
        /// layer 512.
        /// </summary>
        public const int BlocksLayer = 8;
        public const int PlayersLayer = 9;

        /// <summary>
        /// One tint per player slot, indexed 0 to 3 by both the menu tokens and the Pit's players;
        /// a fifth slot would need a fifth colour.
        /// </summary>
        private static readonly Color[] visuals = { new Color(1f, 0.3f, 0.3f), new Color(0.3f, 1f, 0.3f), new Color(0.3f, 0.5f, 1f), new Color(1f, 0.9f, 0.2f) };

        /// <summary>
        /// The names must match what Session.Start checks and what scripts load, spaces included,
        /// as in "Main Menu".
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("Intro", Intro);
            Engine.RegisterScene("Main Menu", MainMenu);
            Engine.RegisterScene("Pit", Pit);
            Engine.RegisterScene("Lite", Lite);
        }

        private static string DataUrl(string file)
        {
            // Turns a data file beside the running program into a file URI; the help panel and the
            // score remarks are given such a URI as their url.
            return new Uri(Path.Combine(AppContext.BaseDirectory, file)).AbsoluteUri;
        }

        // Builders of plain parts.

        private static GameObject Make(string name, float x, float y, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            // With a parent, false keeps local values, and the position below is local, so x and y
            // are relative to the parent; without one they are world coordinates.
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y);
            return go;
        }

        private static GameObject Sprite(string name, float x, float y, Transform parent = null, string sprite = null)
        {
            GameObject go = Make(name, x, y, parent);
            // The sprite is named after the object unless one is given: "Title" asks for "title",
            // while walls and blocks pass shared names such as "wall".
            go.AddComponent<SpriteRenderer>().sprite = new Sprite(sprite ?? name.ToLowerInvariant());
            return go;
        }

        private static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false, float offsetY = 0f)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            // The offset moves the box only up or down; the player's box uses 0.35 to sit above
            // its pivot.
            box.offset = new Vector2(0f, offsetY);
            box.isTrigger = trigger;
            return box;
        }

        private static T Ui<T>(string name, float x, float y, Transform parent, bool active = true) where T : Component
        {
            // UI parts get a RectTransform at creation, so they lay out under the canvas.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y);
            // Deactivated before the component is added, so panels that start hidden are built
            // hidden.
            go.SetActive(active);
            // The RectTransform already exists from creation, so it is returned instead of added
            // again; any other T is added as a new component.
            return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
        }

        private static Text Label(string name, float x, float y, Transform parent, string text, bool active = true)
        {
            Text label = Ui<Text>(name, x, y, parent, active);
            label.text = text;
            return label;
        }

        private static Image Bar(string name, float x, float y, Transform parent)
        {
            Image bar = Ui<Image>(name, x, y, parent);
            // Every bar starts empty, at a fill of 0.
            bar.fillAmount = 0f;
            return bar;
        }

        private static void Pool(string name)
        {
            new GameObject(name).AddComponent<SpawnPool>();
        }

        private static ParticleSystem Effect(string name, float duration)
        {
            GameObject go = Sprite(name, 0, 0);
            ParticleSystem ps = go.AddComponent<ParticleSystem>();
            // Both scenes pass a duration of 1 second, and the one prefab made here is shared by
            // everything given that effect.
            ps.duration = duration;
            Engine.MakePrefab(go);
            return ps;
        }

        private static Transform Canvas()
        {
            // A bare RectTransform object; Common makes one per scene and returns it, so each
            // scene's UI hangs on the same canvas as the help panel.
            return new GameObject("Canvas", typeof(RectTransform)).transform;
        }

        private static AnimationCurve Linear()
        {
            // A straight ramp from (0, 0) to (1, 1), used as the slow-motion ease and the zigzag
            // ease.
            return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        }

        /// <summary>What every scene holds: controllers, camera, help panel and a quality observer.</summary>
        private static Transform Common(string music)
        {
            // MainMenu passes null here, so its Master holds no music name; the menu music goes to
            // the MenuController instead.
            GameObject master = Make("Master", 0, 0);
            master.AddComponent<MasterController>().Music = music;
            master.AddComponent<OptionsController>();

            GameObject events = Make("EventSystem", 0, 0);
            InControlInputModule module = events.AddComponent<InControlInputModule>();
            // The input controller is handed the module added to the same object just before.
            events.AddComponent<InputController>().InControlInputModule = module;

            GameObject cameraObject = new GameObject("Main Camera");
            // The camera sits at z -10, behind the sprites, which all sit at z 0.
            cameraObject.transform.position = new Vector3(0, 0, -10);
            CameraController cameraController = cameraObject.AddComponent<CameraController>();
            cameraController.MainCamera = cameraObject.AddComponent<Camera>();
            cameraController.HSV = cameraObject.AddComponent<CC_HueSaturationValue>();
            cameraController.RotLimit = new Vector2(-3f, 3f);
            cameraController.RotInterval = new Vector2(2f, 5f);
            cameraController.RotSmooth = 2f;

            Transform canvas = Canvas();
            Help help = Ui<Help>("Help", 0, 0, canvas);
            // The help panel starts hidden as a sibling of the Help object, and its two labels sit
            // 200 units left and right of its centre.
            help.Panel = Ui<Image>("Help Panel", 0, 0, canvas, false).gameObject;
            help.Settings = Label("Settings", -200, 0, help.Panel.transform, string.Empty);
            help.Credits = Label("Credits", 200, 0, help.Panel.transform, "A pit game by WelneDor.");
            help.Highlight = "yellow";
            help.url = DataUrl("credits.txt");

            QualityLevelObserver observer = Make("Quality Observer", 0, 0).AddComponent<QualityLevelObserver>();
            // One Glow sprite is the only object given to the observer; no behaviours are given.
            observer.GameObjects = new[] { Sprite("Glow", 0, 0) };
            observer.Behaviours = new Behaviour[0];
            observer.AtLeast = 3;
            return canvas;
        }

        /// <summary>The slow motion's clock; every scene that the Pit can leave to holds one, so time comes back to its pace.</summary>
        private static void TimeControl()
        {
            TimeController time = Make("Time", 0, 0).AddComponent<TimeController>();
            // A fresh mixer per scene; the ease is the linear ramp.
            time.SlowmoEase = Linear();
            time.Mixer = new UnityEngine.Audio.AudioMixer();
        }

        /// <summary>A player slot's column centre, inside the narrowest pit (half width 6).</summary>
        private static float SlotX(int slot)
        {
            // Slots sit 3 apart around the centre: 0 gives -4.5, 1 gives -1.5, 2 gives 1.5 and 3
            // gives 4.5, so the outer columns stay 1.5 inside a half width of 6; a slot of 4 would
            // give 7.5, outside it.
            return -4.5f + 3 * slot;
        }

        private static ScoreRemark Remark(ScoreRemark.ScoreType type, Text text)
        {
            // The remark is added to the label it writes to.
            ScoreRemark remark = text.gameObject.AddComponent<ScoreRemark>();
            remark.Type = type;
            remark.Text = text;
            remark.url = DataUrl("remarks.txt");
            remark.Remarks = new List<ScoreRemark.Pair>();
            // Seven ascending score thresholds from 0 to 100000, each starting with an empty list
            // of remarks.
            foreach (int score in new[] { 0, 10, 50, 100, 500, 1000, 100000 })
                remark.Remarks.Add(new ScoreRemark.Pair { Score = score, Remarks = new List<string>() });
            return remark;
        }

        // The scenes.

        private static void Intro()
        {
            // The intro plays the menu music from its first frame.
            Common("Menu Music");
            GameObject intro = Sprite("Intro", 0, 0);
            GameObject intro2 = Sprite("Intro2", 0, 0);
            // Intro2 starts hidden; at 1.5 s the clip hides Intro and shows Intro2 in the same
            // update.
            intro2.SetActive(false);

            // The logo starts on "logo 0", the first of the four sprites handed to the fixer.
            GameObject logo = Sprite("Logo", 0, -3, null, "logo 0");
            UnitysShitAnimationFixer fixer = logo.AddComponent<UnitysShitAnimationFixer>();
            fixer.SpriteRenderer = logo.GetComponent<SpriteRenderer>();
            fixer.Sprites = new[] { new Sprite("logo 0"), new Sprite("logo 1"), new Sprite("logo 2"), new Sprite("logo 3") };

            GameObject animation = Make("Intro Animation", 0, 0);
            AnimationEvents events = animation.AddComponent<AnimationEvents>();
            events.Intro = intro;
            events.Intro2 = intro2;
            // The clip drives both the events and the fixer's frame from its own timer.
            IntroClip clip = animation.AddComponent<IntroClip>();
            clip.Events = events;
            clip.Fixer = fixer;

            // The skipper names the same next scene as the clip's last event.
            Make("Skipper", 0, 0).AddComponent<Skipper>().NextLevel = "Main Menu";
        }

        private static void MainMenu()
        {
            Transform canvas = Common(null);
            Pool("Blocks");
            Pool("Particles");
            Pool("Player Tokens");
            TimeControl();

            MenuController menu = Make("Menu", 0, 0).AddComponent<MenuController>();
            // The menu's walls stand at x -10.5 and 10.5, where the Pit puts its walls.
            menu.LeftPitWall = Sprite("Left Wall", -10.5f, 0, null, "wall").transform;
            menu.RightPitWall = Sprite("Right Wall", 10.5f, 0, null, "wall").transform;
            menu.Title = Sprite("Title", 0, 5).transform;
            menu.TitleScales = new Vector2[13];
            // Thirteen scales whose x grows by 2 and whose y is a twentieth of x: index 0 is (6,
            // 0.3) and index 12 is (30, 1.5).
            for (int i = 0; i < menu.TitleScales.Length; i++)
                menu.TitleScales[i] = new Vector2(6 + 2 * i, (6 + 2 * i) / 20f);
            // The menu's block spawn point is 12 units above the centre.
            menu.SpawnPoint = Make("Block Spawn", 0, 12).transform;
            menu.MinInterval = 0.3f;
            menu.MaxInterval = 0.8f;

            GameObject block = Sprite("Menu Block", 0, 0, null, "block");
            MenuBlock menuBlock = block.AddComponent<MenuBlock>();
            menuBlock.MinSpeed = 6f;
            menuBlock.MaxSpeed = 14f;
            menuBlock.Trail = Sprite("Trail", 0, 1, block.transform).transform;
            // The menu block keeps its trail as a child one unit above; the prefab made from it is
            // handed to the menu as BlockPrefab.
            menu.BlockPrefab = Engine.MakePrefab(block).transform;

            menu.CurtainAnimator = Make("Curtain", 0, 0).AddComponent<Animator>();
            // The join and play texts share one spot, and only the join text starts active.
            menu.JoinText = Label("Join Text", 0, -200, canvas, "Press X or (X) to join").gameObject;
            menu.PlayText = Label("Play Text", 0, -200, canvas, "Hold F or (A) to play", false).gameObject;
            menu.PlayBar = Bar("Play Bar", 0, -230, canvas);
            menu.QuitBar = Bar("Quit Bar", 0, -260, canvas);
            menu.WallMoveSound = "Wall Move";
            menu.MenuMusic = "Menu Music";
            menu.PlaySound = "Play";

            PlayerTokenController tokens = Make("Token Controller", 0, 0).AddComponent<PlayerTokenController>();
            // One explosion prefab is shared by all four tokens.
            ParticleSystem explosion = Effect("Token Explosion", 1f);
            tokens.TokenPrefabs = new Transform[4];
            tokens.SpawnPoints = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject token = Make("Player Token " + (i + 1), 0, 0);
                PlayerToken pt = token.AddComponent<PlayerToken>();
                pt.Visual = Make("Visual", 0, 0, token.transform).transform;
                // Each token's sprite is "player N", with N counted from 1, tinted with its slot's
                // colour.
                Sprite("Sprite", 0, 0, pt.Visual, "player " + (i + 1)).GetComponent<SpriteRenderer>().color = visuals[i];
                // The token's block sits 20 units above it and starts hidden.
                pt.Block = Sprite("Block", 0, 20, token.transform);
                pt.Block.SetActive(false);
                pt.Explosion = explosion;
                pt.FlashColor = Color.white;
                pt.JoinSound = "Join";
                pt.UnjoinSound = "Unjoin";
                pt.ExplosionSound = "Explosion";
                tokens.TokenPrefabs[i] = Engine.MakePrefab(token).transform;
                // The token spawns line up on the four slot columns at y -6.
                tokens.SpawnPoints[i] = Make("Token Spawn " + (i + 1), SlotX(i), -6).transform;
            }
            menu.TokenController = tokens;

            PlayButton play = Ui<PlayButton>("Play Button", 0, -150, canvas);
            // The button's Text goes on the button's own object, added after Ui returns it.
            play.text = play.gameObject.AddComponent<Text>();
            play.CanPlay = "PLAY";
            play.CantPlay = "JOIN FIRST";

            Text highscore = Label("Menu Highscore", 0, 250, canvas, "Hi-Score: ");
            // The label's own object carries the MenuHighscore that writes into it.
            highscore.gameObject.AddComponent<MenuHighscore>().Text = highscore;
            Remark(ScoreRemark.ScoreType.Highscore, Label("Highscore Remark", 0, 220, canvas, string.Empty));
        }

        private static void Pit()
        {
            Transform canvas = Common("Pit Music");
            Pool("Blocks");
            Pool("Particles");
            Pool("Other");
            TimeControl();

            // The same two wall transforms go to both PitWalls and PitController, so both work on
            // one pair of walls.
            Transform left = Sprite("Left Wall", -10.5f, 0, null, "wall").transform;
            Transform right = Sprite("Right Wall", 10.5f, 0, null, "wall").transform;
            PitWalls walls = Make("Pit Walls", 0, 0).AddComponent<PitWalls>();
            walls.LeftWall = left;
            walls.RightWall = right;

            PitController pit = Make("Pit", 0, 0).AddComponent<PitController>();
            pit.LeftWall = left;
            pit.RightWall = right;
            pit.Music = "Pit Music";
            pit.PlayerSpawns = new Transform[4];
            pit.PlayerPrefabs = new Player[4];
            // One explosion prefab is shared by every player and every block kind.
            ParticleSystem explosion = Effect("Explosion", 1f);
            for (int i = 0; i < 4; i++)
            {
                pit.PlayerSpawns[i] = Make("Player Spawn " + (i + 1), SlotX(i), -3).transform;
                // Player i uses colour and sprite i and spawns on slot column i, 3 units below the
                // centre.
                pit.PlayerPrefabs[i] = PlayerPrefab(i, explosion);
            }
            GameObject particle = Make("Score Particle", 0, 0);
            // The score particle's label is a child at the particle's own origin.
            particle.AddComponent<ScoreParticle>().Text = Label("Text", 0, 0, particle.transform, string.Empty);
            pit.ScoreParticlePrefab = Engine.MakePrefab(particle).transform;

            // The spawner sits 11 units up; its mask is the blocks layer, the same mask the
            // players and movers use.
            Spawner spawner = Make("Spawner", 0, 11).AddComponent<Spawner>();
            spawner.BlockSpeeds = new Vector2(4f, 10f);
            spawner.Blocks = 1 << BlocksLayer;
            spawner.WaveInterval = new Vector2(15f, 25f);
            // The number after each name is the block's Score: normal 1, fake 2, bomb 3, spike 5,
            // orbit 11 and zigzag 0.
            Transform normal = BlockPrefab<NormalBlock>("Normal Block", 1, explosion);
            Transform bomb = BlockPrefab<BombBlock>("Bomb Block", 3, explosion);
            Transform fake = BlockPrefab<FakeBlock>("Fake Block", 2, explosion);
            Transform orbit = BlockPrefab<OrbitBlock>("Orbit Block", 11, explosion);
            Transform spike = BlockPrefab<SpikeBlock>("Spike Block", 5, explosion);
            Transform zigzag = BlockPrefab<ZigZagBlock>("ZigZag Block", 0, explosion);
            // Tiers rise by score with int.MaxValue last, so every score falls under one. The
            // weights in a tier need not add to 1: the second tier sums to 10 and the third to 9.
            spawner.ScoreBlockProbabilities = new List<Spawner.ScoreBlockProbability>
            {
                Tier(20, normal, 1f),
                Tier(100, normal, 6f, fake, 1f, bomb, 1f, spike, 1f, zigzag, 1f),
                Tier(int.MaxValue, normal, 4f, fake, 1f, bomb, 1f, orbit, 1f, spike, 1f, zigzag, 1f)
            };
            // Same ascending order with int.MaxValue as the last threshold; the ranges narrow from
            // 1.5–2.5 s to 0.5–1.2 s.
            spawner.Intervals = new List<Spawner.ScoreSpawnIntervals>
            {
                new Spawner.ScoreSpawnIntervals { Score = 100, Interval = new Vector2(1.5f, 2.5f) },
                new Spawner.ScoreSpawnIntervals { Score = 500, Interval = new Vector2(1f, 2f) },
                new Spawner.ScoreSpawnIntervals { Score = int.MaxValue, Interval = new Vector2(0.5f, 1.2f) }
            };

            // The floor stays; the base sinks from the line of the floor's first row and crushes it.
            Base ground = Sprite("Base", 0, -5).AddComponent<Base>();
            // Each entry pairs a score threshold with a sink speed, ascending like the spawner's
            // tiers; int.MaxValue is stored here as a float.
            ground.SinkSpeeds = new[] { new Vector2(100, 0.1f), new Vector2(500, 0.15f), new Vector2(int.MaxValue, 0.2f) };
            ground.BlockCountMod = new Vector2(0.5f, 2f);
            // Thirty one-unit solid blocks on the blocks layer, from x -14.5 to 14.5 at y -6, one
            // unit below the base, reaching past the walls at ±10.5.
            for (int i = 0; i < 30; i++)
            {
                GameObject start = Sprite("Starting Block", -14.5f + i, -6, null, "block");
                start.layer = BlocksLayer;
                Box(start, 1f, 1f);
                start.AddComponent<StartingBlock>();
            }

            // The acid sits below the floor, at y -8.
            Acid acid = Sprite("Acid", 0, -8).AddComponent<Acid>();
            acid.RotLimit = new Vector2(-4f, 4f);
            acid.RotInterval = new Vector2(2f, 4f);
            acid.RotSmooth = 1.5f;

            HUD hud = Make("HUD", 0, 0).AddComponent<HUD>();
            hud.CurtainAnimator = Make("Curtain", 0, 0).AddComponent<Animator>();
            // The score and hi-score labels are children of Stuff, so hiding Stuff hides both; the
            // controls and the quit bar hang on the canvas itself.
            hud.Stuff = Ui<RectTransform>("Stuff", 0, 0, canvas).gameObject;
            hud.Score = Label("Score", 0, 300, hud.Stuff.transform, "0");
            hud.Highscore = Label("Hi-Score", 0, 270, hud.Stuff.transform, string.Empty);
            hud.GameControls = Label("Game Controls", 0, -300, canvas, "Esc to pause. Hold G or Backspace to quit.").gameObject;
            hud.QuitBar = Bar("Quit Bar", 0, -320, canvas);
            // The pause panel and the end controls start hidden; the restart bar is a child of the
            // end controls, 20 units below them, so it shows only with them.
            hud.PausePanel = Label("Pause Panel", 0, 0, canvas, "PAUSED", false).gameObject;
            hud.EndGameControls = Label("End Game Controls", 0, -280, canvas, "Hold F or Return to play again.", false).gameObject;
            hud.RestartBar = Bar("Restart Bar", 0, -20, hud.EndGameControls.transform);

            // The end panel starts hidden and carries the EndScreen, whose parts are its children.
            GameObject panel = Ui<Image>("End Panel", 0, 0, canvas, false).gameObject;
            hud.EndPanel = panel;
            EndScreen end = panel.AddComponent<EndScreen>();
            end.ScoreStuff = Ui<RectTransform>("Score Stuff", 0, 0, panel.transform);
            end.Title = Label("Title", 0, 60, end.ScoreStuff, "Score");
            end.Score = Label("Final Score", 0, 20, end.ScoreStuff, "0");
            // The vote group starts hidden. Its three labels share the group's centre, and only
            // the question starts active.
            end.Vote = Ui<RectTransform>("Vote", 0, -80, panel.transform, false);
            end.Question = Label("Question", 0, 0, end.Vote, "Enjoying the game? X yes, C no.").transform;
            end.ThankYou = Label("Thank You", 0, 0, end.Vote, "Thank you!", false).transform;
            end.FuckYou = Label("Fuck You", 0, 0, end.Vote, "Well, fuck you too.", false).transform;
            // The score remark sits on the end panel, below the final score.
            Remark(ScoreRemark.ScoreType.Score, Label("Score Remark", 0, -20, panel.transform, string.Empty));
        }

        private static Spawner.ScoreBlockProbability Tier(int score, params object[] pairs)
        {
            // Pairs alternate a block prefab and a weight: Tier(20, normal, 1f) gives one entry.
            // Weights must be float literals, because unboxing an int as float throws
            // InvalidCastException. An odd count of pairs throws IndexOutOfRangeException at
            // pairs[i + 1].
            Spawner.ScoreBlockProbability tier = new Spawner.ScoreBlockProbability { Score = score, Probabilities = new List<Spawner.BlockProbability>() };
            for (int i = 0; i < pairs.Length; i += 2)
                tier.Probabilities.Add(new Spawner.BlockProbability { Block = (Transform)pairs[i], Probability = (float)pairs[i + 1] });
            return tier;
        }

        /// <summary>
        /// A player: its box sits above its pivot, clear of the floor's crushing line, and its casts
        /// find blocks on the blocks layer.
        /// </summary>
        private static Player PlayerPrefab(int visual, ParticleSystem explosion)
        {
            GameObject go = Make("Player " + (visual + 1), 0, 0);
            go.layer = PlayersLayer;
            // A 0.6 square box lifted 0.35, so its bottom edge sits 0.35 - 0.3 = 0.05 above the
            // pivot.
            Box(go, 0.6f, 0.6f, false, 0.35f);
            Player player = go.AddComponent<Player>();
            player.Anim = go.AddComponent<Animator>();
            // The jump curve stays flat at 1 from start to end.
            player.JumpCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
            // The casts use mask 256; the player's own layer 9 is not in it.
            player.Blocks = 1 << BlocksLayer;
            player.DownCastSize = new Vector2(0.8f, 0.1f);
            player.FrontCastSize = new Vector2(0.1f, 0.8f);
            player.FrontCastDistance = 0.5f;
            player.IdleTime = 2f;
            player.IdleDistance = 0.5f;
            // Same sprite name and tint as the menu token of this slot.
            player.Sprite = Sprite("Sprite", 0, 0, go.transform, "player " + (visual + 1)).GetComponent<SpriteRenderer>();
            player.Sprite.color = visuals[visual];
            player.Trail = Make("Trail", 0, 0, go.transform).AddComponent<TrailRenderer>();
            player.JumpSound = "Jump";
            player.LandingSound = "Landing";
            player.DeathSound = "Death";
            player.ExplosionSound = "Explosion";
            player.ExplosionPrefab = explosion;
            // MakePrefab is called only after every part is attached and set.
            Engine.MakePrefab(go);
            return player;
        }

        /// <summary>A falling block: its Block subclass, a BlockMover, a solid box on the blocks layer and the parts its code reads.</summary>
        private static Transform BlockPrefab<T>(string name, int score, ParticleSystem effect) where T : Block
        {
            // The sprite defaults to the lowered name, e.g. "bomb block".
            GameObject go = Sprite(name, 0, 0);
            go.layer = BlocksLayer;
            // The 1 by 1 solid box comes first; bomb, fake and orbit blocks get a second, 2.2
            // trigger box further down.
            Box(go, 1f, 1f);
            T block = go.AddComponent<T>();
            block.Score = score;
            BlockMover mover = go.AddComponent<BlockMover>();
            mover.Block = block;
            mover.Trail = Sprite("Trail", 0, 1, go.transform).transform;
            mover.TrailSmoothTime = 0.2f;
            // The movers use both masks: blocks 256 and players 512.
            mover.Blocks = 1 << BlocksLayer;
            mover.Players = 1 << PlayersLayer;
            // The warning sprite hangs 1.5 units below the block.
            mover.Warning = Sprite("Warning", 0, -1.5f, go.transform);
            mover.GraceTime = 0.5f;
            mover.Shake = new Vector4(0.3f, 0.3f, 0f, 0.2f);

            // Sound names come from the name's first word: "Bomb Block" gives "Bomb Spawn" and
            // "Bomb Landed", and "ZigZag Block" gives "ZigZag Spawn".
            string type = name.Split(' ')[0];
            Animator anim = go.AddComponent<Animator>();
            // Set by reflection on T, so every T needs public fields named SpawnSound and
            // LandedSound. GetField returns null when one is missing, and SetValue then throws
            // NullReferenceException.
            typeof(T).GetField("SpawnSound").SetValue(block, type + " Spawn");
            typeof(T).GetField("LandedSound").SetValue(block, type + " Landed");
            // Bomb and orbit blocks are the only kinds handed the Animator added above.
            if (block is BombBlock)
            {
                // The cast goes through object because the compiler will not cast a type parameter
                // straight to a class.
                BombBlock bomb = (BombBlock)(object)block;
                bomb.ExplosionSound = "Bomb Explosion";
                bomb.TriggerSound = "Bomb Trigger";
                bomb.FillSprite = Sprite("Fill", 0, 0, go.transform).transform;
                bomb.RangeSprite = Sprite("Range", 0, 0, go.transform).transform;
                bomb.Explosion = effect;
                bomb.ExplosionShake = new Vector4(1f, 1f, 0f, 0.5f);
                bomb.Anim = anim;
                Box(go, 2.2f, 2.2f, true);
            }
            else
            {
                // Every kind other than bomb needs BreakSound and BreakEffect fields; all of them
                // get the shared explosion as the effect.
                typeof(T).GetField("BreakSound").SetValue(block, type + " Break");
                typeof(T).GetField("BreakEffect").SetValue(block, effect);
            }
            if (block is FakeBlock)
            {
                ((FakeBlock)(object)block).Break = Sprite("Crack", 0, 0, go.transform).transform;
                // The fake block gets a crack sprite at its centre and a 2.2 trigger box.
                Box(go, 2.2f, 2.2f, true);
            }
            if (block is OrbitBlock)
            {
                ((OrbitBlock)(object)block).Anim = anim;
                ((OrbitBlock)(object)block).OrbitSpeed = new Vector2(1f, 2f);
                // The orbit block gets orbit speeds from 1 to 2 and a 2.2 trigger box.
                Box(go, 2.2f, 2.2f, true);
            }
            if (block is SpikeBlock)
            {
                // The spikes are a child 0.75 above the block, with their own 0.8 by 0.7 trigger
                // box; SpikeBlockTrigger goes on that child, not on the block.
                GameObject top = Sprite("Spikes", 0, 0.75f, go.transform);
                Box(top, 0.8f, 0.7f, true);
                top.AddComponent<SpikeBlockTrigger>();
                ((SpikeBlock)(object)block).Sprite = go.transform;
            }
            if (block is ZigZagBlock)
            {
                ZigZagBlock zigzag = (ZigZagBlock)(object)block;
                zigzag.Interval = new Vector2(0.4f, 0.8f);
                zigzag.TransitionSpeed = new Vector2(4f, 6f);
                // The zigzag ease is the same linear ramp that the time controller uses.
                zigzag.Ease = Linear();
            }
            // The prefab's transform is what the spawner tiers list.
            return Engine.MakePrefab(go).transform;
        }

        /// <summary>The one short example of the older floor and block pair: three blocks on the floor's line, two above it.</summary>
        private static void Lite()
        {
            // Common is not called, so this scene has no camera, controllers or canvas.
            Sprite("Lite Base", 0, -2).AddComponent<BitPitLite.Base>();
            // Each row is an x and a y.
            float[,] blocks = { { -1.5f, -2 }, { -0.5f, -2 }, { 0.5f, -2 }, { -0.5f, -1 }, { 0.5f, 0 } };
            for (int i = 0; i < blocks.GetLength(0); i++)
            {
                GameObject block = Sprite("Lite Block", blocks[i, 0], blocks[i, 1], null, "block");
                Box(block, 1f, 1f);
                // No layer is set, so these blocks stay on the default layer with solid 1 by 1
                // boxes.
                block.AddComponent<LiteBlock>();
            }
        }
    }

    /// <summary>The Lite floor's caller hands in its blocks: this is the smallest kind of them.</summary>
    public class LiteBlock : BitPitLite.Block
    {
        /// <summary>
        /// An empty override, so contact with this block does nothing of its own.
        /// </summary>
        public override void FirstContact()
        {
        }
    }

    /// <summary>The Intro's animation clip: calls the AnimationEvents methods at set times, as the clip's events would.</summary>
    public class IntroClip : MonoBehaviour
    {
        /// <summary>
        /// Both fields are set by Intro before the first Update.
        /// </summary>
        public AnimationEvents Events;
        public UnitysShitAnimationFixer Fixer;

        /// <summary>
        /// Seconds counted by this clip, and the index of the next event to fire.
        /// </summary>
        private float time;
        private int next;

        private void Update()
        {
            // Time.deltaTime follows the time scale, so slowing time slows the clip.
            time += Time.deltaTime;
            // The logo's frames run from 1.5 s to 2.5 s.
            Fixer.Current = Mathf.Clamp((time - 1.5f) * 4f, 0f, 3.99f);

            // Rebuilt every frame and paired by index with the times below; the two arrays must
            // keep the same length and order.
            Action[] events =
            {
                () => Events.PlaySound("Intro Sting"),
                () => Events.Shake(0.5f),
                () => Events.SetInactive("Intro"),
                () => Events.SetActive("Intro2"),
                () => Events.StopSound("Intro Sting"),
                () => Events.LoadLevel("Main Menu")
            };
            // Ascending times. The two events at 1.5 s fire in the same update, in array order, so
            // Intro is hidden before Intro2 is shown.
            float[] times = { 0f, 0.5f, 1.5f, 1.5f, 3.5f, 4f };
            // One long frame can fire several events, and next only grows, so each fires once. A
            // first update with a delta of 0.6 s fires the sting and the shake.
            while (next < times.Length && time >= times[next])
                events[next++]();
        }
    }
}
