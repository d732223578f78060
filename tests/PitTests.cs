/*
 * Runs the Pit scene with timed key and pad commands to check players, spawning, each block kind,
 * the sinking base, scoring, the end screen and pausing. QuietPit and Drop work as a pair:
 * QuietPit stills the pit, then Drop places chosen blocks at exact positions. The keyboard player
 * starts at x -4.5, standing at about y -5, and many tests aim blocks at or beside it. Tests that
 * need saved state pass a prefs file and read it back after the game.
 */
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using PathologicalGames;
using UnityEngine;
using Xunit;

namespace WelneDor.BitPit.Tests
{
    /// <summary>The Pit scene. A quiet pit spawns, sinks and scores nothing by itself, so a test places its own blocks.</summary>
    public class PitTests
    {
        public static Game QuietPit(string prefs = null)
        {
            Game game = new Game("Pit", prefs);
            // A StartTime and ScoreStart of 1000 seconds lie far beyond any test's length, and an
            // empty SinkSpeeds array leaves the base still.
            Spawner.Instance.StartTime = 1000f;
            Base.Instance.SinkSpeeds = new Vector2[0];
            PitController.Instance.ScoreStart = 1000f;
            // The returned game has already run 0.5 seconds of the scene.
            return game.Do("wait 0.5");
        }

        /// <summary>Spawns a block from the spawner's own prefabs into the blocks pool, as the spawner does.</summary>
        public static T Drop<T>(float x, float y) where T : Block
        {
            // Takes the earliest probability entry whose prefab carries T, so every call for a
            // type uses the same prefab. A type with no such prefab makes First throw.
            Transform prefab = Spawner.Instance.ScoreBlockProbabilities.SelectMany(t => t.Probabilities).Select(p => p.Block).First(b => b.GetComponent<T>() != null);
            Transform block = PoolManager.Pools["Blocks"].Spawn(prefab, new Vector2(x, y), Quaternion.identity);
            // A fixed Speed of 10 keeps fall times in the tests the same, whatever speed the
            // spawner would set.
            block.GetComponent<BlockMover>().Speed = 10f;
            Spawner.Instance.SpawnedBlocks.Add(block.GetComponent<Block>());
            return block.GetComponent<T>();
        }

        /// <summary>
        /// FirstOrDefault gives null once the only player has died, which the NotNull and Empty
        /// checks rely on.
        /// </summary>
        private static Player Player { get { return PitController.Instance.Players.FirstOrDefault(); } }

        [Fact]
        public void ThePitAloneMakesOneKeyboardPlayerAndPlaysMusicWhileInputWaits()
        {
            // Escape at one second does not pause while input is still waiting, but at three
            // seconds it does.
            using (Game game = new Game("Pit").Do("wait 1", "press Escape"))
            {
                Player player = Assert.Single(PitController.Instance.Players);
                Assert.Equal("Player 1", player.name);
                // The single keyboard player, named Player 1, starts at slot 0's x of -4.5.
                Assert.Equal(-4.5f, player.X);
                Assert.InRange(player.Y, -5.2f, -5f);
                Assert.True(MasterAudio.Played.Contains("Pit Music") || MasterAudio.Played.Contains("Gag Music"));
                Assert.False(TimeController.Instance.Paused);
                game.Do("wait 2", "press Escape");
                Assert.True(TimeController.Instance.Paused);
            }
        }

        [Fact]
        public void KeysMoveAndJumpThePlayerWhomABlockInFrontStops()
        {
            using (Game game = QuietPit())
            {
                // Holding D for 0.5 seconds carries the player from -4.5 to 0.5. A 0.2-second jump
                // reaches -3 before the player lands back on -5.
                game.Do("down D", "wait 0.5", "up D");
                Assert.Equal(0.5f, Player.X, 1);
                game.Do("down Space", "wait 0.2");
                Assert.Equal(-3f, Player.Y, 1);
                game.Do("up Space", "wait 0.5");
                Assert.Equal(-5f, Player.Y);

                // The block at 2.5 lands on the floor, so pushing right stops the player between 1
                // and 1.6. A jump while still pressing right then lands on top of the block at -4.
                Drop<NormalBlock>(2.5f, -3f);
                game.Do("wait 1", "down RightArrow", "wait 1");
                Assert.InRange(Player.X, 1f, 1.6f);
                game.Do("down UpArrow", "wait 0.15", "up RightArrow", "wait 0.1", "up UpArrow", "wait 0.5");
                Assert.Equal(-4f, Player.Y);
            }
        }

