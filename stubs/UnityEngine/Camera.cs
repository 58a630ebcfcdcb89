// Stand-in for UnityEngine.Camera: a component that draws nothing; Camera.main is the first enabled camera tagged "MainCamera".
// WorldToViewportPoint projects through the camera's transform: perspective by fieldOfView (vertical) and aspect, or
// orthographic by orthographicSize; z is the distance in front of the camera.
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;
        public bool orthographic;
        public float orthographicSize = 5f;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographic ? orthographicSize : p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (halfHeight == 0) return new Vector3(0.5f, 0.5f, p.z);
            return new Vector3(0.5f + p.x / (2 * halfHeight * aspect), 0.5f + p.y / (2 * halfHeight), p.z);
        }
    }
}
