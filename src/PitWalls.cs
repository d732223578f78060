/*
 * Each frame marks for kill every player in PitController's list whose X is within half a unit of
 * either wall or past it.
 */
using UnityEngine;

namespace WelneDor.BitPit
{
    public class PitWalls : MonoBehaviour
    {
        public Transform LeftWall;
        public Transform RightWall;

        public static PitWalls Instance { get; set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            foreach (Player p in PitController.Instance.Players)
            {
                // Example: walls at ±10.5 leave players safe only for X from -10 to 10 inclusive.
                if (p.X < LeftWall.transform.position.x + 0.5f || p.X > RightWall.transform.position.x - 0.5f)
                    p.MarkForKill();
            }
        }
    }
}
