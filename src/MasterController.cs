/*
 * Keeps the state that must outlive scene changes in static fields: score, highscore, games
 * played, pit width and the roster of joined players. In the "Main Menu" scene, Awake throws away
 * any leftover players and refills four slots and four visuals. In other scenes it starts the
 * scene music instead. Menu-scene Update turns Join and Unjoin presses into roster changes and
 * raises PlayerJoined or PlayerUnjoined. Device detach events go through the same RemovePlayer
 * path. In other scenes Update copies a beaten Score into the saved Highscore.
 */
using DarkTonic.MasterAudio;
using InControl;
using System.Collections.Generic;
using UnityEngine;

namespace WelneDor.BitPit
{
    /// <summary>
    /// Miscellaneous things that run in every scene.
    /// </summary>
    public class MasterController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy; the PitHalfWidth setter reads it, so setting the
        /// width while no controller is alive throws a NullReferenceException.
        /// </summary>
        public static MasterController Instance { get; set; }

        /// <summary>
        /// Starts false on each new instance and is only ever set true, in the non-menu branch of
        /// Update.
        /// </summary>
        public bool NewHighscore { get; private set; }
        public static int Highscore;
        public static int Score;
        public static int GamesPlayed;

        public int MinPitHalfWidth = 6;
        public int MaxPitHalfWidth = 15;
        public static int PitHalfWidth
        {
            get
            {
                return pitHalfWidth;
            }

            set
            {
                // Clamped to this instance's limits, so with Min 6 and Max 15 setting 16 stores
                // 15; a press at a limit leaves the value unchanged, which is how MenuController
                // detects that nothing moved.
                value = Mathf.Clamp(value, Instance.MinPitHalfWidth, Instance.MaxPitHalfWidth);
                pitHalfWidth = value;
            }
        }
        /// <summary>
        /// Full pit width in cells: a half width of 10 gives 20.
        /// </summary>
        public static int PitWidth { get { return pitHalfWidth * 2; } }

        [SoundGroup]
        public string Music;

        public bool WipeScore;
        public static List<JoinedPlayer> JoinedPlayers;
        public static JoinedPlayer[] JoinedPlayersArray;

        /// <summary>
        /// Drained by joining in Update and refilled by RemovePlayer, so a number is in this list
        /// exactly when its slot or visual is free.
        /// </summary>
        private static List<int> availableSlots;    // Slots that are free for joining
        private static List<int> availableVisuals;  // Visuals that are free for joining
        private static int pitHalfWidth;
        private static bool initialized;

        public delegate void PlayerJoinedHandler(int slot);
        public event PlayerJoinedHandler PlayerJoined;
        public event PlayerJoinedHandler PlayerUnjoined;

        private void Awake()
        {
            Instance = this;

            // Every return to the menu rebuilds the roster from scratch, so players and slots
            // never carry over from one menu visit to the next.
            if (Application.loadedLevelName == "Main Menu")
            {
                // Remove all players in case one is left over in the next scene
                if (JoinedPlayers != null)
                {
                    // The old players' controls are destroyed before the list is replaced, since
                    // nothing else holds them afterwards.
                    foreach(JoinedPlayer jp in JoinedPlayers)
                        jp.Controls.Destroy();
                }

                // Indexed by slot, so it always has four entries and a free slot holds null.
                JoinedPlayersArray = new JoinedPlayer[4];
                JoinedPlayers = new List<JoinedPlayer>();
                availableSlots = new List<int>(new int[] { 0, 1, 2, 3 });
                availableVisuals = new List<int>(new int[] { 0, 1, 2, 3 });
            }
            else
            {
                // Play the song
                float p = UnityEngine.Random.value * 100f;
                // p is uniform in 0..100, so roughly 2.5% of non-menu scene loads play the gag
                // track instead of Music.
                if (p <= 2.5f)
                    MasterAudio.PlaySoundAndForget("Gag Music");
                else
                    MasterAudio.PlaySoundAndForget(Music);
            }
    
            // initialized is only set in Start, so this block runs on every Awake that comes
            // before the first Start of the run.
            if (!initialized)
            {
                // Check the wipe score
                WipeScore = WipeScore || !PlayerPrefs.HasKey("V2 Ran");
    
                // Check if highscore key exists
                if (!PlayerPrefs.HasKey("Highscore") || WipeScore)
                    PlayerPrefs.SetInt("Highscore", 0);
                // WipeScore is also forced true when the "V2 Ran" key is missing, so a first run
                // (or one without that key) starts with a highscore of 0.
                Highscore = PlayerPrefs.GetInt("Highscore");

                // Check if games played key exists
                if (!PlayerPrefs.HasKey("Games Played"))
                    PlayerPrefs.SetInt("Games Played", 0);
                GamesPlayed = PlayerPrefs.GetInt("Games Played");
    
                // Once this key exists, later runs keep their saved highscore unless WipeScore is
                // ticked on the component.
                PlayerPrefs.SetInt("V2 Ran", 1);
    
                // Written straight to the field, so the setter's clamp and its use of Instance are
                // bypassed for the starting width.
                pitHalfWidth = 10;
            }

            // Each Awake subscribes and OnDestroy unsubscribes, so only the live controller reacts
            // to detached devices.
            InputManager.OnDeviceDetached += RemovePlayer;
        }

