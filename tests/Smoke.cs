using UnityEngine;
using Xunit;

public class Smoke
{
    [Fact]
    public void MenuLoads()
    {
        Host.Reset();
        Scenes.Register();
        Host.Load("Main Menu");
        Host.Step();
        Assert.True(Host.OnScreen("America"));
    }
}
