// Stand-in for PathologicalGames' PoolManager: SpawnPool keeps instances of prefabs, spawns (reuses a despawned
// instance or instantiates a new one, then activates it) and despawns (deactivates, now or after a delay);
// PoolManager.Pools holds the pools by name. A pool registers itself on Awake under its object's name less
// "(Clone)". Its prefabs by name are the list a real pool is given in the editor (a scene's pool: the player fills
// it; a pool prefab's list, _perPrefabPoolOptions, goes with its copies as Unity copies it); a prefab asked for by a
// name the pool does not hold is a blank placeholder object of that name.
using System.Collections;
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
        string poolName;
        public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
        [SerializeField] List<Transform> _perPrefabPoolOptions = new List<Transform>();
        readonly List<Transform> spawned = new List<Transform>();
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();

        void Awake()
        {
            poolName = name.Replace("(Clone)", "");
            PoolManager.Pools[poolName] = this;
            foreach (var prefab in _perPrefabPoolOptions) prefabs[prefab.name] = prefab;
        }

        void OnDestroy()
        {
            SpawnPool pool;
            if (PoolManager.Pools.TryGetValue(poolName, out pool) && pool == this) PoolManager.Pools.Remove(poolName);
        }

        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            Transform prefab;
            if (!prefabs.TryGetValue(prefabName, out prefab) || prefab == null)
            {
                var blank = new GameObject(prefabName);
                blank.SetActive(false);
                prefab = blank.transform;
                prefab.parent = transform;
                prefabs[prefabName] = prefab;
            }
            return Spawn(prefab, pos, rot);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            if (!prefabs.ContainsKey(prefab.name)) prefabs[prefab.name] = prefab;
            List<Transform> free;
            if (!despawned.TryGetValue(prefab, out free)) despawned[prefab] = free = new List<Transform>();
            free.RemoveAll(t => t == null);
            Transform inst;
            if (free.Count > 0)
            {
                inst = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                inst.position = pos;
                inst.rotation = rot;
            }
            else
            {
                inst = Instantiate(prefab, pos, rot);
                inst.name = prefab.name + (spawned.Count + 1).ToString("000");
                inst.parent = transform;
                prefabOf[inst] = prefab;
            }
            spawned.Add(inst);
            inst.gameObject.SetActive(true);
            return inst;
        }

        public void Despawn(Transform instance)
        {
            if (!spawned.Remove(instance))
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + instance + " was not spawned by this pool");
                return;
            }
            instance.gameObject.SetActive(false);
            despawned[prefabOf[instance]].Add(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnLater(instance, seconds));
        }

        IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (instance != null && spawned.Contains(instance)) Despawn(instance);
        }

        public override string ToString()
        {
            int free = 0;
            foreach (var list in despawned.Values) free += list.Count;
            return string.Format("SpawnPool {0}: {1} prefabs, {2} spawned, {3} despawned", poolName, prefabs.Count, spawned.Count, free);
        }
    }
}
