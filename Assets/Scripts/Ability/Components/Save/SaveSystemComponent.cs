/*
 * Fire-and-forget save: starts the injected SaveSystem's save without awaiting it.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using VContainer;
using VContainer.Unity;

public class SaveSystemComponent : MonoBehaviour
{
    [Inject] public SaveSystem SaveSystem;

    public void Save()
    {
        SaveSystem.Save().Forget();
    }
}
