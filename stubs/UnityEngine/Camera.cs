// Stand-in for UnityEngine's Camera (the engine cannot run here): no pixels are drawn; the projection
// between screen and world is computed for perspective and orthographic cameras over the viewport
// (the target texture's size when one is set, else the Screen's), origin at the bottom left.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float fieldOfView { get; set; } = 60;

        public void Render() { }

        float W => targetTexture != null ? targetTexture.width : Screen.width;
        float H => targetTexture != null ? targetTexture.height : Screen.height;
        float Tan => (float)Math.Tan(fieldOfView * Math.PI / 360.0);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float a = W / H;
            float sx = orthographic ? orthographicSize * a : v.z * Tan * a;
            float sy = orthographic ? orthographicSize : v.z * Tan;
            return new Vector3((v.x / sx + 1) * W / 2, (v.y / sy + 1) * H / 2, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = 2 * position.x / W - 1, ny = 2 * position.y / H - 1, a = W / H;
            Vector3 v = orthographic
                ? new Vector3(nx * orthographicSize * a, ny * orthographicSize, position.z)
                : new Vector3(nx * Tan * a * position.z, ny * Tan * position.z, position.z);
            return transform.position + transform.rotation * v;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = 2 * position.x / W - 1, ny = 2 * position.y / H - 1, a = W / H;
            Quaternion r = transform.rotation;
            if (orthographic)
                return new Ray(transform.position + r * new Vector3(nx * orthographicSize * a, ny * orthographicSize, 0), r * new Vector3(0, 0, 1));
            return new Ray(transform.position, r * new Vector3(nx * Tan * a, ny * Tan, 1));
        }
    }
}
