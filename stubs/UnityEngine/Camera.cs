// Stand-in for UnityEngine.Camera: a component that draws nothing; Camera.main is the first enabled camera tagged "MainCamera".
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
    }
}
