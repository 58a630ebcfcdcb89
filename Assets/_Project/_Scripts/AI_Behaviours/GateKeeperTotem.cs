using System.Collections.Generic;
using UnityEngine;
using VContainer;

/// <summary>A gate keeper's totem; the character's scope keeps the list of its spawned totems (ShouldSpawnTotemCondition counts
/// them): a totem injected by that scope joins the list and leaves it when destroyed.</summary>
public class GateKeeperTotem : MonoBehaviour
{
    private List<GateKeeperTotem> totems;

    [Inject]
    public void Construct(List<GateKeeperTotem> totems)
    {
        this.totems = totems;
        if (!totems.Contains(this)) totems.Add(this);
    }

    void OnDestroy() => totems?.Remove(this);
}
