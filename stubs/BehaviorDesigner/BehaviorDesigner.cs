// Stand-in for Behavior Designer (BehaviorDesigner.Runtime): the BehaviorTree component and its source's root task, run as
// Behavior Designer runs a tree. When the tree starts (its Start, or an enable after that) every task gets its owner, game
// object and transform, and OnAwake once in the tree's life; then each frame's Update runs the tree from its root: a task
// entered gets OnStart, a leaf gets OnUpdate until it returns other than Running, then OnEnd; a parent task runs the child it
// names (CurrentChildIndex) while it CanExecute, hears each child's result (OnChildExecuted) and gives its own (OverrideStatus).
// A Running task is resumed on the next frame. A finished tree starts again from its root when RestartWhenComplete is set.
// Disabling the component ends the running tasks (OnEnd); enabling it again starts the tree from its root. Instantiating the
// object copies the tree with its own tasks (their serialized fields).
// Tasks: Task, Action, Conditional, ParentTask, Composite, the Sequence composite; TaskStatus; the attributes used.
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public class BehaviorSource
    {
        [SerializeField] Task rootTask;

        public Task RootTask { get => rootTask; set => rootTask = value; }
    }

    public abstract class Behavior : MonoBehaviour
    {
        [SerializeField] BehaviorSource _source = new BehaviorSource(); // copied with its tasks when the object is instantiated
        bool _started, _awoken, _running;

        /// <summary>Starts the tree again from its root once it has finished.</summary>
        public bool RestartWhenComplete { get; set; }

        public BehaviorSource GetBehaviorSource() => _source;

        /// <summary>Every task of the tree, depth first from the root (parents before their children).</summary>
        public List<T> FindTasks<T>() where T : Task
        {
            var found = new List<T>();
            void Walk(Task task)
            {
                if (task == null) return;
                if (task is T t) found.Add(t);
                if (task is ParentTask parent)
                    foreach (var child in parent.Children) Walk(child);
            }
            Walk(_source.RootTask);
            return found;
        }

        protected virtual void Start()
        {
            _started = true;
            EnableBehavior();
        }

        protected virtual void OnEnable()
        {
            if (_started) EnableBehavior();
        }

        protected virtual void OnDisable()
        {
            foreach (var task in FindTasks<Task>()) EndTask(task);
            _running = false;
        }

        void EnableBehavior()
        {
            if (_source.RootTask == null) return;
            if (!_awoken)
            {
                _awoken = true;
                foreach (var task in FindTasks<Task>())
                {
                    task.Owner = this;
                    task.GameObject = gameObject;
                    task.Transform = transform;
                    task.OnAwake();
                }
            }

            _running = true;
        }

        protected virtual void Update()
        {
            if (!_running || _source.RootTask == null) return;
            if (Execute(_source.RootTask) != TaskStatus.Running && !RestartWhenComplete) _running = false;
        }

        static TaskStatus Execute(Task task)
        {
            if (!task.isStarted)
            {
                task.isStarted = true;
                task.OnStart();
            }

            TaskStatus status;
            if (task is ParentTask parent)
            {
                status = TaskStatus.Inactive;
                while (task.isStarted && parent.CanExecute())
                {
                    status = Execute(parent.Children[parent.CurrentChildIndex()]);
                    if (status == TaskStatus.Running) return TaskStatus.Running;
                    parent.OnChildExecuted(status);
                }

                status = parent.OverrideStatus(status);
            }
            else
            {
                status = task.OnUpdate();
            }

            if (status != TaskStatus.Running) EndTask(task);
            return status;
        }

        static void EndTask(Task task)
        {
            if (!task.isStarted) return;
            task.isStarted = false;
            task.OnEnd();
        }
    }

    public class BehaviorTree : Behavior
    {
    }
}

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;
        internal bool isStarted;

        public Behavior Owner { get; set; }
        public string FriendlyName { get; set; }
        public GameObject GameObject { set => gameObject = value; }
        public Transform Transform { set => transform = value; }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        public virtual void OnEnd() { }
        public virtual void OnReset() { }
        public virtual void OnDrawGizmos() { }
        public virtual string OnDrawNodeText() => string.Empty;
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    public abstract class ParentTask : Task
    {
        [SerializeField] protected List<Task> children = new List<Task>();

        public List<Task> Children => children;

        public virtual int CurrentChildIndex() => 0;
        public virtual bool CanExecute() => true;
        public virtual void OnChildExecuted(TaskStatus childStatus) { }
        public virtual void OnConditionalAbort(int childIndex) { }
        public virtual TaskStatus OverrideStatus(TaskStatus status) => status;
    }

    public abstract class Composite : ParentTask { }

    /// <summary>Runs its children in order until one fails; gives the last child's result.</summary>
    public class Sequence : Composite
    {
        int _index;
        TaskStatus _status;

        public override int CurrentChildIndex() => _index;
        public override bool CanExecute() => _index < children.Count && _status != TaskStatus.Failure;

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            _index++;
            _status = childStatus;
        }

        public override void OnEnd()
        {
            _index = 0;
            _status = TaskStatus.Inactive;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { Tooltip = tooltip; }
        public string Tooltip { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category) { Category = category; }
        public string Category { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskDescriptionAttribute : Attribute
    {
        public TaskDescriptionAttribute(string description) { Description = description; }
        public string Description { get; }
    }
}