        [Fact]
        public void APadPlayerJoinedOnTheMenuMovesWithItsPad()
        {
            using (Game game = new Game("Main Menu"))
            {
                // The pad joins with Action3, and holding Action1 for 3.1 seconds starts the game.
                // Another 3.6 seconds reach the Pit.
                game.Do("wait 3.1", "pad 1 down Action3", "wait 0.1", "pad 1 up Action3", "pad 1 down Action1", "wait 3.1", "pad 1 up Action1", "wait 3.6");
                Assert.Equal("Pit", Engine.ActiveScene);
                Spawner.Instance.StartTime = 1000f;
                JoinedPlayer joined = Assert.Single(MasterController.JoinedPlayers);
                Assert.Equal(-4.5f + 3 * joined.Slot, Player.X);
                Assert.Equal("Player " + (joined.Visual + 1), Player.name);
                float x = Player.X;
                // Keyboard keys do not move a pad player, while one DPadRight tap moves it one
                // unit.
                game.Do("down D", "wait 0.3", "up D");
                Assert.Equal(x, Player.X);
                game.Do("pad 1 down DPadRight", "wait 0.1", "pad 1 up DPadRight");
                Assert.Equal(x + 1f, Player.X, 1);
                // Unplugging the pad in the middle of a game removes both the Pit player and the
                // joined player.
                game.Do("pad 1 down DPadRight", "wait 1.6", "unplug 1", "wait 0.1");
                Assert.Empty(PitController.Instance.Players);
                Assert.Empty(MasterController.JoinedPlayers);
            }
        }

        [Fact]
        public void AfterItsStartTimeTheSpawnerDropsSingleBlocksThenAWaveSweepsTheColumns()
        {
            using (Game game = new Game("Pit"))
            {
                // Both wave interval values are set to 4, and the base is kept still, so only the
                // spawner drives what is counted.
                Spawner.Instance.WaveInterval = new Vector2(4f, 4f);
                Base.Instance.SinkSpeeds = new Vector2[0];
                // Nothing spawns in the first 2.9 seconds. By 6.9 seconds, two or three single
                // blocks have come.
                game.Do("wait 2.9");
                Assert.Empty(Spawner.Instance.SpawnedBlocks);
                game.Do("wait 4");
                Assert.InRange(Spawner.Instance.SpawnedBlocks.Count, 2, 3);
                game.Do("wait 5.2");
                // A single block may kill the player, and the slow motion slows the wave.
                float[] xs = Spawner.Instance.SpawnedBlocks.Select(b => b.X).ToArray();
                // The wave starts at the last block spawned in an outer column at ±9.5. Each later
                // block steps one unit toward the other side, so a wave from 9.5 runs 9.5, 8.5,
                // 7.5 and onward.
                float[] wave = xs.Skip(System.Array.FindLastIndex(xs, x => Mathf.Abs(x) == 9.5f)).ToArray();
                Assert.InRange(wave.Length, 4, 6);
                Assert.All(Enumerable.Range(1, wave.Length - 1), i => Assert.Equal(-Mathf.Sign(wave[0]), wave[i] - wave[i - 1]));
                Assert.All(Spawner.Instance.SpawnedBlocks, b => Assert.IsType<NormalBlock>(b));
                // The last block of the wave falls at a speed above 4.
                Assert.True(Spawner.Instance.SpawnedBlocks.Last().GetComponent<BlockMover>().Speed > 4f);
            }
            using (Game game = new Game("Pit"))
            {
                // The starting row fills every column to a limit of one, so no single block has room.
                Spawner.Instance.ColumnLimit = 1;
                Spawner.Instance.WaveInterval = new Vector2(100f, 100f);
                Base.Instance.SinkSpeeds = new Vector2[0];
                game.Do("wait 5");
                Assert.Empty(Spawner.Instance.SpawnedBlocks);
            }
        }

        [Fact]
        public void ABlockWaitsOutItsGraceLandsOnTheGridFallsAgainWithoutSupportAndDiesAtAWall()
        {
            using (Game game = QuietPit())
            {
                // The block waits at height 2 with its Warning shown, then falls to the floor at
                // -5. On landing the warning is hidden and Normal Landed plays.
                Block bottom = Drop<NormalBlock>(0.5f, 2f);
                GameObject warning = bottom.transform.Find("Warning").gameObject;
                game.Do("wait 0.4");
                Assert.Equal(2f, bottom.Y);
                Assert.True(warning.activeSelf);
                game.Do("wait 1.5");
                Assert.Equal(-5f, bottom.Y);
                Assert.False(warning.activeSelf);
                Assert.Contains("Normal Landed", MasterAudio.Played);

                // A second block stacks at -4 on the first. Kill(null) on the lower block leaves
                // it without support, so it falls to -5.
                Block top = Drop<NormalBlock>(0.5f, 0f);
                game.Do("wait 1.5");
                Assert.Equal(-4f, top.Y);
                bottom.Kill(null);
                game.Do("wait 0.5");
                Assert.Equal(-5f, top.Y);

                // At x 10.5 the block is past the wall and is gone within 0.6 seconds.
                Block outside = Drop<NormalBlock>(10.5f, 0f);
                game.Do("wait 0.6");
                Assert.False(outside.gameObject.activeSelf);
            }
        }

