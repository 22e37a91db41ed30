/*
 * Holds map geometry for each scene and answers spatial queries on the XZ plane: whether a point
 * is inside an obstacle, line of sight, and detour points. Setting Obstacles turns each polygon
 * edge into a numbered segment and records that number in every 7-unit grid cell the edge passes
 * through. Queries then walk the cells along their line and test only those segments. The cell
 * walk and the candidate list reuse thread-static buffers, so each result must be used before the
 * next query on the same thread. Maps stores the map array as a ConfigItem and rebuilds a scene
 * lookup and a multiplayer list whenever Value is set.
 */
using System;
using System.Collections.Generic;
using Common.Geometry;
using Common.Nexus;
using TorriRex.Model.Types;

namespace TorriRex.Model.Config
{
    public class Map
    {
        /// <summary>
        /// Side length of one grid cell, in world units.
        /// </summary>
        private const float CellSize = 7;
        /// <summary>
        /// Tolerance used in crossing tests and cross-product sign checks.
        /// </summary>
        private const float Epsilon = 1e-05f;

        public GameScene Scene;
        public SpawnPoint[] SpawnPoints;
        public Bonus[] Bonuses;
        /// <summary>
        /// Reused per thread by SegmentCells; each call clears and refills it.
        /// </summary>
        [ThreadStatic]
        private static List<IntVector> _segmentCells;
        /// <summary>
        /// Reused per thread by PotentialSegements; each call clears and refills it.
        /// </summary>
        [ThreadStatic]
        private static List<int> _toCheck;

        private IList<Obstacle> _obstacles;
        /// <summary>
        /// Starts at the extreme float values so the first obstacle vertex replaces them; only X
        /// and Z are used.
        /// </summary>
        private Vector3Net _min = new Vector3Net(float.MaxValue, float.MaxValue, 0);
        private Vector3Net _max = new Vector3Net(float.MinValue, float.MinValue, 0);
        /// <summary>
        /// Segment indices for each grid cell; a cell that no segment crosses stays null.
        /// </summary>
        private IList<int>[,] _cells;
        /// <summary>
        /// Every obstacle edge, paired with the index of its obstacle; the cell lists hold
        /// positions in this list.
        /// </summary>
        private readonly IList<SegmentObstacle> _segments = new List<SegmentObstacle>();

        public IList<Obstacle> Obstacles
        {
            get { return _obstacles; }
            // Setting this rebuilds the bounds, segments and grid; later edits to the same list
            // are not picked up.
            set
            {
                _obstacles = value;
                UpdateCells();
            }
        }

        public Vector3Net Min
        {
            get { return _min; }
        }

        public Vector3Net Max
        {
            get { return _max; }
        }

        /// <summary>
        /// Carries only the number of spawn points, not the points themselves.
        /// </summary>
        public BattleInfo BattleInfo
        {
            get
            {
                return new BattleInfo
                {
                    Scene = Scene,
                    SpawnPoints = SpawnPoints.Length,
                    Bonuses = Bonuses
                };
            }
        }

        /// <summary>
        /// True only for Volcano, Lilies, Village and Factory; any other value falls through to
        /// false.
        /// </summary>
        public bool Multiplayer
        {
            get
            {
                switch (Scene)
                {
                    case GameScene.Volcano:
                    case GameScene.Lilies:
                    case GameScene.Village:
                    case GameScene.Factory:
                        return true;
                    case GameScene.Random:
                    case GameScene.Tutorial:
                    case GameScene.Garage:
                        return false;
                }
                return false;
            }
        }

        public int MaxPlayers
        {
            get { return SpawnPoints.Length; }
        }

