/*
 * Exercises the intro, main menu, options, help panel and camera by stepping a Game with timed key
 * and pad commands. Each test then reads scene objects, MasterController's joined players,
 * MasterAudio's played list or a prefs file. Many menu tests first wait about 3 seconds, because
 * the keyboard test shows that a press at one second joins nobody. Tests that need saved state
 * pass a TempFile path as the prefs file. They then start a second Game on that path to see what
 * the first one wrote.
 */
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace WelneDor.BitPit.Tests
{
    public class IntroTests
    {
        [Fact]
        public void ClipPlaysItsEventsThenLoadsTheMenu()
        {
            using (Game game = new Game("Intro"))
            {
                // At 2.2 seconds the clip has switched from Intro to Intro2 and changed the logo
                // sprite. The scene stays Intro until two more seconds have passed.
                game.Do("wait 2.2");
                Assert.False(Game.One("Intro").activeSelf);
                Assert.True(Game.One("Intro2").activeSelf);
                Assert.Equal("logo 2", Game.One("Logo").GetComponent<SpriteRenderer>().sprite.name);
                Assert.Contains("Intro Sting", MasterAudio.Played);
                // The check accepts either track name, so it holds whichever of the two was
                // played.
                Assert.True(MasterAudio.Played.Contains("Menu Music") || MasterAudio.Played.Contains("Gag Music"));
                Assert.Equal("Intro", Engine.ActiveScene);
                game.Do("wait 2");
                Assert.Equal("Main Menu", Engine.ActiveScene);
            }
        }

        [Fact]
        public void SpaceOrAPadButtonSkipsToTheMenu()
        {
            // Each using block starts a fresh intro, so the keyboard skip and the pad skip are
            // checked apart. The pad case waits 0.1 seconds after the press before the scene is
            // read.
            using (new Game("Intro").Do("wait 0.2", "press Space"))
                Assert.Equal("Main Menu", Engine.ActiveScene);
            using (new Game("Intro").Do("wait 0.2", "pad 1 down Action2", "wait 0.1"))
                Assert.Equal("Main Menu", Engine.ActiveScene);
        }
    }

    public class MenuTests
    {
        private static GameObject[] Tokens()
        {
            // Counts only tokens active in the hierarchy. A token therefore drops out of the
            // result only once its own object is deactivated, not when just its Visual child is
            // hidden.
            return Engine.Objects.Where(go => go.activeInHierarchy && go.GetComponent<PlayerToken>() != null).ToArray();
        }

        [Fact]
        public void KeyboardJoinsOnceAfterTheInputDelayAndUnjoinsWithAnExplosion()
        {
            using (Game game = new Game("Main Menu"))
            {
                // A press one second into the menu is ignored, so nobody has joined yet.
                game.Do("wait 1", "press X", "wait 0.1");
                Assert.Empty(MasterController.JoinedPlayers);

                // The second X, 0.1 seconds after the join, must not add another keyboard player.
                game.Do("wait 2", "press X", "wait 0.1", "press X", "wait 0.1");
                JoinedPlayer player = Assert.Single(MasterController.JoinedPlayers);
                Assert.Null(player.Controls.Device);
                GameObject token = Assert.Single(Tokens());
                // Tokens sit three units apart starting at -4.5, so slot 0 is at -4.5 and slot 2
                // at 1.5.
                Assert.Equal(-4.5f + 3 * player.Slot, token.transform.position.x);
                // Sprite names are one-based while Visual is zero-based, so Visual 0 shows the
                // sprite named player 1.
                Assert.Equal("player " + (player.Visual + 1), token.transform.Find("Visual").Find("Sprite").GetComponent<SpriteRenderer>().sprite.name);

                game.Do("press C", "wait 0.5");
                Assert.Empty(MasterController.JoinedPlayers);
                // Unjoining clears the player's slot in JoinedPlayersArray as well as removing it
                // from the list.
                Assert.Null(MasterController.JoinedPlayersArray[player.Slot]);
                Assert.False(token.transform.Find("Visual").gameObject.activeSelf);
                Assert.Contains("Explosion", MasterAudio.Played);
                // The token stays in the scene while its Visual is hidden. It is gone within two
                // more seconds.
                game.Do("wait 2");
                Assert.Empty(Tokens());
            }
        }

        [Fact]
        public void PadJoinsFlashesAndVibratesWhileJoinIsHeldAndUnpluggingUnjoins()
        {
            using (Game game = new Game("Main Menu"))
            {
                // The pad joins on Action3 and X then adds the keyboard. The pad player is
                // therefore first in JoinedPlayers and bound to the first InControl device.
                game.Do("wait 3.1", "pad 2 down Action3", "wait 0.1", "pad 2 up Action3", "wait 0.1", "press X", "wait 0.1");
                Assert.Equal(2, MasterController.JoinedPlayers.Count);
                JoinedPlayer pad = MasterController.JoinedPlayers[0];
                Assert.Same(InputManager.Devices[0], pad.Controls.Device);

                game.Do("pad 2 down Action3", "wait 0.1");
                // While Action3 is held down again, the joined pad's vibration is full. Releasing
                // it drops the vibration to zero.
                Assert.Equal(1f, pad.Controls.Device.Vibration);
                SpriteRenderer sprite = Tokens().Select(t => t.GetComponent<PlayerToken>()).Single(t => t.Player == pad).Visual.Find("Sprite").GetComponent<SpriteRenderer>();
                // Six samples 0.05 seconds apart span 0.3 seconds of the flashing, enough to see
                // the sprite both white and not white.
                Color[] seen = Enumerable.Range(0, 6).Select(i => { game.Do("wait 0.05"); return sprite.color; }).ToArray();
                Assert.Contains(Color.white, seen);
                Assert.Contains(seen, c => c != Color.white);
                game.Do("pad 2 up Action3", "wait 0.1");
                Assert.Equal(0f, pad.Controls.Device.Vibration);
                // After release the sprite rests on a colour other than white.
                Assert.NotEqual(Color.white, sprite.color);

                // Unplugging unjoins only the pad player, leaving the keyboard player with no
                // Device. After two seconds a single token is left.
                game.Do("unplug 2", "wait 0.5");
                JoinedPlayer keyboard = Assert.Single(MasterController.JoinedPlayers);
                Assert.Null(keyboard.Controls.Device);
                game.Do("wait 2");
                Assert.Single(Tokens());
            }
        }

        [Fact]
        public void PlayAndJoinTextsFollowTheJoinedPlayers()
        {
            using (Game game = new Game("Main Menu"))
            {
                game.Do("wait 3.1");
                // With nobody joined, the play button reads JOIN FIRST and Play Text is hidden.
                // One join swaps both and scales the button to 1.2.
                Assert.Equal("JOIN FIRST", Game.Text("Play Button"));
                Assert.False(Game.One("Play Text").activeSelf);
                game.Do("press X", "wait 0.1");
                Assert.Equal("PLAY", Game.Text("Play Button"));
                Assert.Equal(1.2f, Game.One("Play Button").transform.localScale.x);
                Assert.True(Game.One("Play Text").activeSelf);
                Assert.False(Game.One("Join Text").activeSelf);
                // Unjoining the last player restores the join-first state.
                game.Do("press C", "wait 0.1");
                Assert.Equal("JOIN FIRST", Game.Text("Play Button"));
                Assert.True(Game.One("Join Text").activeSelf);
            }
        }

        [Fact]
        public void QAndENarrowAndWidenThePitWithinItsLimitsAndTheWidthCarriesIntoThePit()
        {
            using (Game game = new Game("Main Menu"))
            {
                // One Q puts the walls at ±9.5, shrinks the Title to 0.9 scale, plays Wall Move
                // and moves the camera off z -10.
                game.Do("wait 3.1", "press Q", "wait 0.1");
                Assert.Equal(9.5f, Game.One("Right Wall").transform.position.x);
                Assert.Equal(-9.5f, Game.One("Left Wall").transform.position.x);
                Assert.Equal(0.9f, Game.One("Title").transform.localScale.x, 3);
                Assert.Contains("Wall Move", MasterAudio.Played);
                Assert.NotEqual(-10f, Game.One("Main Camera").transform.position.z);

                // Twelve presses each way run into the limits. The right wall stops at 15.5, and
                // PitHalfWidth stops at 6 with the left wall at -6.5, half a unit outside the half
                // width.
                for (int i = 0; i < 12; i++)
                    game.Do("press E", "wait 0.05");
                Assert.Equal(15.5f, Game.One("Right Wall").transform.position.x);
                for (int i = 0; i < 12; i++)
                    game.Do("press Q", "wait 0.05");
                Assert.Equal(6, MasterController.PitHalfWidth);
                Assert.Equal(-6.5f, Game.One("Left Wall").transform.position.x);
                // Four players join, the keyboard and three pads, and every token must fit within
                // ±6 of the narrowed pit.
                game.Do("press X", "pad 1 down Action3", "wait 0.1", "pad 2 down Action3", "wait 0.1", "pad 3 down Action3", "wait 0.1");
                Assert.Equal(4, Tokens().Length);
                Assert.All(Tokens(), t => Assert.InRange(t.transform.position.x, -6f, 6f));

                // Loading the Pit in the same game keeps MasterController's width and players. The
                // Pit's right wall therefore matches the menu's 6.5, and all four players appear.
                UnityEngine.SceneManagement.SceneManager.LoadScene("Pit");
                game.Do("wait 0.1");
                Assert.Equal(6.5f, Game.One("Right Wall").transform.position.x);
                Assert.Equal(4, PitController.Instance.Players.Count);
            }
        }

        [Fact]
        public void MenuBlocksFallInColumnsWithoutATokenAndGoBackToThePoolBelowTheScreen()
        {
            using (Game game = new Game("Main Menu"))
            {
                game.Do("wait 3.1", "press X", "wait 0.1");
                // The first MenuBlock is kept before the seven-second wait, so the last check can
                // see whether it went back to the pool.
                GameObject first = Engine.Objects.First(go => go.GetComponent<MenuBlock>() != null);
                game.Do("wait 7");
                float token = Assert.Single(Tokens()).transform.position.x;
                GameObject[] blocks = Engine.Objects.Where(go => go.activeSelf && go.GetComponent<MenuBlock>() != null).ToArray();
                Assert.True(blocks.Length > 2);
                // Apart from the kept block, no active block shares the token's column. The x % 1
                // check uses Abs because C# % keeps the sign of a negative x, so -2.5 % 1 is -0.5.
                Assert.All(blocks.Where(b => b != first), b => Assert.NotEqual(token, b.transform.position.x));
                Assert.All(blocks, b => Assert.Equal(0.5f, Mathf.Abs(b.transform.position.x % 1f)));
                // Falling at 6 units a second or more from 12, it would be below -25 by now but for the pool.
                Assert.True(!first.activeSelf || first.transform.position.y >= -25f);
            }
        }

        [Fact]
        public void HoldingSubmitWithAPlayerGoesToThePitAndHoldingCancelQuits()
        {
            using (Game game = new Game("Main Menu"))
            {
                // Holding Return with nobody joined leaves the Play Bar empty. After X joins, the
                // same 3.1-second hold plays Play and sets the curtain's Fade Out parameter.
                game.Do("wait 3.1", "down Return", "wait 3.1");
                Assert.Equal(0f, Game.One("Play Bar").GetComponent<Image>().fillAmount);
                game.Do("up Return", "press X", "down Return", "wait 3.1", "up Return");
                Assert.Contains("Play", MasterAudio.Played);
                Assert.True(Game.One("Curtain").GetComponent<Animator>().Parameters.ContainsKey("Fade Out"));
                // The scene change waits on the curtain: it is still Main Menu after 3 seconds and
                // Pit by 3.6.
                game.Do("wait 3");
                Assert.Equal("Main Menu", Engine.ActiveScene);
                game.Do("wait 0.6");
                Assert.Equal("Pit", Engine.ActiveScene);
            }
            using (Game game = new Game("Main Menu"))
            {
                // Holding Backspace for 1.9 seconds does not yet quit, but 0.7 more does. The
                // session step then returns false along with the quit request.
                game.Do("wait 3.1", "down Backspace", "wait 1.9");
                Assert.False(Engine.QuitRequested);
                Assert.False(game.Session.Do("wait 0.7"));
                Assert.True(Engine.QuitRequested);
            }
        }

        [Fact]
        public void MenuShowsTheSavedHighScoreWithItsRemarkAndAnOldSaveIsWiped()
        {
            using TempFile temp = new TempFile();
            string prefs = temp.Path;
            // The prefs file holds tab-separated key and value lines. With V2 Ran present, the
            // saved high score of 120 and its remark are shown.
            File.WriteAllText(prefs, "V2 Ran\t1\nHighscore\t120\n");
            using (new Game("Main Menu", prefs).Do("wait 0.2"))
            {
                Assert.Equal("Hi-Score: 120", Game.Text("Menu Highscore"));
                Assert.Equal("The pit fears you.", Game.Text("Highscore Remark"));
            }
            // Without the V2 Ran key the save counts as old and is wiped, so the high score shown
            // drops to 0.
            File.WriteAllText(prefs, "Highscore\t120\n");
            using (new Game("Main Menu", prefs).Do("wait 0.2"))
                Assert.Equal("Hi-Score: 0", Game.Text("Menu Highscore"));
        }
    }

    public class OptionsTests
    {
        [Fact]
        public void NumberKeysChangeTheOptionsWhichAreSavedAndLoadedAtTheNextStart()
        {
            using TempFile temp = new TempFile();
            string prefs = temp.Path;
            using (Game game = new Game("Main Menu", prefs))
            {
                // These presses set several options at once. The checks below read the resulting
                // Sfx volume, resolution, full screen, vsync and Glow state, rather than tying
                // each key to one option.
                game.Do("press Alpha1", "press Alpha1", "press Alpha4", "press Alpha5", "press Alpha7", "press Alpha8", "press Alpha8", "press Alpha9", "wait 0.1");
                Assert.Equal(0.8f, MasterAudio.BusVolumes["Sfx"], 3);
                Assert.Equal(1f, MasterAudio.BusVolumes["Music"]);
                Assert.Equal(1280, Screen.width);
                Assert.False(Screen.fullScreen);
                Assert.Equal(2, QualitySettings.vSyncCount);
                Assert.False(Game.One("Glow").activeSelf);
                // Alpha9 toggles Glow back on. The final Alpha9 and Alpha8 leave vsync at 0, which
                // the next start must load.
                game.Do("press Alpha9", "wait 0.1");
                Assert.True(Game.One("Glow").activeSelf);
                game.Do("press Alpha9", "press Alpha8", "wait 0.1");
                Assert.Equal(0, QualitySettings.vSyncCount);
            }
            // A second Game on the same prefs file reads back what the first one saved, and it
            // applies the 1280 width to the screen again.
            using (new Game("Main Menu", prefs).Do("wait 0.1"))
            {
                Assert.Equal(0.8f, OptionsController.SfxVolume, 3);
                Assert.Equal(2, OptionsController.ResolutionIndex);
                Assert.False(OptionsController.IsFullscreen);
                Assert.Equal(0, OptionsController.VSync);
                Assert.Equal(2, OptionsController.QualityLevel);
                Assert.Equal(1280, Screen.width);
            }
        }
    }

    public class HelpTests
    {
        [Fact]
        public void HoldingHShowsTheSettingsAndTheDownloadedCredits()
        {
            using (Game game = new Game("Main Menu"))
            {
                game.Do("wait 3.1", "down H", "wait 0.1");
                Assert.True(Game.One("Help Panel").activeInHierarchy);
                // The Settings text wraps each value in a yellow rich-text colour tag, while
                // Credits holds the text fetched from the Help url.
                Assert.Contains("Sfx Volume: <color=yellow>1.0</color>", Game.Text("Settings"));
                Assert.Contains("Resolution: <color=yellow>1920x1080</color>", Game.Text("Settings"));
                Assert.StartsWith("A pit game of falling blocks, by WelneDor.\n", Game.Text("Credits"));
                game.Do("up H", "wait 0.1");
                Assert.False(Game.One("Help Panel").activeInHierarchy);
            }
            using (Game game = new Game("Main Menu"))
            {
                // With the url pointing at a file that does not exist, the credits fall back to a
                // shorter line.
                Game.Find<Help>().url = "file:///nowhere/credits.txt";
                game.Do("wait 0.1");
                Assert.Equal("A pit game by WelneDor.", Game.Text("Credits"));
            }
        }
    }

    public class CameraTests
    {
        [Fact]
        public void TheMenuPicksAHueThatCarriesIntoThePitAndZeroPicksAnother()
        {
            using (Game game = new Game("Main Menu"))
            {
                game.Do("wait 0.1");
                CC_HueSaturationValue hsv = Game.Find<CC_HueSaturationValue>();
                float hue = hsv.hue;
                // The hue used by the camera effect is the one stored on CameraController, and it
                // lies within -180 to 180.
                Assert.Equal(CameraController.Hue, hue);
                Assert.InRange(hue, -180f, 180f);
                // Alpha0 picks a new hue, and that stored value is the one the Pit's camera effect
                // must show.
                game.Do("wait 3", "press Alpha0", "wait 0.1");
                Assert.NotEqual(hue, Game.Find<CC_HueSaturationValue>().hue);
                hue = CameraController.Hue;
                UnityEngine.SceneManagement.SceneManager.LoadScene("Pit");
                game.Do("wait 0.1");
                Assert.Equal(hue, Game.Find<CC_HueSaturationValue>().hue);
            }
        }

        [Fact]
        public void TheCameraTiltsAndLetterboxesToSixteenByNine()
        {
            using (Game game = new Game("Main Menu"))
            {
                game.Do("wait 3");
                Camera camera = Game.Find<Camera>();
                // Before any resolution change, the camera is tilted on z and uses the full screen
                // height.
                Assert.NotEqual(0f, camera.transform.eulerAngles.z);
                Assert.Equal(1f, camera.rect.height);
                game.Do("press Alpha5", "press Alpha5", "wait 0.4");
                Assert.Equal(1024, Screen.width);
                // At 1024 wide, the 16:9 view takes 0.75 of the height. A y of 0.125 leaves equal
                // bars of 0.125 above and below.
                Assert.Equal(0.75f, camera.rect.height, 3);
                Assert.Equal(0.125f, camera.rect.y, 3);
            }
        }
    }
}
