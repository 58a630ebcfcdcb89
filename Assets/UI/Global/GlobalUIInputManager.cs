/*
 * At Start, adds the global input handler components to its own GameObject, guided by the
 * serialized flags. A handler is added only when its flag is set and no such component already
 * exists. The confirm, cancel and delete handlers go through the injected resolver, so their
 * [Inject] fields are filled before their Start runs. If IInput was not injected, nothing is
 * added.
 */
using UnityEngine;
using VContainer;

public class GlobalUIInputManager : MonoBehaviour
{

    [Header("Global Input Handlers")]
    [SerializeField] private bool enableGlobalConfirmInput = true;
    [SerializeField] private bool enableGlobalCancelInput = true;
    [SerializeField] private bool enableGlobalDeleteInput = true;
    [SerializeField] private bool enableGlobalNavigationFeedback = false;

    [Inject] private IInput Input;
    [Inject] private IObjectResolver _resolver;

    private void Start()
    {
        if (Input == null)
        {
            _Logger.LogWarning(
                "GlobalUIInputManager: IInput is null, handlers will not be added.");
            return;
        }

        if (enableGlobalConfirmInput && GetComponent<GlobalConfirmInputHandler>() == null)
        {
            _resolver.Inject(gameObject.AddComponent<GlobalConfirmInputHandler>());
        }

        if (enableGlobalCancelInput && GetComponent<GlobalCancelInputHandler>() == null)
        {
            _resolver.Inject(gameObject.AddComponent<GlobalCancelInputHandler>());
        }

        if (enableGlobalDeleteInput && GetComponent<GlobalDeleteInputHandler>() == null)
        {
            _resolver.Inject(gameObject.AddComponent<GlobalDeleteInputHandler>());
        }

        if (enableGlobalNavigationFeedback && GetComponent<GlobalNavigationVisualFeedback>() == null)
        {
            // This component has no injected fields, so it skips the resolver; its
            // RequireComponent makes Unity add an EventSystem here if none exists.
            gameObject.AddComponent<GlobalNavigationVisualFeedback>();
        }
    }
}
