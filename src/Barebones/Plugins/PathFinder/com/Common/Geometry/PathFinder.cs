/*
 * Grid path search on an IPathFinderContext: a breadth-first flood starting at end marks each
 * reached cell with the direction it was entered from, and the path is then read back by walking
 * from begin toward end. The _paths buffer and queue are reused between calls and reset at the
 * start of each Find. PathFinderContextProxy wraps another context and blocks one extra cell, so a
 * search can avoid it without changing the underlying grid.
 */
using System.Collections.Generic;
using Common.Nexus;

namespace Common.Geometry
{
    public class PathFinder
    {
        private IPathFinderContext _context;
        /// <summary>
        /// One entry per cell at index y*Cols + x: 0 means unvisited, 1..4 is the Neighbors index
        /// plus one used to reach the cell, and int.MaxValue marks end.
        /// </summary>
        private int[] _paths;
        readonly Deque<Vector> _queue = new Deque<Vector>();

        public PathFinder() {}

        static readonly Vector[] Neighbors = new[] {
            new Vector(1, 0), new Vector(0, 1), new Vector(0, -1), new Vector(-1, 0) };

        /// <summary>
        /// Returns whether begin connects to end through walkable cells and, when result is
        /// non-null, fills it from begin to end inclusive. The begin cell is accepted without a
        /// Walkable check. Example on an open row: begin (2,0), end (0,0) marks (1,0) and then
        /// (2,0) with direction 1, and the walk back subtracts (1,0) twice, giving (2,0), (1,0),
        /// (0,0).
        /// </summary>
        public bool Find(IPathFinderContext context, IList<Vector> result, Vector begin, Vector end)
        {
            int w = context.Cols;
            int h = context.Rows;
            int area = w * h;
            if (_paths == null || _paths.Length != area)
                _paths = new int[area];
            else
                ArrayUtils.Fill(_paths, 0);

            if (result != null)
                result.Clear();

            _context = context;
            _queue.Clear();
            _queue.AddToBack(end);
            // A non-zero mark keeps end from being re-queued. When begin equals end it also makes
            // the check after the loop succeed, so the result holds only begin.
            _paths[end.Y*w + end.X] = int.MaxValue;

            while (_queue.Count != 0)
            {
                var cell = _queue.RemoveFromFront();
                for (int ni = 0; ni != Neighbors.Length; ni++)
                {
                    var nb = cell + Neighbors[ni];
                    if (nb.X >= 0 && nb.X < w && nb.Y >= 0 && nb.Y < h)
                    {
                        int index = nb.Y*w + nb.X;
                        // Reaching begin ends the search. Clearing the queue stops the outer loop,
                        // since break leaves only the neighbor loop.
                        if (begin == nb)
                        {
                            _paths[index] = ni + 1;
                            _queue.Clear();
                            break;
                        }
                        if (_paths[index] != 0)
                            continue;
                        if (!_context.Walkable(nb))
                            continue;
                        _paths[index] = ni + 1;
                        _queue.AddToBack(nb);
                    }
                }
            }
            if (_paths[begin.Y*w + begin.X] == 0)
                return false;
            if (result != null)
            {
                Vector p = begin;
                result.Add(p);
                while (p != end)
                {
                    // Subtracting the stored direction steps back to the cell this one was reached
                    // from, which is one step closer to end.
                    p -= Neighbors[_paths[p.Y*w + p.X] - 1];
                    result.Add(p);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Must be bound with Bind before use, since Cols, Rows and Walkable all read _impl.
    /// </summary>
    public class PathFinderContextProxy : IPathFinderContext
    {
        private IPathFinderContext _impl;
        private Vector _extraBlock;

        public PathFinderContextProxy() {}

        public void Bind(IPathFinderContext impl, Vector v)
        {
            _impl = impl;
            _extraBlock = v;
        }

        public int Cols { get { return _impl.Cols; } }

        public int Rows { get { return _impl.Rows; } }

        public bool Walkable(Vector v)
        {
            return v != _extraBlock && _impl.Walkable(v);
        }
    }
}
