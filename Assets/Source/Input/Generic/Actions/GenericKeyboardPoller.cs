/*
 * Polls keyboard keys through the legacy Input.GetKey API into Down or Up frame states for one
 * action enum, using the same clear, set and apply sequence as the joystick poller. Only IsEnabled
 * filters maps here; Assigned is not consulted.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GenericKeyboardPoller
{
    public static void PollActions<TAction>(
        IReadOnlyList<IKeyboardActionMap<TAction>> actionMaps,
        GenericActionStateHandler<TAction> stateHandler,
        bool forceNotify = false)
        where TAction : struct, System.Enum
    {
        stateHandler.ClearFrameStates();

        foreach (var actionMap in actionMaps)
        {
            if (!actionMap.IsEnabled)
            {
                continue;
            }

            var state = GetKeyState(actionMap.Key);
            stateHandler.SetFrameState(actionMap.Action, state);
        }

        stateHandler.ApplyFrameStates(forceNotify);
    }

    private static ActionButtonState GetKeyState(KeyCode keyCode)
    {
        return Input.GetKey(keyCode) ? ActionButtonState.Down : ActionButtonState.Up;
    }
}
