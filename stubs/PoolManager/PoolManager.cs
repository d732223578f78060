// Stand-in for the PoolManager package (PathologicalGames): pools are scene objects named as the
// game calls them; despawned instances wait to be spawned again.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        private readonly List<Transform> despawned = new List<Transform>();
        private readonly Dictionary<Transform, float> timers = new Dictionary<Transform, float>();

        private void Awake() { PoolManager.Pools[name] = this; }

        private void OnDestroy()
        {
            SpawnPool pool;
            if (PoolManager.Pools.TryGetValue(name, out pool) && pool == this)
                PoolManager.Pools.Remove(name);
        }

        public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
        {
            Transform instance = despawned.Find(t => t != null && prefabOf[t] == prefab);
            if (instance != null)
                despawned.Remove(instance);
            else
            {
                instance = Engine.Instantiate(prefab);
                prefabOf[instance] = prefab;
            }
            // Only the position is applied and the rotation argument is ignored here, unlike
            // PoolManager, which also sets the spawned instance's rotation.
            instance.position = position;
            instance.gameObject.SetActive(true);
            instance.gameObject.BroadcastMessage("OnSpawned");
            return instance;
        }

        /// <summary>A particle system goes back to the pool when its duration is over.</summary>
        public ParticleSystem Spawn(ParticleSystem prefab, Vector3 position, Quaternion rotation)
        {
            ParticleSystem ps = Spawn(prefab.transform, position, rotation).GetComponent<ParticleSystem>();
            Despawn(ps.transform, ps.duration);
            return ps;
        }

        public void Despawn(Transform instance)
        {
            timers.Remove(instance);
            if (despawned.Contains(instance) || !prefabOf.ContainsKey(instance))
                return;
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
            instance.gameObject.BroadcastMessage("OnDespawned");
        }

        public void Despawn(Transform instance, float seconds) { timers[instance] = seconds; }

        private void Update()
        {
            foreach (Transform t in new List<Transform>(timers.Keys))
            {
                timers[t] -= Time.deltaTime;
                if (timers[t] <= 0f)
                    Despawn(t);
            }
        }
    }
}
