/*
 * Marks any Player entering the trigger for death on its next Update.
 */
using UnityEngine;

namespace WelneDor.BitPit
{
	public class SpikeBlockTrigger : MonoBehaviour
	{
		private void OnTriggerEnter2D(Collider2D c)
		{
			var player = c.GetComponent<Player>();
			if(player)
			{
				player.MarkForKill();
			}
		}
	}
}
