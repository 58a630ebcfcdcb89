public class MainCharacterSceneManager : SceneManagerBase
{

}
