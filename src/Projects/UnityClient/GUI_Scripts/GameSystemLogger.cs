/*
 * Shows a live memory readout in test builds. Awake caches the required TextMeshPro. If
 * DevelopManager.TestBuild is set, it raises the label's sorting order and starts a coroutine that
 * turns on the Profiler and rewrites four memory figures every _updateDelay seconds. In other
 * builds the label is hidden and no coroutine runs.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityClient.Managers;

namespace UnityClient.GUI_Scripts
{
    [RequireComponent(typeof(TextMeshPro))]
    internal class GameSystemLogger : MonoBehaviour
    {
        private const int _bytesInMb = 1048576;

        private const int _sortingOrder = 500;

        private TextMeshPro _label;

        [SerializeField]
        float _updateDelay = 0.5f;

        void Awake()
        {
            _label = GetComponent<TextMeshPro>();
            if(DevelopManager.TestBuild)
            {
                StartCoroutine(Logger(_updateDelay));

                // A high sorting order keeps the readout drawn above other renderers that use
                // lower orders.
                _label.sortingOrder = _sortingOrder;
            }
            else
            {
                GUIUtils.SetActive(false, _label);
            }
        }
        private string MemorySizeFormat(uint value)
        {
            // Integer division truncates to whole megabytes, so 3,000,000 bytes shows as 2 mb.
            return string.Format("{0} mb", value / _bytesInMb);
        }

        private IEnumerator Logger(float delay)
        {

            // Activate or disable profiling data collection. Disabled by default.
            Profiler.enabled = true;

            while(true)
            {
                _label.text = string.Format("total allocated: {0}\ntotal reserved: {1}\nmono used size: {2}\nmono heap size: {3}",
                                            MemorySizeFormat(Profiler.GetTotalAllocatedMemory()),
                                            MemorySizeFormat(Profiler.GetTotalReservedMemory()),
                                            MemorySizeFormat(Profiler.GetMonoUsedSize()),
                                            MemorySizeFormat(Profiler.GetMonoHeapSize()));

                // A delay of zero or less refreshes the readout every frame instead of waiting.
                if(delay > 0)
                {
                    yield return new WaitForSeconds(delay);
                }
                else
                {
                    yield return null;
                }

            }
        }
    }
}
