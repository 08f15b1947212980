/*
 * Tests start the host program afresh through Run.Start, which resets the engine and uses a new
 * temporary data folder, then check startup state and back-key handling against the recorded
 * Android calls.
 */
using System;
using System.Linq;
using ObbeLio;
using UnityEngine;
using Xunit;

public class StartTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this deletes each test's data folder.
    /// </summary>
    public void Dispose() => Run.End();

    [Fact]
    public void StartUpShowsTheDefaultSceneAndStartsTheAvatarFramework()
    {
        GameManagerEx gm = Run.Start();

        Assert.Equal("defaultScene", gm.curScene.name);
        Assert.Same(gm.defaultSceneTex, gm.camera2dObj.GetComponent<Skybox>().material.GetTexture("_FrontTex"));
        // Take(3) means only the first three recorded calls must match, in this order.
        Assert.Equal(new[] { "makeVideoFragment.hideHeadTop()", "makeVideoFragment.resetCameraPos(False)", "makeVideoFragment.showCameraAdajust(False)" }, Run.Calls.Take(3));
        CharacterManager characters = AppFacade.Instance.GetManager<CharacterManager>("CharacterManager");
        Assert.NotNull(characters.Get("female"));
        Assert.NotNull(characters.Get("male"));
        Assert.Contains("activity.unityInitComplte()", Run.Calls);

        // A second init, with the base heads already registered, reports complete again.
        Run.Calls.Clear();
        GameController.Instance.OnInitOK();
        Assert.Contains("activity.unityInitComplte()", Run.Calls);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void BackKeyGoesBack()
    {
        Run.Start();

        Input.SetKeyUp(KeyCode.Escape);
        // Runs one frame so the Escape key-up is handled before the last call is checked.
        Engine.Tick();

        Assert.Equal("makeVideoFragment.goBack()", Run.Calls.Last());
    }
}
