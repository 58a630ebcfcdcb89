// Stand-in for Behavior Designer (BehaviorDesigner.Runtime): the smallest part the character needs (the BehaviorTree
// component it enables and disables, its source's root task, the Task base with its status); running a tree is the AI's part.
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorSource
    {
        public Task RootTask { get; set; }
    }

    public class BehaviorTree : Behaviour
    {
        readonly BehaviorSource _source = new BehaviorSource();

        public BehaviorSource GetBehaviorSource() => _source;
    }
}

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        public virtual void OnEnd() { }
    }

    public abstract class Action : Task { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { Tooltip = tooltip; }
        public string Tooltip { get; }
    }
}
