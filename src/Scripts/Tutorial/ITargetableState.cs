using System.Collections.Generic;
using UnityEngine;

namespace UnityClient.Tutorial
{
    /// <summary>A tutorial state that shows the player where to go and what to shoot (TutorialFSM asks the current state).</summary>
    public interface ITargetableState
    {
        bool GetMoveTargetPos(out Vector3 pos);

        Transform GetMoveTarget();

        List<Transform> GetTargets();
    }
}
