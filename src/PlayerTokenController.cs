/*
 * Keeps one lobby token per player slot in step with MasterController's join and unjoin events. It
 * spawns a token at that slot's spawn point and hands unjoins to the token itself.
 */
using UnityEngine;
using PathologicalGames;

namespace WelneDor.BitPit
{
	public class PlayerTokenController : MonoBehaviour
	{
		public Transform[] TokenPrefabs;
		public Transform[] SpawnPoints;

		private PlayerToken[] spawnedTokens;

		private void Start()
		{
			MasterController.Instance.PlayerJoined += PlayerJoined;
			MasterController.Instance.PlayerUnjoined += PlayerUnjoined;

			spawnedTokens = new PlayerToken[4];
		}

		void OnDestroy()
		{
			if(MasterController.Instance != null)
			{
				MasterController.Instance.PlayerJoined -= PlayerJoined;
				MasterController.Instance.PlayerUnjoined -= PlayerUnjoined;
			}
		}

		private void PlayerJoined(int slot)
		{
			// The joined player's Visual value indexes TokenPrefabs, and slot indexes SpawnPoints.
			var spawned = PoolManager.Pools["Player Tokens"].Spawn(TokenPrefabs[MasterController.JoinedPlayersArray[slot].Visual], SpawnPoints[slot].position, Quaternion.identity);
			var token = spawned.GetComponent<PlayerToken>();
			token.Player = MasterController.JoinedPlayersArray[slot];

			spawnedTokens[slot] = token;
		}
		private void PlayerUnjoined(int slot)
		{
			spawnedTokens[slot].Unjoin();
			spawnedTokens[slot] = null;
		}

		/// <summary>
		/// True when an occupied slot's spawn point has exactly this x position.
		/// </summary>
		public bool IsTokenAtPosition(float pos)
		{
			for(int i=0; i<4; i++)
			{
				if(SpawnPoints[i].position.x == pos && spawnedTokens[i] != null)
					return true;
			}
			
			return false;
		}
	}
}
