using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using VContainer;
using Debug = UnityEngine.Debug;

[TaskCategory("NPC/Conditional")]
[TaskDescription("The MultiConditional evaluates multiple conditionals at once and only returns True if all conditionals are true.")]
public class MultiConditional : Conditional
{
    public Conditional[] condtionalTasks;
    public bool[] inversionFlags;

    [Inject] public IObjectResolver ObjectResolver;
    
    public override void OnAwake()
    {
        if (condtionalTasks.Length != 0)
        {
            foreach (var conditionalTask in condtionalTasks)
            {
                conditionalTask.Owner = Owner;
                conditionalTask.GameObject = gameObject;
                conditionalTask.Transform = transform;
                conditionalTask.OnAwake();
            }
        }
    }

    public override void OnStart()
    {
        if (condtionalTasks.Length != 0)
        {
            foreach (var conditionalTask in condtionalTasks)
            {
                ObjectResolver.Inject(conditionalTask);
                conditionalTask.OnStart();
            }
        }
    }
    
    public override TaskStatus OnUpdate()
    {
        var returnStatus = TaskStatus.Failure;
        if (condtionalTasks.Length != 0)
        {
            for (int i = 0; i < condtionalTasks.Length; ++i)
            {
                returnStatus = condtionalTasks[i].OnUpdate();
                if (inversionFlags != null && i < inversionFlags.Length && inversionFlags[i])
                {
                    returnStatus = InvertStatus(returnStatus);
                }

                if (returnStatus == TaskStatus.Failure)
                {
                    return TaskStatus.Failure;
                }
            }

            return returnStatus;
        }
        else
        {
            return TaskStatus.Failure;
        }
    }

    public override void OnEnd()
    {
        if (condtionalTasks.Length != 0)
        {
            foreach (var conditionalTask in condtionalTasks)
            {
                conditionalTask.OnEnd();
            }
        }
    }

    public override void OnReset()
    {
        condtionalTasks = new Conditional[0];
        inversionFlags = new bool[0];
    }
    
    private TaskStatus InvertStatus(TaskStatus inputStatus)
    {
        var invertedStatus = TaskStatus.Inactive;
        if (inputStatus == TaskStatus.Failure)
        {
            invertedStatus = TaskStatus.Success;
        }
        else if (inputStatus == TaskStatus.Success)
        {
            invertedStatus = TaskStatus.Failure;
        }

        return invertedStatus;
    }
}
