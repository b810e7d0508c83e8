// Stand-in for the structural CAD host SDK: the faces, loops and vertices of a part's solid.
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Solid
{
    /// <summary>A planar face: its first loop is the outer boundary, the others are holes.</summary>
    public class Face
    {
        private readonly List<Loop> loops;

        internal Face(IEnumerable<Loop> loops)
        {
            this.loops = loops.ToList();
        }

        public LoopEnumerator GetLoopEnumerator() => new LoopEnumerator(loops);
    }

    public class Loop
    {
        private readonly List<Point> vertices;

        internal Loop(IEnumerable<Point> vertices)
        {
            this.vertices = vertices.ToList();
        }

        public VertexEnumerator GetVertexEnumerator() => new VertexEnumerator(vertices);
    }

    public class FaceEnumerator
    {
        private readonly List<Face> items;
        private int index = -1;

        internal FaceEnumerator(List<Face> items) { this.items = items; }

        public Face Current => index >= 0 && index < items.Count ? items[index] : null;

        public bool MoveNext() => index < items.Count && ++index < items.Count;
    }

    public class LoopEnumerator
    {
        private readonly List<Loop> items;
        private int index = -1;

        internal LoopEnumerator(List<Loop> items) { this.items = items; }

        public Loop Current => index >= 0 && index < items.Count ? items[index] : null;

        public bool MoveNext() => index < items.Count && ++index < items.Count;
    }

    public class VertexEnumerator
    {
        private readonly List<Point> items;
        private int index = -1;

        internal VertexEnumerator(List<Point> items) { this.items = items; }

        public Point Current => index >= 0 && index < items.Count ? items[index] : null;

        public bool MoveNext() => index < items.Count && ++index < items.Count;
    }
}
