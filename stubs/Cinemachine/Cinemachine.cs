// Stand-in for Cinemachine (2.x): virtual cameras with a Priority, a lens (FieldOfView) and a Follow target; the brain's
// ActiveVirtualCamera is the live (active and enabled) virtual camera of highest Priority, the latest enabled winning a tie.
// Nothing is drawn and the brain does not move its camera. CinemachineTrack is the timeline track bound to a brain.
using System.Linq;
using UnityEngine;
using UnityEngine.Timeline;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
    }

    public struct LensSettings
    {
        public float FieldOfView;
    }

    public class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        static int _enabledCount;
        internal int enabledOrder;

        public int Priority { get; set; } = 10;
        public Transform Follow { get; set; }

        protected virtual void OnEnable() => enabledOrder = ++_enabledCount;
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f };
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public ICinemachineCamera ActiveVirtualCamera =>
            FindObjectsOfType<CinemachineVirtualCameraBase>().Where(c => c.isActiveAndEnabled).OrderByDescending(c => c.Priority).ThenByDescending(c => c.enabledOrder).FirstOrDefault();
    }
}

namespace Cinemachine.Timeline
{
    public class CinemachineTrack : TrackAsset
    {
        public override System.Type outputTargetType => typeof(CinemachineBrain);
    }
}
