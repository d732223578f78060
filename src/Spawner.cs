/*
 * Drops blocks into the pit once StartTime seconds have passed. Waves sweep across the pit, one
 * block per column from a randomly chosen wall; between waves, single blocks fall at random free
 * columns. Both modes pick blocks and intervals from score-tiered tables, set fall speed from the
 * pit's elapsed time, and record each block in SpawnedBlocks, which blocks leave when despawned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace WelneDor.BitPit
{
	public class Spawner : MonoBehaviour
	{
		public static Spawner Instance { get; set; }

		public Vector2 BlockSpeeds;
		public LayerMask Blocks;
		public Vector2 WaveFallInterval;
		public Vector2 WaveInterval;
		public List<ScoreBlockProbability> ScoreBlockProbabilities;
		public List<ScoreSpawnIntervals> Intervals;

		public float SpeedRampupTime = 240f;
		public int ColumnLimit = 5;
		public float StartTime = 3f;

		public List<Block> SpawnedBlocks { get; private set; }

		[Serializable]
		public class BlockProbability
		{
			public Transform Block;
			public float Probability;
		}

		[Serializable]
		public class ScoreBlockProbability
		{
			public int Score;
			public List<BlockProbability> Probabilities;
		}

		[Serializable]
		public class ScoreSpawnIntervals
		{
			public int Score;
			public Vector2 Interval;
		}

		private float startTimer;
		private float spawnTimer;
		private float waveFallTimer;
		private float waveTimer;
		private float waveFallInterval;
		
		private bool waveDir;
		private bool waveStarted;
		private float lastWaveBlock;
		private int waveBlocksSpawned;

		private void Awake()
		{
			Instance = this;
			SpawnedBlocks = new List<Block>();
		}

		void OnDestroy()
		{
			Instance = null;
		}

		private float randX
		{
			get { return PitController.Instance.LeftWall.position.x + UnityEngine.Random.Range(0, MasterController.PitWidth) + 1f; }
		}

		/// <summary>
		/// Uses the first tier whose Score is at least the current score, then makes a weighted
		/// pick. With weights 3 and 1 the sum is 4; a roll of 3.5 skips the first weight (not below
		/// 3) and takes the second (0.5 is below 1). The final return covers a roll equal to the
		/// sum.
		/// </summary>
		private Transform ChooseBlock()
		{
			ScoreBlockProbability possiblePick = null;
			foreach(var spb in ScoreBlockProbabilities)
			{
				if(MasterController.Score <= spb.Score)
				{
					possiblePick = spb;
					break;
				}
			}

			float max = 0f;
			foreach(var pick in possiblePick.Probabilities)
			{
				max += pick.Probability;
			}
			
			float rand = UnityEngine.Random.value * max;
			for(int i=0; i<possiblePick.Probabilities.Count; i++)
			{
				if(rand < possiblePick.Probabilities[i].Probability)
					return possiblePick.Probabilities[i].Block;
				rand -= possiblePick.Probabilities[i].Probability;
			}

			return possiblePick.Probabilities[possiblePick.Probabilities.Count - 1].Block;
		}

		/// <summary>
		/// Uses the same tier lookup as ChooseBlock and returns a random time between the tier's
		/// Interval x and y.
		/// </summary>
		private float ChooseInterval()
		{
			ScoreSpawnIntervals possibleInterval = null;
			foreach(var si in Intervals)
			{
				if(MasterController.Score <= si.Score)
				{
					possibleInterval = si;
					break;
				}
			}

			return UnityEngine.Random.Range(possibleInterval.Interval.x, possibleInterval.Interval.y);
		}

		private void Update()
		{
			startTimer = Mathf.Min(StartTime, startTimer + Time.deltaTime);
			if(startTimer == StartTime)
			{
				// Wave logic
				waveTimer = Mathf.Max(0f, waveTimer - Time.deltaTime);
				if(waveTimer == 0f)
				{
					if(!waveStarted)
					{
						waveDir = UnityEngine.Random.value >= 0.5f;
						
						waveStarted = true;
						// The gap between wave blocks is clamped to 0.35 to 1 second, and the
						// first column sits one unit inside the chosen wall.
						waveFallInterval = Mathf.Clamp(ChooseInterval(), 0.35f, 1f);
						
						lastWaveBlock = waveDir ? PitWalls.Instance.LeftWall.position.x + 1f : PitWalls.Instance.RightWall.position.x - 1f;
						waveBlocksSpawned = 0;
					}
					
					waveFallTimer = Mathf.Max(0f, waveFallTimer - Time.deltaTime);
					if(waveFallTimer == 0f && waveBlocksSpawned < MasterController.PitWidth)
					{
						var spawned = PathologicalGames.PoolManager.Pools["Blocks"].Spawn(ChooseBlock(), new Vector2(lastWaveBlock, transform.position.y), Quaternion.identity);
						var mover = spawned.GetComponent<BlockMover>();
						// Speed ramps linearly with pit time: BlockSpeeds (2, 6) at 120 of 240
						// seconds gives 4, and it stays at BlockSpeeds.y after SpeedRampupTime.
						mover.Speed = Mathf.Lerp(BlockSpeeds.x, BlockSpeeds.y, Mathf.Clamp01(PitController.Instance.SecondsPassed / SpeedRampupTime));
						SpawnedBlocks.Add(mover.Block);

						lastWaveBlock += waveDir ? 1f : -1f;
						
						waveFallTimer = waveFallInterval;
						waveBlocksSpawned++;
					}

					// A finished wave schedules the next one and restarts the single-block timer.
					if(waveBlocksSpawned == MasterController.PitWidth)
					{
						waveTimer = UnityEngine.Random.Range(WaveInterval.x, WaveInterval.y);
						spawnTimer = ChooseInterval();
						waveStarted = false;
					}
				}

				// Spawn logic
				spawnTimer = Mathf.Max(0f, spawnTimer - Time.deltaTime);
				// Single blocks spawn only between waves, while waveTimer is still counting down.
				if(spawnTimer == 0f && waveTimer != 0f)
				{
					// Spawn block, maybe with overlap check
					int i = 0;
					Vector2 spawnPoint;
					// Tries up to PitWidth random columns, rejecting any where a collider overlaps
					// the spawn point or the column below already holds ColumnLimit or more Blocks
					// hits. If none passes, spawnTimer stays zero and the search repeats next
					// frame.
					do
					{
						spawnPoint = new Vector2(randX, transform.position.y);
						i++;
					}
					while(i < MasterController.PitWidth && (Physics2D.OverlapCircle(spawnPoint, 0.48f) != null || Physics2D.RaycastAll(spawnPoint, Vector2.down, 100f, Blocks).Length >= ColumnLimit));

					if(i < MasterController.PitWidth)
					{
						var spawned = PathologicalGames.PoolManager.Pools["Blocks"].Spawn(ChooseBlock(), spawnPoint, Quaternion.identity);
						var mover = spawned.GetComponent<BlockMover>();
						mover.Speed = Mathf.Lerp(BlockSpeeds.x, BlockSpeeds.y, Mathf.Clamp01(PitController.Instance.SecondsPassed / SpeedRampupTime));
						SpawnedBlocks.Add(mover.Block);

						spawnTimer = ChooseInterval();
					}
				}
			}
			else
			{
				// Previous wave length plays into beginning wave length
				waveTimer = UnityEngine.Random.Range(WaveInterval.x, WaveInterval.y);
			}
		}
	}
}
