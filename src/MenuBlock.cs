/*
 * Moves a pooled decorative block down at a speed picked from MinSpeed to MaxSpeed on each spawn.
 * Its trail is stretched in proportion to that speed, and the block is returned to the "Blocks"
 * pool once it falls below y = -25.
 */
using PathologicalGames;
using UnityEngine;

namespace WelneDor.BitPit
{
    public class MenuBlock : MonoBehaviour
    {
        public float MinSpeed;
        public float MaxSpeed;
        public Transform Trail;

        private float speed;
        public float TrailScale = 1f;

        private void OnSpawned()
        {
            speed = UnityEngine.Random.Range(MinSpeed, MaxSpeed);

            // Adjust the trail scale
            Vector2 scale = Trail.localScale;
            // Example: speed 5, MaxSpeed 10 and TrailScale 1 give a trail height of 0.5.
            scale.y = (speed / MaxSpeed) * TrailScale;
            Trail.localScale = scale;
        }

        private void Update()
        {
            // Move downwards
            Vector2 pos = transform.position;
            pos.y -= speed * Time.deltaTime;
            transform.position = pos;

            // If we're below a certain spot, despawn
            if (transform.position.y < -25f)
                PoolManager.Pools["Blocks"].Despawn(transform);
        }
    }
}
