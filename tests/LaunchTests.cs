/*
 * Starts the app through the harness and checks what a first launch leaves: the Main scene is
 * active with one 642-vertex sphere, the first-time message is logged, the welcome panel is shown
 * and the loading panel is hidden.
 */
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchLoadsMainWithOneSphereAndTheWelcome()
    {
        using App app = new App();
        Assert.Equal("Main", EngineHost.activeScene);
        ObjectsManager objects = App.Get<ObjectsManager>();
        Assert.Single(objects.objects);
        Assert.Equal(642, objects.objects[0].mesh.vertexCount);
        Assert.Contains("first time", app.Log.ToString());
        Assert.True(App.Get<Save_Load>().welcome.activeSelf);
        Assert.False(App.Get<Manager>().loading.activeSelf);
    }
}
