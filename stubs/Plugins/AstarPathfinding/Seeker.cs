// Stand-in for A* Pathfinding's path search: Seeker (the component that asks for a path; global namespace, as its
// callers use it), Path (its result) and AstarPath (the scene's path-finding host). No navigation graph is
// scanned here, so the path found is the straight way from start to end.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public bool error;
        public List<Vector3> vectorPath = new List<Vector3>();
    }
}

public class Seeker : MonoBehaviour
{
    bool searching;

    // The search is done at once: the callback gets the path before StartPath returns.
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
    {
        searching = true;
        var p = new Path();
        p.vectorPath.Add(start);
        p.vectorPath.Add(end);
        searching = false;
        if (callback != null) callback(p);
        return p;
    }

    public bool IsDone()
    {
        return !searching;
    }
}

public class AstarPath : MonoBehaviour
{
}
