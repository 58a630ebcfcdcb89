// Stand-in for UnityEngine.Animator: keeps the parameters set on it (a trigger reads as a set bool); no state machine runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _bools = new();

        public void SetTrigger(string name) => _bools[name] = true;

        public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;
    }
}
