// Stand-in for Unity's UnityEngine.SceneManagement, written for this project: only the active scene's name.
namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
}

public static class SceneManager
{
    internal static Scene active;

    public static Scene GetActiveScene() => active;

    public static void LoadScene(string sceneName)
    {
        active = new Scene { name = sceneName };
        Debug.Log($"Loaded scene {sceneName}");
    }
}
