/*
 * Creates one child instance of Prefab under this object, either in Awake or earlier through
 * static PreInstantiate. PreInstantiate takes the first InstantiateOnAwakeBase on a given object
 * and calls its DoInstantiate.
 */
using UnityEngine;

namespace Unity.Utils.Animations
{
    public class InstantiateOnAwake : InstantiateOnAwakeBase
    {
        public GameObject Prefab;
		public bool ResetPosition = true;
        private GameObject _object;

        public void Awake()
        {
            DoInstantiate();
        }

        protected override void DoInstantiate()
        {
            // The null check keeps a PreInstantiate call and the later Awake from making two
            // copies.
            if (_object == null && Prefab != null)
            {
                _object = Instantiate(Prefab);
                // Passing false keeps the prefab's own local values; ResetPosition then zeroes
                // position and rotation.
                _object.transform.SetParent(transform, false);
				if (ResetPosition)
				{
					_object.transform.localPosition = Vector3.zero;
					_object.transform.localRotation = Quaternion.identity;
				}
            }
        }
    }

    public abstract class InstantiateOnAwakeBase : MonoBehaviour
    {
        protected abstract void DoInstantiate();

        public static void PreInstantiate(GameObject o)
        {
            if (o == null) return;
            var c = o.GetComponent<InstantiateOnAwakeBase>();
            if (c != null)
            {
                c.DoInstantiate();
            }
        }
    }
}