        /// <summary>
        /// Even-odd test along a ray from v toward x = Min.X - 1 at the same Z. Each edge that
        /// spans v.Z and crosses left of v toggles its obstacle index plus one into number by XOR.
        /// If v is inside one obstacle, that obstacle's edges are crossed an odd number of times
        /// and leave index + 1, so the method returns the index. If v is outside every obstacle,
        /// the crossings cancel in pairs to 0 and it returns -1. For example, inside obstacle 3
        /// number ends at 4 and 3 is returned.
        /// </summary>
        public int InObstacle(Vector3Net v)
        {
            var number = 0;
            var potentialSegements = PotentialSegements(v, new Vector3Net(Min.X - 1, 0, v.Z));
            for (var i = 0; i != potentialSegements.Count; ++i)
            {
                var so = _segments[potentialSegements[i]];
                var s = so.Segment;
                Vector3Net start, end;
                // Orders the endpoints by Z so that the span test and the interpolation work for
                // edges drawn in either direction.
                if (s.A.Z < s.B.Z)
                {
                    start = s.A;
                    end = s.B;
                }
                else
                {
                    start = s.B;
                    end = s.A;
                }

                // A vertex lying exactly at v.Z passes the test for the edge that starts there but
                // not for the edge that ends there, so it is counted once.
                if (start.Z < v.Z + Epsilon && end.Z > v.Z + Epsilon)
                {
                    // Interpolates the edge's X at v.Z, with factor running from 0 at start to 1
                    // at end. An edge from (x 0, z 0) to (x 10, z 10) gives x = 5 at z = 5.
                    var factor = (v.Z - start.Z) / (end.Z - start.Z);
                    var x = start.X + factor * (end.X - start.X);
                    if (x < v.X + Epsilon)
                        number ^= so.Obstacle + 1;
                }
            }
            return number - 1;
        }

