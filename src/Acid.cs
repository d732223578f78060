/*
 * Each frame, any player whose Y falls below this object's height plus 0.5 is marked for kill, and
 * the object's z rotation drifts toward a random angle within RotLimit. A new angle is picked
 * after a random delay drawn from RotInterval.
 */
using UnityEngine;

namespace WelneDor.BitPit
{
    public class Acid : MonoBehaviour
    {
        public Vector2 RotLimit;
        public Vector2 RotInterval;
        public float RotSmooth;

        private float rotTimer;
        private float rotTarget;
        private float rotVel;

        public static Acid Instance { get; set; }

        public float Rot
        {
            get
            {
                return transform.eulerAngles.z;
            }
            set
            {
                Vector3 r = transform.eulerAngles;
                r.z = value;
                transform.eulerAngles = r;
            }
        }

        private void Start()
        {

        }

        private void Update()
        {
            foreach (Player p in PitController.Instance.Players)
            {
                // Example: with this object at y = 2, a player at y = 2.4 is marked and one at 2.6
                // is not.
                if (p.Y < transform.position.y + 0.5f)
                    p.MarkForKill();
            }

            // The timer is clamped at zero and starts at zero, so the first frame picks a target
            // at once.
            rotTimer = Mathf.Max(0, rotTimer - Time.deltaTime);
            if (rotTimer == 0)
            {
                rotTarget = Random.Range(RotLimit.x, RotLimit.y);
                rotTimer = Random.Range(RotInterval.x, RotInterval.y);
            }

            // rotVel carries the damping velocity between frames, and RotSmooth sets roughly how
            // long reaching the target takes.
            Rot = Mathf.SmoothDampAngle(Rot, rotTarget, ref rotVel, RotSmooth);
        }
    }
}
