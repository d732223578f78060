using DarkTonic.MasterAudio;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

namespace WelneDor.BitPit
{
    public class PitController : MonoBehaviour
    {
        public Transform LeftWall;
        public Transform RightWall;

        public Transform[] PlayerSpawns;
        public Player[] PlayerPrefabs;
        public Transform ScoreParticlePrefab;

        [SoundGroup]
        public string Music;

        public static PitController Instance { get; set; }

        public List<Player> Players { get; private set; }

        /// <summary>
        /// Players leave this list when they die or unjoin, so the game ends when none remain.
        /// </summary>
        public bool GameOver { get { return Players.Count == 0; } }

        public float ScoreStart = 3f;
        public float PlayersSpawnAt = 1f;
        private float secondTimer;
        private float scoreStartTimer;

        private int secondsPassed;
        public int SecondsPassed { get { return secondsPassed; } }

        private bool ended;

        public void AddScore(int score)
        {
            // Don't give points to dead players
            if (score <= 0 || GameOver)
                return;

            // Apply multiply by seconds passed' length
            // Example: 40 seconds have passed. +11 for killing an orbit asteroid, 11 * 40.ToString().Length = +22
            int multiplier = secondsPassed.ToString().Length;

            // Add to score
            MasterController.Score += score * multiplier;

            // Get a random location for the particle
            float x = Random.Range(LeftWall.position.x + 1f, RightWall.position.x - 1f);
            float y = Random.Range(-6f, 6f);

            // Spawn a new particle
            ScoreParticle sp = PoolManager.Pools["Other"].Spawn(ScoreParticlePrefab, new Vector2(x, y), Quaternion.identity).GetComponent<ScoreParticle>();

            // Set the particle text
            sp.Text.text = "+" + (score * multiplier);

            // Update the scale
            sp.Text.transform.localScale = Vector3.one * score.ToString().Length;
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Update the pit wall sizes
            UpdateWalls();

            // Create a dummy list of joined players for when loading the pit scene first
            if (MasterController.JoinedPlayers == null)
            {
                // With no menu run, one keyboard player is made in slot 0 with visual 0.
                MasterController.JoinedPlayers = new List<JoinedPlayer>();
                MasterController.JoinedPlayers.Add(new JoinedPlayer(new PlayerControls(), 0, 0));
            }

            // Listen for unjoining
            MasterController.Instance.PlayerUnjoined += PlayerUnjoined;

            // Spawn joined players
            Players = new List<Player>();
            foreach (JoinedPlayer jp in MasterController.JoinedPlayers)
            {
                // Visual indexes PlayerPrefabs and Slot indexes PlayerSpawns, so both need an
                // entry for every value from 0 to 3.
                Player p = Instantiate(PlayerPrefabs[jp.Visual], PlayerSpawns[jp.Slot].position, Quaternion.identity);
                p.Driver = jp;
                Players.Add(p);
            }
        }

        private void PlayerUnjoined(int slot)
        {
            // Get and kill the player with the driver slot equal to the slot param
            Player p = Players.Find(pl => pl.Driver.Slot == slot);
            if (p)
                p.Kill();
            Players.Remove(p);
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        private void UpdateWalls()
        {
            // Right wall
            Vector2 pos = RightWall.position;
            pos.x = MasterController.PitHalfWidth + 0.5f;
            RightWall.position = pos;

            // Left wall
            pos = LeftWall.position;
            pos.x = -(MasterController.PitHalfWidth + 0.5f);
            LeftWall.position = pos;
        }

        private void Update()
        {
            if (!GameOver)
            {
                // Calculate seconds counter
                secondTimer = Mathf.Min(1f, secondTimer + Time.deltaTime);
                // secondTimer stays capped at 1 until ScoreStart is reached. With ScoreStart 3,
                // the first tick comes at 3 s, then once per second.
                scoreStartTimer = Mathf.Min(ScoreStart, scoreStartTimer + Time.deltaTime);
                if (secondTimer == 1f && scoreStartTimer == ScoreStart)
                {
                    // Second has passed
                    secondsPassed++;

                    // Give score
                    AddScore(1);

                    // Reset
                    secondTimer = 0f;
                }
            }
            else
            {
                // ended makes the stats, end screen and analytics happen once per game.
                if (!ended)
                {
                    ended = true;
                    MasterController.GamesPlayed++;
                    // Games played is saved here; the high score was already saved by
                    // MasterController.
                    PlayerPrefs.SetInt("Games Played", MasterController.GamesPlayed);
                    HUD.Instance.EndScreen();

                    // Send analytics
                    Analytics.CustomEvent("End", new Dictionary<string, object>
                    {
                        { "Score", MasterController.Score },
                        { "Highscore", MasterController.Highscore },
                        { "Pit Width", MasterController.PitWidth },
                        { "Player Count", MasterController.JoinedPlayers.Count },
                        { "Games Played", MasterController.GamesPlayed }
                    });
                }
            }
        }
    }
}