        [Fact]
        public void AFallingBlockKillsThePlayerAndTheGameEnds()
        {
            using (Game game = QuietPit())
            {
                // A block dropped from 0 onto the player's column at -4.5 kills the player within
                // 1.2 seconds.
                Drop<NormalBlock>(-4.5f, 0f);
                game.Do("wait 1.2");
                Assert.Empty(PitController.Instance.Players);
                Assert.Contains("Explosion", Engine.Objects.Where(o => o.activeSelf).Select(o => o.name));
                Assert.Contains("Death", MasterAudio.Played);
                // Death slows time to 0.05, and 2.5 seconds later it is back at 1.
                Assert.Equal(0.05f, Time.timeScale, 2);
                Assert.True(Game.One("End Panel").activeSelf);
                Assert.False(Game.One("Stuff").activeSelf);
                // The analytics line and the prefs file both record this as the first game played.
                Assert.Contains("analytics: End Score=0, Highscore=0, Pit Width=20, Player Count=1, Games Played=1", game.Output.ToString());
                Assert.Contains("Games Played\t1", File.ReadAllText(game.PrefsFile));
                game.Do("wait 2.5");
                Assert.Equal(1f, Time.timeScale);
            }
        }

        [Fact]
        public void ANormalBlockBreaksWithItsEffectAndScore()
        {
            using (Game game = QuietPit())
            {
                // Killing the block directly scores 1, hides it and places an Explosion at its x
                // of 0.5.
                Block block = Drop<NormalBlock>(0.5f, -3f);
                game.Do("wait 1");
                block.Kill(null);
                game.Do("wait 0.1");
                Assert.Equal(1, MasterController.Score);
                Assert.Contains("Normal Break", MasterAudio.Played);
                Assert.False(block.gameObject.activeSelf);
                Assert.Contains(Engine.Objects, o => o.activeSelf && o.name == "Explosion" && o.transform.position.x == 0.5f);
            }
        }

        [Fact]
        public void ABombTouchedByAPlayerBlinksFasterAndClearsItsRangeWithABonus()
        {
            using (Game game = QuietPit())
            {
                // The bomb at -3.5 sits beside the player at -4.5. The near block at -2.5 lies in
                // the bomb's range and the far one at -1.5 does not, and the player is caught as
                // well.
                Block near = Drop<NormalBlock>(-2.5f, -3f);
                Block far = Drop<NormalBlock>(-1.5f, -3f);
                BombBlock bomb = Drop<BombBlock>(-3.5f, -3f);
                game.Do("wait 1.5");
                Assert.Contains("Bomb Trigger", MasterAudio.Played);
                // The bomb's Speed is read from its animator parameters, and a value above 1.5
                // shows the faster blink once triggered.
                Assert.True((float)bomb.Anim.Parameters["Speed"] > 1.5f);
                game.Do("wait 3");
                Assert.False(bomb.gameObject.activeSelf);
                Assert.False(near.gameObject.activeSelf);
                Assert.True(far.gameObject.activeSelf);
                Assert.Empty(PitController.Instance.Players);
                Assert.Equal(27, Engine.Objects.Count(o => o.GetComponent<StartingBlock>() != null));
                // The bomb's 3, the caught block's 1, then 3 more with 5 for each of the four blocks caught.
                Assert.Equal(27, MasterController.Score);
            }
        }

        [Fact]
        public void AFakeBlockBreaksWhenItComesWithinOneUnitOfABlock()
        {
            using (Game game = QuietPit())
            {
                // Dropped at 3, the fake block is still there at 0.8 seconds and has broken by
                // 1.8, scoring 2.
                FakeBlock fake = Drop<FakeBlock>(0.5f, 3f);
                game.Do("wait 0.8");
                Assert.True(fake.gameObject.activeSelf);
                game.Do("wait 1");
                Assert.False(fake.gameObject.activeSelf);
                Assert.Contains("Fake Break", MasterAudio.Played);
                Assert.Equal(2, MasterController.Score);
            }
        }

