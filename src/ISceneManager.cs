/// <summary>
/// Loads and unloads scenes kept as root GameObjects (see SceneManager).
/// </summary>
public interface ISceneManager
{
    void LoadScene(string sceneName);
    void ActiveLoadedScene(string sceneName);
    void PreloadScene(string sceneName);
    void UnloadScene(string sceneName);
}
