/*
 * Teleports the character once per task start to one of the injected teleport points. It prefers
 * points with no target inside and avoids the point used last. The choice and the move both happen
 * in OnStart, and OnUpdate only reports the outcome. The outcome is Failure when no points exist
 * and Success otherwise, even when no point was eligible. _lastIndex persists across starts of the
 * same task instance.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using VContainer;

[Serializable]
public sealed class TeleportBehaviour : BaseBehaviour
{
    [Inject]
    public TeleportPoints Points;

    [Inject]
    public CharacterTeleport Teleporter;

    [BehaviorDesigner.Runtime.Tasks.Tooltip("Change to Idle after teleport.")]
    public bool setIdleOnTeleport;

    [BehaviorDesigner.Runtime.Tasks.Tooltip("Offset added to the chosen point.")]
    public Vector3 positionOffset = Vector3.zero;

    [BehaviorDesigner.Runtime.Tasks.Tooltip("If true, avoid teleporting to points that currently have a target inside.")]
    public bool avoidPointsWithTargetsInside = true;

    private bool _done;
    private bool _failed;

    [NonSerialized]
    private int _lastIndex = -1;

    protected override string Name => "Teleport";

    public override void OnStart()
    {
        base.OnStart();

        if (Points == null || Points.Count == 0)
        {
            Logger.LogError("TeleportBehaviour: no TeleportPoints provided.");
            _failed = true;
            return;
        }

        var idx = PickIndex();

        // A negative index means no eligible point, which ends the task as done without moving.
        if (idx < 0)
        {
            _done = true;
            return;
        }

        var target = Points[idx].transform.position + positionOffset;
        Teleporter.Teleport(target);

        if (setIdleOnTeleport)
        {
            CharacterStateMachine.ChangeState(CharacterState.Idle);
        }

        _lastIndex = idx;
        _done = true;
    }

    public override TaskStatus OnUpdate()
    {
        if (_failed)
        {
            return TaskStatus.Failure;
        }

        return _done ? TaskStatus.Success : TaskStatus.Running;
    }

    private int PickIndex()
    {
        var count = Points.Count;

        if (count == 1)
        {
            // With a single point, the character teleports there once. If that point was already
            // the last one, -1 skips the move.
            return _lastIndex == 0 ? -1 : 0;
        }

        if (!avoidPointsWithTargetsInside)
        {
            return RandomNotLast(count, _lastIndex);
        }

        var free = new List<int>(count);

        for (var i = 0; i < count; i++)
        {
            var tp = Points[i];
            var hasTarget = false;

            // A point without an inside flag counts as free.
            if (tp != null && tp.IsTargetInsde != null)
            {
                hasTarget = tp.IsTargetInsde.CurrentValue;
            }

            if (!hasTarget)
            {
                free.Add(i);
            }
        }

        // When every point holds a target, any point except the last one is allowed.
        if (free.Count == 0)
        {
            return RandomNotLast(count, _lastIndex);
        }

        // The last point is dropped only when other free points remain, e.g. free {0,2,3} with
        // last 2 leaves {0,3}, while a lone free {2} is kept and reused.
        if (free.Count > 1 && _lastIndex >= 0)
        {
            free.Remove(_lastIndex);

            if (free.Count == 0)
            {
                return RandomNotLast(count, _lastIndex);
            }
        }

        var roll = UnityEngine.Random.Range(0, free.Count);
        return free[roll];
    }

    /// <summary>
    /// Picks uniformly among all indices except lastIndex by drawing from count-1 values and
    /// shifting those at or above lastIndex up one, e.g. count 4, last 1: draws 0,1,2 map to 0,2,3.
    /// An out-of-range lastIndex such as the initial -1 allows any index.
    /// </summary>
    private static int RandomNotLast(int count, int lastIndex)
    {
        if (count <= 1)
        {
            return 0;
        }

        if (lastIndex < 0 || lastIndex >= count)
        {
            return UnityEngine.Random.Range(0, count);
        }

        var r = UnityEngine.Random.Range(0, count - 1);

        if (r >= lastIndex)
        {
            r += 1;
        }

        return r;
    }
}
