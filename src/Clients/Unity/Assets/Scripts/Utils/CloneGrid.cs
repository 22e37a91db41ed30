/*
 * Fills its transform with a grid of Prefab copies, centred on the local origin in the XZ plane.
 * Update compares the inspector values with the last applied ones and rebuilds the whole grid when
 * any of them differs, destroying the previous copies first.
 */
using UnityEngine;

namespace Unity.Utils
{
    public class CloneGrid : MonoBehaviour
    {
        public GameObject Prefab;
        public int Cols = 10;
        public int Rows = 10;
        public float Distance = 1f;
        public bool StaticBatching;
        private GameObject[] _createdObjects;
        private int _lastCols;
        private int _lastRows;
        private float _lastDistance;

        public void Update()
        {
            // The stored values start at zero, so any positive setting triggers the first build on
            // the first frame.
            if (_lastCols != Cols || _lastRows != Rows || _lastDistance != Distance)
            {
                RecreateObjects();
            }
        }

        private void RecreateObjects()
        {
            // Caps each dimension at 1000 and the spacing at 0.001 to 1000, bounding the grid at
            // one million objects.
            _lastCols = Mathf.Clamp(Cols, 1, 1000);
            _lastRows = Mathf.Clamp(Rows, 1, 1000);
            _lastDistance = Mathf.Clamp(Distance, 0.001f, 1000f);
            if (_createdObjects != null)
            {
                foreach (var created in _createdObjects)
                {
                    Destroy(created);
                }
            }
            _createdObjects = new GameObject[_lastCols*_lastRows];
            var parent = transform;
            for (var y = 0; y < _lastRows; ++y)
            {
                for (var x = 0; x < _lastCols; x++)
                {
                    // The offsets centre the grid: with 4 columns and distance 1, x runs 0 to 3
                    // and gives -1.5, -0.5, 0.5 and 1.5.
                    var pos = new Vector3(_lastDistance * (x - _lastCols / 2.0f + 0.5f), 0, _lastDistance * (y - _lastRows / 2.0f + 0.5f));
                    var go = Instantiate(Prefab);
                    go.transform.parent = parent;
                    go.transform.localPosition = pos;
                    go.transform.localRotation = Quaternion.identity;
                    _createdObjects[y * _lastCols + x] = go;
                }
            }
            // Batches the newly built children under this object.
            if (StaticBatching) StaticBatchingUtility.Combine(gameObject);
        }
    }
}