        /// <summary>
        /// True when no edge stored in the cells along v1 to v2 intersects that segment.
        /// </summary>
        public bool Visible(Vector3Net v1, Vector3Net v2)
        {
            var potentialSegements = PotentialSegements(v1, v2);
            for (var i = 0; i != potentialSegements.Count; ++i)
            {
                var index = potentialSegements[i];
                var so = _segments[index];
                if (so.Segment.Intersects(v1, v2))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Collects the segment indices from every cell the line passes through; cells outside the
        /// grid give null and are skipped. Sorting puts repeats from segments stored in several
        /// cells next to each other before RemoveDuplicate runs.
        /// </summary>
        private List<int> PotentialSegements(Vector3Net v1, Vector3Net v2)
        {
            var toCheck = _toCheck;
            if (toCheck == null)
                _toCheck = toCheck = new List<int>(10);
            else
                toCheck.Clear();

            var cells = SegmentCells(v1, v2);
            for (var c = 0; c != cells.Count; ++c)
            {
                var content = CellContent(cells[c], false);
                if (content != null)
                    toCheck.AddRange(content);
            }
            toCheck.Sort();
            toCheck.RemoveDuplicate();
            return toCheck;
        }

        /// <summary>
        /// Checks whether the path from v1 to v2 is clear on the Y = 0 plane. When it hits an
        /// obstacle, it replaces v2 with a point beside that obstacle and tries again, up to five
        /// times. Returns true once a clear segment is found, with v2 holding the last target.
        /// Returns false if all five tries are blocked, and v2 still keeps its last replacement.
        /// </summary>
        public bool FindPathPoint(Vector3Net v1, ref Vector3Net v2, Vector3Net forward)
        {
            // v2 is passed by reference, so the caller also sees its Y set to 0.
            v1.Y = 0;
            v2.Y = 0;

            const int maxIterations = 5;
            for (var iteration = 0; iteration != maxIterations; ++iteration)
            {
                var potentialSegements = PotentialSegements(v1, v2);
                var end = v2;
                var currentObstacle = -1;

                // Each hit shortens end to the intersection point, so a later edge only counts if
                // it crosses nearer to v1. The obstacle left in currentObstacle is therefore the
                // nearest one hit.
                for (var i = 0; i != potentialSegements.Count; ++i)
                {
                    var so = _segments[potentialSegements[i]];
                    Vector3Net intersection;
                    if (so.Segment.Intersects(v1, end, out intersection))
                    {
                        end = intersection;
                        currentObstacle = so.Obstacle;
                    }
                }

                if (currentObstacle == -1)
                    return true;

                // Scans the obstacle's vertices as seen from v1 and keeps two extreme directions,
                // chosen by cross-product sign, in vb and right. Edges turning one way can move
                // vb; edges turning the other way can move right.
                var obstacle = _obstacles[currentObstacle];
                var vb = obstacle.Verticies.Back() - v1;
                var right = vb;
                var previousPoint = vb;
                for (var i = 0; i != obstacle.Verticies.Length; ++i)
                {
                    var currentPoint = obstacle.Verticies[i] - v1;
                    var leftCross = previousPoint.Cross(currentPoint).Y;
                    if (leftCross > Epsilon)
                    {
                        if (vb.Cross(currentPoint).Y > Epsilon)
                            vb = currentPoint;
                    }
                    else if (leftCross < -Epsilon)
                    {
                        if (right.Cross(currentPoint).Y < Epsilon)
                            right = currentPoint;
                    }
                    previousPoint = currentPoint;
                }

                // Both extremes are shifted sideways by twice Rotate90.Normal, in opposite senses.
                // The one with the larger dot product with forward becomes the new target,
                // measured from v1.
                var p1 = vb - vb.Rotate90.Normal * 2;
                var p2 = right + right.Rotate90.Normal * 2;

                v2 = v1 + (p1.Dot(forward) > p2.Dot(forward) ? p1 : p2);
            }
            return false;
        }

        /// <summary>
        /// Returns null outside the grid. With create set, an empty cell gets a new list so that
        /// UpdateCells can add to it.
        /// </summary>
        private IList<int> CellContent(IntVector c, bool create)
        {
            if (c.X >= 0 && c.X < _cells.GetLength(0) && c.Y >= 0 && c.Y < _cells.GetLength(1))
            {
                var l = _cells[c.X, c.Y];
                if (create && l == null)
                    l = _cells[c.X, c.Y] = new List<int>();
                return l;
            }
            return null;
        }

        /// <summary>
        /// World coordinate of the next cell wall to cross: the far wall when d &gt; 0, otherwise
        /// the near wall. With min 0 and cell 2, d = 1 gives 21, and d = -1 or 0 gives 14.
        /// </summary>
        private static float CellBound(float min, int c, int d)
        {
            var r = c * CellSize;
            if (d > 0)
                r += CellSize;
            return min + r;
        }

        /// <summary>
        /// With no obstacles it returns at once, and neither the grid nor the segment list is
        /// built.
        /// </summary>
        private void UpdateCells()
        {
            if (_obstacles.Count == 0)
                return;

            foreach (var obstacle in _obstacles)
            {
                foreach (var v in obstacle.Verticies)
                {
                    _min.X = System.Math.Min(_min.X, v.X);
                    _min.Z = System.Math.Min(_min.Z, v.Z);
                    _max.X = System.Math.Max(_max.X, v.X);
                    _max.Z = System.Math.Max(_max.Z, v.Z);
                }
            }

            // The cell of the max corner, plus one, gives the grid size. Bounds with X from 0 to
            // 20 put the max corner in cell 2, giving 3 columns.
            var dimensions = Cell(_max);
            ++dimensions.X;
            ++dimensions.Y;

            _segments.Clear();
            _cells = new IList<int>[dimensions.X, dimensions.Y];
            for (var o = 0; o != _obstacles.Count; ++o)
            {
                // Starts from the last vertex so each polygon is closed by its edge back to the
                // first vertex.
                var p1 = _obstacles[o].Verticies.Back();
                foreach (var p2 in _obstacles[o].Verticies)
                {
                    var s = new Segment(p1, p2);
                    var sIndex = _segments.Count;
                    _segments.Add(new SegmentObstacle { Segment = s, Obstacle = o});

                    var cells = SegmentCells(p1, p2);
                    for (var c = 0; c != cells.Count; ++c)
                    {
                        var content = CellContent(cells[c], true);
                        if (content != null)
                            content.Add(sIndex);
                    }

                    p1 = p2;
                }
            }
        }

        /// <summary>
        /// Lists, in order, the grid cells the line from v1 to v2 passes through, from v1's cell to
        /// v2's. While both X and Y indices still differ, it steps across whichever cell wall the
        /// line reaches first, comparing how far along the line each wall lies. Once one axis
        /// matches, it steps along the other axis alone. The cells may lie outside the grid;
        /// callers filter them.
        /// </summary>
        private IList<IntVector> SegmentCells(Vector3Net v1, Vector3Net v2)
        {
            var result = _segmentCells;
            if (result == null)
                _segmentCells = result = new List<IntVector>();
            else
                result.Clear();

            var c1 = Cell(v1);
            var c2 = Cell(v2);
            var deltaX = System.Math.Sign(c2.X - c1.X);
            var deltaY = System.Math.Sign(c2.Y - c1.Y);

            // Bound must be on grid 
            var currentBoundX = CellBound(Min.X, c1.X, deltaX);
            var currentBoundZ = CellBound(Min.Z, c1.Y, deltaY);

            while (c1.X != c2.X)
            {
                result.Add(c1);
                if (c1.Y != c2.Y)
                {
                    // Searching for nearest wall
                    var progress1 = (currentBoundX - v1.X) / (v2.X - v1.X);
                    // Neither divisor is zero here, because both cell indices still differ, which
                    // means the coordinates differ too.
                    var progress2 = (currentBoundZ - v1.Z) / (v2.Z - v1.Z);
                    if (progress1 < progress2)
                    {
                        c1.X += deltaX;
                        currentBoundX += CellSize * deltaX;
                    }
                    else
                    {
                        c1.Y += deltaY;
                        currentBoundZ += CellSize * deltaY;
                    }
                }
                else
                {
                    c1.X += deltaX;
                }
            }

            while (c1.Y != c2.Y)
            {
                result.Add(c1);
                c1.Y += deltaY;
            }

            result.Add(c2);
            return result;
        }

        /// <summary>
        /// The cast truncates toward zero, so a point up to one cell before _min still maps to
        /// index 0. With _min.X = 0, x = 15 gives column 2 and x = -3 gives 0.
        /// </summary>
        private IntVector Cell(float x, float y)
        {
            return new IntVector((int)((x - _min.X) / CellSize), (int)((y - _min.Z) / CellSize));
        }

        private IntVector Cell(Vector3Net v)
        {
            return Cell(v.X, v.Z);
        }
    }

    public class Maps : ConfigItem
    {
        private const uint Sign = 0x3629FE4C;
        private Map[] _value;
        /// <summary>
        /// Scene lookup that UpdateMaps rebuilds from _value.
        /// </summary>
        private readonly IDictionary<GameScene, Map> _scene2Map = new Dictionary<GameScene, Map>();

        public Maps(IIoProvider ioProvider) : base(ConfigItemId.Maps, Sign, new ConfigSerialization<Maps>(ioProvider))
        {
        }

        public Map[] Value
        {
            get { return _value; }
            set
            {
                _value = value;
                UpdateMaps();
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a scene that has no map.
        /// </summary>
        public Map this[GameScene key]
        {
            get { return _scene2Map[key]; }
        }

        public Map[] Multiplayer { get; private set; }

        /// <summary>
        /// If two maps share a scene, the later one wins in the lookup, but both are added to
        /// Multiplayer when they are multiplayer maps.
        /// </summary>
        private void UpdateMaps()
        {
            _scene2Map.Clear();
            var mp = new List<Map>();
            foreach (var map in _value)
            {
                _scene2Map[map.Scene] = map;
                if (map.Multiplayer)
                    mp.Add(map);
            }
            Multiplayer = mp.ToArray();
        }
    }
}
