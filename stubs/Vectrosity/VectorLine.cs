// Stand-in for Vectrosity's VectorLine (nothing is drawn here): a named list of 3D points with the
// drawing settings stored; Draw3D and SetCamera3D do nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous }

    public enum Joins { Weld }

    public class VectorLine
    {
        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType, Joins joins)
        {
            this.name = name;
            points3 = points;
        }

        public List<Vector3> points3 { get; }
        public string name { get; set; }
        public bool active { get; set; } = true;
        public bool useViewportCoords { get; set; }
        public float textureScale { get; set; }

        public void Draw3D() { }

        public static void SetCamera3D(Camera camera) { }

        public static void Destroy(ref VectorLine line) => line = null;
    }
}
