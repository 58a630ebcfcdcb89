using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[Serializable]
public class LineOfSightCondition : BaseCondition
{
    protected override string Name { get; } = "Line of Sight";

    [Header("Raycast Settings")] 
    [SerializeField] private float maxDistance = 20;
    [SerializeField] private Vector3 originOffset = Vector3.zero;
    [SerializeField] private Vector3 targetOffset = Vector3.zero;
    [SerializeField] private LayerMask obstacleLayerMask = ~0;
    [SerializeField] private List<Tags> ignoreTags = new();
    
    [Header("Debug")] 
    [SerializeField] private bool showDebugRays = true;
    [SerializeField] private bool showMaxDistanceCircle = true;
    [SerializeField] private bool showOriginAndTarget = true;
    [SerializeField] private bool showHitPoint = true;

    public override TaskStatus OnUpdate()
    {
        if (CharacterStateData.target.Value == null)
            return TaskStatus.Failure;
        
        if (!CheckLineOfSight())
            return TaskStatus.Failure;
        
        return TaskStatus.Success;
    }
    
    private bool CheckLineOfSight()
    {
        var target = CharacterStateData.target.Value;
        if (target == null) return false;
        
        var origin = CharacterStateData.transform.position + originOffset;
        var targetPosition = target.position + targetOffset;
        var direction = (targetPosition - origin).normalized;
        var distance = Vector3.Distance(origin, targetPosition);

        if (distance > maxDistance) return false;
        
        // The target's own colliders (on it, under it or on its body) and those with an ignored tag do not block.
        var body = target.GetComponentInParent<Rigidbody>();
        foreach (var hit in Physics.RaycastAll(origin, direction, distance, obstacleLayerMask))
            if (!hit.transform.IsChildOf(target) && (body == null || hit.rigidbody != body) && !ignoreTags.Exists(t => hit.collider.CompareTag(t.Name())))
                return false;
        return true;
    }

    public override string OnDrawNodeText()
    {
        return $"Line of Sight ({maxDistance}m)";
    }
}
