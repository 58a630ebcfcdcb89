using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;
using VContainer;

// Opens a scene over its own (the game menu, the map) when the action is pressed while its own scene is the active one;
// the opened scene returns with PopScene.
public class SceneOpener : MonoBehaviour
{
    [Inject] public IInput Input;
    [Inject] public LevelLoader LevelLoader;
    [Inject] public LevelLoaderData LevelLoaderData;

    [SerializeField] private SceneName sceneToOpen = SceneName.GameUIScene;
    [SerializeField] private UIAction action = UIAction.ToggleMenu;

    private void Start()
    {
        // The owning scene's name must parse as a SceneName, or Enum.Parse throws on each press.
        // It is parsed on every press, and presses while another scene is active are dropped.
        Input.GetAction(action)
            .Pressed()
            .Where(_ => System.Enum.Parse<SceneName>(gameObject.scene.name).IsActive(LevelLoaderData))
            .Subscribe(_ => LevelLoader.PushScene(sceneToOpen).Forget())
            .AddTo(this);
    }
}