        [Fact]
        public void AnOrbitBlockKillsAPlayerWhoTouchesItOnlyOnceItHasLanded()
        {
            using (Game game = QuietPit())
            {
                // The orbit block at -5.5 falls beside the player without killing it. After it
                // lands, a step right and then back left into it does kill.
                Drop<OrbitBlock>(-5.5f, -3f);
                game.Do("wait 1.5");
                Assert.NotNull(Player);
                game.Do("down D", "wait 0.3", "up D", "down A", "wait 0.5", "up A", "wait 0.1");
                Assert.Empty(PitController.Instance.Players);
            }
        }

        [Fact]
        public void ASpikeBlockKillsAPlayerOnItsTopButNotAtItsSide()
        {
            using (Game game = QuietPit())
            {
                // Walking into the spike's side for a second leaves the player alive, while
                // jumping onto its top kills.
                Drop<SpikeBlock>(-2.5f, -3f);
                game.Do("wait 1.5", "down D", "wait 1");
                Assert.NotNull(Player);
                game.Do("down W", "wait 0.3", "up W", "wait 0.5");
                Assert.Empty(PitController.Instance.Players);
            }
        }

        [Fact]
        public void TheSinkingFloorCrushesTheRowOnItsLineQuietlyForScore()
        {
            using (Game game = QuietPit())
            {
                Block lower = Drop<NormalBlock>(0.5f, -3f);
                Block upper = Drop<NormalBlock>(0.5f, -1f);
                game.Do("wait 1.5");
                // One sink speed entry is enough to start the base moving.
                Base.Instance.SinkSpeeds = new[] { new Vector2(int.MaxValue, 1f) };
                game.Do("wait 0.5");
                // Two blocks in a pit of 20 columns with room for 4 each: 2/80 of the way from 0.5 to 2.
                Assert.Equal(0.5375f, Base.Instance.BlocksMod, 4);
                // Half a second into sinking, the base is between -5.9 and -5.1.
                Assert.InRange(Game.One("Base").transform.position.y, -5.9f, -5.1f);
                game.Do("wait 1");
                // The base crushes the lower block on its line for 1 point, without the Normal
                // Break sound. The upper block falls to -5, and the player survives.
                Assert.False(lower.gameObject.activeSelf);
                Assert.Equal(-5f, upper.Y);
                Assert.Equal(1, MasterController.Score);
                Assert.DoesNotContain("Normal Break", MasterAudio.Played);
                Assert.Equal(30, Engine.Objects.Count(o => o.GetComponent<StartingBlock>() != null));
                Assert.NotNull(Player);
            }
        }

        [Fact]
        public void TheAcidTiltsAndKillsAPlayerWhoFallsToItAndTheWallsKillOneBeyondThem()
        {
            using (Game game = QuietPit())
            {
                // Destroying the floor blocks at the player's x leaves nothing underfoot, so the
                // player falls to the acid, which is tilted.
                foreach (GameObject floor in Engine.Objects.Where(o => o.GetComponent<StartingBlock>() != null && o.transform.position.x == -4.5f))
                    Object.Destroy(floor);
                game.Do("wait 2");
                Assert.Empty(PitController.Instance.Players);
                Assert.NotEqual(0f, Game.One("Acid").transform.eulerAngles.z);
            }
            using (Game game = QuietPit())
            {
                // Holding A for 0.5 seconds keeps the player inside the left wall. Another 0.2
                // seconds carry it past the wall and kill it.
                game.Do("down A", "wait 0.5");
                Assert.NotNull(Player);
                game.Do("wait 0.2", "up A");
                Assert.Empty(PitController.Instance.Players);
            }
        }

