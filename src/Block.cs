/*
 * Abstract base for pit blocks: a score value, position shortcuts that write through the
 * transform, and the landing and kill hooks that movers and killers call.
 */
using UnityEngine;

namespace WelneDor.BitPit
{
    public abstract class Block : MonoBehaviour
    {
        public int Score;

        public Vector3 Pos
        {
            get { return transform.position; }
            set { transform.position = value; }
        }
        public float X
        {
            get { return Pos.x; }
            set
            {
                // Vector3 is a struct, so the setter copies the position, changes one axis and
                // writes it back.
                var p = Pos;
                p.x = value;
                Pos = p;
            }
        }
        public float Y
        {
            get { return Pos.y; }
            set
            {
                var p = Pos;
                p.y = value;
                Pos = p;
            }
        }

        public abstract void Landed();
        public abstract void Kill(GameObject source);
    }
}
