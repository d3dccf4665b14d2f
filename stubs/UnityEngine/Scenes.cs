// Stand-in for the Unity engine (not the real engine): Scene and SceneManager.
namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

internal class SceneData
{
    public string name;
    public int state; // 0 being built, 1 loaded, 2 unloaded
}

public struct Scene
{
    internal SceneData d;
    internal Scene(SceneData d) => this.d = d;
    public string name => d?.name;
    public bool isLoaded => d?.state == 1;
    public bool IsValid() => d != null && d.state < 2;
}

public static class SceneManager
{
    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

    // Built at the next frame's step 2; done once built.
    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
        var op = new AsyncOperation();
        Engine.pending.Add((sceneName, mode, op));
        return op;
    }

    public static AsyncOperation UnloadSceneAsync(Scene scene)
    {
        if (!scene.IsValid()) return null;
        // Unloads at once and returns a finished operation; Unity's unload completes over later
        // frames.
        Engine.Unload(scene.d);
        return new AsyncOperation { isDone = true };
    }

    public static Scene GetSceneByName(string name) => new(Engine.scenes.Find(s => s.name == name));

    public static bool SetActiveScene(Scene scene)
    {
        if (!scene.isLoaded) return false;
        Engine.active = scene.d;
        return true;
    }
}
