using UnityEngine;
using Spine;
using Spine.Unity;
using R3;
using VContainer;
using DG.Tweening;

/// <summary>
/// Turns a utility bone toward the character's target within an angle range, mirrored when the
/// skeleton faces left. It eases there by lerpSpeed times deltaTime, and Quaternion.Lerp caps that
/// at 1.
/// </summary>
public class SpineSkeletonUtilityBoneFollower : MonoBehaviour
{
    /// <summary>
    /// Spine SkeletonUtilityBone-ът, който ще върти нещо.
    /// </summary>
    public SkeletonUtilityBone utilityBone;

    /// <summary>
    /// Обектът, към когото трябва да гледа utilityBone.
    /// </summary>
    public Transform targetTransform;

    /// <summary>
    /// Офсет и граници на ъгъла на завъртане.
    /// </summary>
    public float rotationOffsetRight = 90f;
    public float minAngleRight = 45f;
    public float maxAngleRight = 135f;

    /// <summary>
    /// Скорост на плавно завъртане. По-малка стойност -> по-бавно.
    /// </summary>
    public float lerpSpeed = 10f;

    public float yOffSet;
    [Inject]
    public IObjectResolver ObjectResolver;

    private CharacterSkeletonAnimationHandler characterSkeletonAnimationHandler;
    public UI.Vector3TweenSettings settings;

    private Tween localRotationTween;

    void Awake()
    {
        // ObjectResolver must be injected before Awake. From here targetTransform follows
        // CharacterStateData.target, starting with its current value.
        CharacterStateData characterStateData = ObjectResolver.Resolve<CharacterStateData>();
        characterSkeletonAnimationHandler = ObjectResolver.Resolve<CharacterSkeletonAnimationHandler>();

        if (characterStateData)
        {
            characterStateData.target.Subscribe(target =>
            {
                targetTransform = target;
            }).AddTo(this);
        }
    }

    private void OnDisable()
    {
        localRotationTween?.Kill();
        // When disabled, tweens this transform back to a Z rotation of 90 degrees.
        settings.value = Quaternion.Euler(0, 0, 90).eulerAngles;
        localRotationTween = UI.LocalRotate(transform, settings, gameObject, false);
    }

    void Update()
    {
        // With no bone or target the bone keeps its last rotation.
        if (utilityBone == null || targetTransform == null) return;

        // Получаваме посоката към целта
        Vector3 direction = (targetTransform.position + new Vector3(0, yOffSet, 0)) - utilityBone.transform.position;

        if (characterSkeletonAnimationHandler.GetFlip() == -1)
        {
            // Mirroring x lets the one right-facing angle range serve both facings.
            direction.x *= -1;
        }

        // Получаваме желания ъгъл в градуси
        float targetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        _Logger.Log($"Target angle {targetAngle}", _Logger.LogCategory.General, true);

        float offset = rotationOffsetRight;
        float minAngle = minAngleRight;
        float maxAngle = maxAngleRight;

        // Прилагаме ОФСЕТ
        targetAngle += offset;
        // With the defaults, a direction of (1, 0) gives 0 + 90 = 90, and (1, 1) gives 45 + 90 =
        // 135, the upper limit.
        targetAngle = Mathf.Clamp(targetAngle, minAngle, maxAngle);

        // Плавно завъртаме bone-а към целта
        utilityBone.transform.localRotation = Quaternion.Lerp(
            utilityBone.transform.localRotation,
            Quaternion.Euler(0, 0, targetAngle),
            lerpSpeed * Time.deltaTime
        );
    }
}