        private void OnDestroy()
        {
            InputManager.OnDeviceDetached -= RemovePlayer;
            Instance = null;
        }

        private void Start()
        {
            if (!initialized)
            {
                // Marks the one-time PlayerPrefs load as done for the rest of the run.
                initialized = true;
            }
    
            // Score restarts at 0 in every scene, menu included.
            Score = 0;
        }

        /// <summary>
        /// A keyboard player is recognised by controls with no Device.
        /// </summary>
        private bool KeyboardJoined()
        {
            foreach (JoinedPlayer jp in JoinedPlayers)
            {
                if (jp.Controls.Device == null)
                    return true;
            }

            return false;
        }

        private bool GamepadJoined(InputDevice device)
        {
            foreach (JoinedPlayer jp in JoinedPlayers)
            {
                if (jp.Controls.Device != null && jp.Controls.Device == device)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// device may be null, which selects the keyboard player. The slot and visual go back to
        /// the pools and the array entry is cleared. PlayerUnjoined is raised only if a player
        /// matched.
        /// </summary>
        private void RemovePlayer(InputDevice device)
        {
            int slot = -1;

            foreach (JoinedPlayer jp in JoinedPlayers)
            {
                if (jp.Controls.Device == device)
                {
                    jp.Controls.Destroy();
                    availableSlots.Add(jp.Slot);
                    availableVisuals.Add(jp.Visual);
                    JoinedPlayersArray[jp.Slot] = null;
                    slot = jp.Slot;
                }
            }

            // Removal happens after the loop because changing the list inside the foreach would
            // throw.
            JoinedPlayers.RemoveAll(j => j.Controls.Device == device);

            if (slot != -1 && PlayerUnjoined != null)
                PlayerUnjoined(slot);
        }

        private void Update()
        {
            if (Application.loadedLevelName == "Main Menu")
            {
                // Join the game
                if (InputController.GlobalControls.Join.WasPressed && availableSlots.Count > 0)
                {
                    // If we pressed a keyboard button then we want the keyboard mode
                    // If we pressed a gamepad button we want the controller mode
                    bool keyboard = InputController.GlobalControls.LastInputType == BindingSourceType.KeyBindingSource;
                    // Keyboard joins are allowed only while no keyboard player exists. Gamepad
                    // joins are allowed only while ActiveDevice is not already joined, so each
                    // input source drives at most one player.
                    if ((keyboard && !KeyboardJoined()) || (!keyboard && !GamepadJoined(InputManager.ActiveDevice)))
                    {
                        // Assign a random slot
                        int r = UnityEngine.Random.Range(0, availableSlots.Count);
                        // Example: free slots {0, 2, 3} and r = 1 give slot 2 and leave {0, 3};
                        // the visual below is drawn independently, so slot and look need not
                        // match.
                        int slot = availableSlots[r];
                        availableSlots.RemoveAt(r);
    
                        // Assign a random visual
                        r = UnityEngine.Random.Range(0, availableVisuals.Count);
                        int visual = availableVisuals[r];
                        availableVisuals.RemoveAt(r);
    
                        // Create the controls
                        PlayerControls pc = null;
                        // Controls built with no device are the keyboard kind that KeyboardJoined
                        // and RemovePlayer look for.
                        if (keyboard)
                            pc = new PlayerControls();
                        else
                            pc = new PlayerControls(InputManager.ActiveDevice);
    
                        // Create the joined player
                        JoinedPlayer jp = new JoinedPlayer(pc, slot, visual);
                        JoinedPlayers.Add(jp);
                        // The list and the array must stay in step; RemovePlayer undoes both.
                        JoinedPlayersArray[slot] = jp;
    
                        // Call the joined event
                        if (PlayerJoined != null)
                            PlayerJoined(slot);
                    }
                }

                // Unjoin the game
                if (InputController.GlobalControls.Unjoin.WasPressed && availableSlots.Count < 4)
                {
                    // Stays null while any key is pressed, so a keyboard Unjoin removes the
                    // keyboard player; otherwise the active gamepad's player is removed, if it
                    // joined.
                    InputDevice device = null;
                    if (!InputManager.AnyKeyIsPressed)
	                    device = InputManager.ActiveDevice;
                    RemovePlayer(device);
                }
            }
            else
            {
                // Check if we got a highscore
                if (Score > Highscore)
                {
                    // Saved on every frame that Score is above the stored value, so the prefs
                    // always hold the best score reached.
                    NewHighscore = true;
                    Highscore = Score;
                    PlayerPrefs.SetInt("Highscore", Highscore);
                }
            }
        }

        public void Quit()
        {
            Application.Quit();
        }
    }
}
