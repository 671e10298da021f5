// Stand-in for Unity's SceneManager (engine not on these machines): scenes are builders registered
// by name (src/Scenes); an asynchronous load reaches 0.9 over a few frames and activates once
// allowSceneActivation is set: the old scene's objects go and the new scene's builder runs.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            EngineHost.pendingScene = sceneName;
            EngineHost.pendingOperation = op;
            return op;
        }

        internal static void Advance()
        {
            AsyncOperation op = EngineHost.pendingOperation;
            if (op == null) return;
            if (op.progress_ < 0.9f)
            {
                op.progress_ = Mathf.Min(0.9f, op.progress_ + 0.3f);
                return;
            }
            if (!op.allowSceneActivation) return;
            EngineHost.pendingOperation = null;
            EngineHost.LoadScene(EngineHost.pendingScene);
            op.progress_ = 1f;
            op.done = true;
        }
    }
}
