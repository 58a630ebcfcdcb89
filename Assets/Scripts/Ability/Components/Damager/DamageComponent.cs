/*
 * Box-shaped hit component. Trigger takes the box collider's world-space bounds, gathers every
 * collider overlapping them with Physics.OverlapBox, and hands the result and the ignore list to
 * the inherited ApplyDamage. A separate trigger collider is switched on and off by EnableTrigger
 * and DisableTrigger, and starts disabled by default. On initialization the box collider is
 * recorded as the damage's source collider. Four debug sprites are fitted to both colliders, front
 * and mirrored back, and then hidden.
 */
using System.Collections.Generic;
using Lofelt.NiceVibrations;
using UnityEngine;

public class DamageComponent : DamageComponentBase
{
    [BigHeader("Colliders")] [SerializeField]
    private BoxCollider boxCollider;

    [SerializeField] private BoxCollider triggerCollider;

    [SerializeField] private bool disableTriggerOnStart = true;

    [BigHeader("Debug (Front)")] [SerializeField]
    private SpriteRenderer boxRenderer;

    [SerializeField] private SpriteRenderer triggerRenderer;

    [BigHeader("Debug (Back)")] [SerializeField]
    private SpriteRenderer boxRendererBack;

    [SerializeField] private SpriteRenderer triggerRendererBack;

    private Vector3 center;
    private Vector3 extents;

    /// <summary>
    /// triggerCollider must be assigned when disableTriggerOnStart is true, since it is used
    /// without a check.
    /// </summary>
    protected override void InitializeComponent()
    {
        damage.fromCollider = boxCollider;
        SetSizeOfDebugColliders();

        if (disableTriggerOnStart)
        {
            triggerCollider.enabled = false;
        }
    }

    public override DamageComponentTriggerInfo Trigger(List<Collider> ignoreColliders)
    {
        ShowHitBoxWithBack(triggerRenderer, triggerRendererBack);
        ShowHitBoxWithBack(boxRenderer, boxRendererBack);

        var worldCenter = boxCollider.transform.TransformPoint(boxCollider.center);
        // Half extents in world units: size (2, 1, 1) under lossyScale (1.5, 1, 1) gives (1.5,
        // 0.5, 0.5).
        var worldHalfSize = Vector3.Scale(boxCollider.size, boxCollider.transform.lossyScale) * 0.5f;

        // The query only reads the collider's center, size and transform, so it works while
        // boxCollider itself is disabled, as SetSizeOfDebugColliders leaves it.
        var colliders = Physics.OverlapBox(worldCenter, worldHalfSize, boxCollider.transform.rotation);

        return ApplyDamage(colliders, ignoreColliders);
    }

    public override void EnableTrigger()
    {
        triggerCollider.enabled = true;
    }

    public override void DisableTrigger()
    {
        triggerCollider.enabled = false;
    }

    public BoxCollider GetCollider()
    {
        ShowHitBoxWithBack(boxRenderer, boxRendererBack);
        return boxCollider;
    }

    public BoxCollider GetTriggerCollider()
    {
        ShowHitBoxWithBack(triggerRenderer, triggerRendererBack);
        return triggerCollider;
    }

    private void ShowHitBoxWithBack(SpriteRenderer front, SpriteRenderer back)
    {
    }

    private void SetSizeOfDebugColliders()
    {
        if (!boxCollider) return;

        // The box collider is left disabled at the end of this method, so its shape serves the
        // overlap query in Trigger rather than taking part in physics itself.
        boxCollider.enabled = true;

        center = boxCollider.center;
        extents = boxCollider.size / 2f;

        boxCollider.enabled = false;

        // front
        PositionSpriteToCollider(boxRenderer, boxCollider);
        PositionSpriteToCollider(triggerRenderer, triggerCollider);

        // back (mirror around this.transform.up, world pivot at this object's position)
        PositionSpriteToColliderMirrored(boxRendererBack, boxCollider, transform);
        PositionSpriteToColliderMirrored(triggerRendererBack, triggerCollider, transform);

        // Each sprite is null-checked because any of them may be left unassigned.
        if (boxRenderer) boxRenderer.gameObject.SetActive(false);
        if (triggerRenderer) triggerRenderer.gameObject.SetActive(false);
        if (boxRendererBack) boxRendererBack.gameObject.SetActive(false);
        if (triggerRendererBack) triggerRendererBack.gameObject.SetActive(false);
    }

    /// <summary>
    /// Copies the collider's world center, rotation and scaled size onto the sprite. The size goes
    /// into localScale, so it matches the collider in world units only when the sprite has no
    /// scaled parent.
    /// </summary>
    private static void PositionSpriteToCollider(SpriteRenderer sr, BoxCollider col)
    {
        if (!sr || !col) return;

        // World-space center of the collider
        var worldCenter = col.transform.TransformPoint(col.center);
        // World-space size (absolute)
        var worldSize = AbsVec3(Vector3.Scale(col.size, col.transform.lossyScale));

        sr.transform.position = worldCenter;
        sr.transform.rotation = col.transform.rotation;
        sr.transform.localScale = worldSize;
    }

    /// <summary>
    /// Places the sprite where the collider would be after a half turn about the pivot's up axis
    /// through the pivot's position. An offset of (1, 0.5, 0) from a pivot whose up is +Y becomes
    /// (-1, 0.5, 0), and the rotation is turned by the same half turn.
    /// </summary>
    private static void PositionSpriteToColliderMirrored(SpriteRenderer sr, BoxCollider col, Transform pivot)
    {
        if (!sr || !col || !pivot) return;

        var worldCenter = col.transform.TransformPoint(col.center);

        var reflect = Quaternion.AngleAxis(180f, pivot.up);
        var offset = worldCenter - pivot.position;
        var mirroredCenter = pivot.position + reflect * offset;

        var mirroredRotation = reflect * col.transform.rotation;
        var worldSize = AbsVec3(Vector3.Scale(col.size, col.transform.lossyScale));

        sr.transform.position = mirroredCenter;
        sr.transform.rotation = mirroredRotation;
        sr.transform.localScale = worldSize;
    }
}
