using UnityEngine;
using BehaviorDesigner.Runtime;
using VContainer;


/// <summary>
/// Needs a BehaviorTree on the same GameObject, and Container must already be set when Awake runs.
/// </summary>
public class BehaviourTreeInjector : MonoBehaviour
{
    [Inject]
    public IObjectResolver Container;

    void Awake()
    {
        // Queues all tasks of the behaviour tree for injection
        var behaviorTree = GetComponent<BehaviorTree>();
        behaviorTree.QueueAllTasksForInject(Container);
    }
}
