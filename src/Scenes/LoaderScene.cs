/*
 * The app's two scenes, registered by name: Loader, the first scene (loading screen with the custom
 * matcaps and alphas loader; it loads Main), and Main (MainScene.cs).
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene("Loader", Loader);
        EngineHost.RegisterScene("Main", MainScene.Build);
    }

    /// <summary>The root canvas the scripts look up by the name "Canvas".</summary>
    public static GameObject Canvas()
    {
        GameObject canvas = SceneKit.Node("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(uiCanvas));
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(720, 1280);
        SceneKit.Node("EventSystem", null, typeof(EventSystem));
        return canvas;
    }

    static void Loader()
    {
        Transform canvas = Canvas().transform;
        Loader loader = SceneKit.Add<Loader>("Loader", canvas);
        SceneKit.Fill(loader, loader.transform);
        AssetsLoader assets = SceneKit.Add<AssetsLoader>("AssetsLoader", canvas);
        SceneKit.Fill(assets, assets.transform);
    }
}