        [Fact]
        public void EachSecondScoresItsDigitsAndKillsScoreTimesThemWithAParticleAndASavedHighScore()
        {
            using (Game game = new Game("Pit"))
            {
                Spawner.Instance.StartTime = 1000f;
                // With blocks held off, the first second's point lands at about 3 seconds, shown
                // by a +1 particle.
                game.Do("wait 3.02");
                Assert.Equal(1, MasterController.Score);
                Transform particle = Assert.Single(Engine.Objects, o => o.activeSelf && o.GetComponent<ScoreParticle>() != null).transform;
                Assert.Equal("+1", particle.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
                // Each second scores the count of its digits. Seconds 1 to 9 add one each and
                // seconds 10 and 11 add two each, giving 9 + 2 * 2 = 13.
                game.Do("wait 10.2");
                Assert.InRange(Engine.Objects.Count(o => o.GetComponent<ScoreParticle>() != null), 1, 2);
                Assert.Equal(11, PitController.Instance.SecondsPassed);
                Assert.Equal(9 + 2 * 2, MasterController.Score);
                // Killing an orbit block at second 11 adds 22, making 35, which the Score text,
                // the Hi-Score text and the prefs file all show.
                Block orbit = Drop<OrbitBlock>(0.5f, -3f);
                orbit.Kill(null);
                game.Do("wait 0.1");
                Assert.Equal(13 + 22, MasterController.Score);
                Assert.Equal("35", Game.Text("Score"));
                Assert.Equal("Hi-Score: 35", Game.Text("Hi-Score"));
                Assert.Contains("Highscore\t35", File.ReadAllText(game.PrefsFile));
            }
        }

        [Fact]
        public void TheEndScreenShowsTheScoreItsRemarkAndFromTheThirdGameAVoteTakenOnce()
        {
            using TempFile temp = new TempFile();
            string prefs = temp.Path;
            // The save already counts one game with a high score of 5. This run is therefore the
            // second game, and the next one the third.
            File.WriteAllText(prefs, "V2 Ran\t1\nHighscore\t5\nGames Played\t1\n");
            using (Game game = QuietPit(prefs))
            {
                Drop<NormalBlock>(-4.5f, 0f);
                // A score of 0 gives the Did you even try? remark, and there is no vote before the
                // third game.
                game.Do("wait 3", "press X", "wait 0.1");
                Assert.Equal("Score", Game.Text("Title"));
                Assert.Equal("0", Game.Text("Final Score"));
                Assert.Equal("Did you even try?", Game.Text("Score Remark"));
                Assert.False(Game.One("Vote").activeSelf);
                Assert.DoesNotContain("Voted", File.ReadAllText(prefs));
            }
            using (Game game = QuietPit(prefs))
            {
                Drop<NormalBlock>(-4.5f, 0f);
                // A score of 7 beats the saved 5, so the title reads New Hi-Score!, and
                // GamesPlayed reaching 3 shows the vote.
                MasterController.Score = 7;
                game.Do("wait 1.5");
                Assert.Equal("New Hi-Score!", Game.Text("Title"));
                Assert.Equal(3, MasterController.GamesPlayed);
                Assert.True(Game.One("Vote").activeSelf);
                Assert.True(Game.One("Question").activeInHierarchy);
                // X answers the vote and the later C is ignored. That leaves one Vote analytics
                // line, with Answer True, and Voted saved to the prefs.
                game.Do("wait 1.5", "press X", "wait 0.1", "press C", "wait 0.1");
                Assert.True(Game.One("Thank You").activeInHierarchy);
                Assert.False(Game.One("Question").activeInHierarchy);
                Assert.Single(game.Output.ToString().Split('\n').Where(l => l.StartsWith("analytics: Vote")), "analytics: Vote Answer=True");
                Assert.Contains("Voted\t1", File.ReadAllText(prefs));
            }
        }

        [Fact]
        public void EscapePausesUntilTheGameIsOverCancelLeavesAndSubmitRestartsAfterTheEnd()
        {
            using (Game game = QuietPit().Do("wait 2.6"))
            {
                // Escape stops time and shows the pause panel, and a second Escape resumes.
                game.Do("press Escape");
                Assert.Equal(0f, Time.timeScale);
                Assert.True(Game.One("Pause Panel").activeSelf);
                game.Do("press Escape", "wait 0.1");
                Assert.Equal(1f, Time.timeScale);
                // Holding Backspace while paused leaves for the menu and sets the time scale back
                // to 1.
                game.Do("press Escape", "down Backspace", "wait 2.1", "up Backspace", "wait 0.6");
                Assert.Equal("Main Menu", Engine.ActiveScene);
                Assert.Equal(1f, Time.timeScale);
            }
            using (Game game = QuietPit().Do("wait 2.6"))
            {
                Drop<NormalBlock>(-4.5f, 0f);
                // Once the player is dead, Escape no longer pauses.
                game.Do("wait 3", "press Escape");
                Assert.False(TimeController.Instance.Paused);
                // Return must be held longer than 0.9 seconds. At 1.1 seconds the Pit restarts, so
                // scene time resets, one fresh player appears and GamesPlayed is still 1.
                game.Do("down Return", "wait 0.9");
                Assert.True(Engine.SceneTime > 6f);
                game.Do("wait 0.2", "up Return");
                Assert.InRange(Engine.SceneTime, 0f, 0.2f);
                Assert.Single(PitController.Instance.Players);
                Assert.Equal(1, MasterController.GamesPlayed);
            }
        }
    }
}
