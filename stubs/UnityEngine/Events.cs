// Stand-in for UnityEngine.Events.UnityEvent: the calls an inspector would attach to it are not here, so Invoke
// runs none.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        public void Invoke() { }
    }
}
