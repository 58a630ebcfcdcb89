using UnityEngine;
using VContainer;

public class CameraScreenShakeComponent : MonoBehaviour
{
    [SerializeField] private CameraScreenShakeSettings cameraScreenShakeSettings;

    [Inject] public CameraScreenShake CameraScreenShake;

    private Camera mainCamera;

    /// <summary>
    /// Camera.main is read once here, so a camera that becomes main later is not used.
    /// </summary>
    private void Awake()
    {
        mainCamera = Camera.main;             
    }

    public void Shake()
    {
        // Если объект не в видимости камеры — выходим
        if (!IsVisibleFrom(mainCamera))
            return;

        CameraScreenShake.Shake(cameraScreenShakeSettings);
    }
    
    /// <summary>
    /// Only the transform's pivot is tested, so an object partly on screen with its pivot off
    /// screen counts as hidden. z &gt; 0 rejects points behind the camera.
    /// </summary>
    private bool IsVisibleFrom(Camera camera)
    {
        if (camera == null)
            return false;

        // Преобразуем локацию объекта в координаты вьюпорта (значения от 0 до 1)
        var viewportPoint = camera.WorldToViewportPoint(transform.position);

        // Объект виден, если его точка из вьюпорта попадает в диапазон [0,1]
        return viewportPoint.z > 0 && viewportPoint.x > 0 && viewportPoint.x < 1 &&
               viewportPoint.y > 0 && viewportPoint.y < 1;
    }
}
