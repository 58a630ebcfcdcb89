/*
 * A composite that runs each child in order whatever its result, then ends with Success if at
 * least one child succeeded and Failure otherwise. The cursor and the success flag are reset at
 * every start.
 */
using BehaviorDesigner.Runtime.Tasks;

[TaskDescription("Executes all children sequentially. Returns Success if any child succeeded, otherwise Failure. Never aborts early.")]
public class TryAllReturnAnySuccess : Composite
{
    private int _currentChildIndex = 0;
    private bool _anySuccess = false;

    public override void OnStart()
    {
        _currentChildIndex = 0;
        _anySuccess = false;
    }

    public override int CurrentChildIndex()
    {
        return _currentChildIndex;
    }

    public override bool CanExecute()
    {
        // Child execution stops once the cursor passes the last child. With no children nothing
        // runs and the task reports Failure.
        return _currentChildIndex < children.Count;
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        if (childStatus == TaskStatus.Success)
        {
            _anySuccess = true;
        }
        _currentChildIndex++;
    }

    public override void OnConditionalAbort(int childIndex)
    {
        // Not used – we ignore conditional aborts
    }

    /// <summary>
    /// Holds Running until every child has reported, e.g. child results Failure, Success, Failure
    /// give Success.
    /// </summary>
    public override TaskStatus OverrideStatus(TaskStatus status)
    {
        if (_currentChildIndex != children.Count)
        {
            return TaskStatus.Running;
        }

        return _anySuccess ? TaskStatus.Success : TaskStatus.Failure;
    }
}
