/*
 * An abstract block with position shortcuts; the X and Y setters copy the position, change one
 * axis and write it back.
 */
using UnityEngine;

namespace WelneDor.BitPitLite
{
	public abstract class Block : MonoBehaviour
	{
		public Vector3 Pos { get { return transform.position; } set { transform.position = value; } }
		public float X { get { return Pos.x; } set { var pos = Pos; pos.x = value; Pos = pos; } }
		public float Y { get { return Pos.y; } set { var pos = Pos; pos.y = value; Pos = pos; } }
		
		public abstract void FirstContact();
	}
}
