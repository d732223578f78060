/*
 * A block that is destroyed outright when killed and ignores landing.
 */
using UnityEngine;

namespace WelneDor.BitPit
{
	public class StartingBlock : Block
	{
		public override void Kill(GameObject source)
		{
			Destroy(gameObject);
		}

		public override void Landed() { }
	}
}
