/*
 * Exercises the framework parts the game code relies on: named step queues in Util, event dispatch
 * in AppFacade, and message commands that build panels. The queue test runs without starting the
 * program; the others call Run.Start, and Dispose ends the run. seen records handler calls in
 * order, so a test can check the exact dispatch sequence.
 */
using System;
using System.Collections.Generic;
using ObbeLio;
using UnityEngine;
using Xunit;

public class FrameworkTests : IDisposable
{
    public void Dispose() => Run.End();

    readonly List<string> seen = new List<string>();

    /// <summary>
    /// A named method rather than a lambda, so the same delegate can be passed to
    /// RemoveEventCommand.
    /// </summary>
    void Second(UEvent e)
    {
        seen.Add("second:" + e.eventParams);
    }

    [Fact]
    public void AQueueIsDoneOnlyOnItsLastReportIgnoresStraysAndIsReplacedByAReAdd()
    {
        // Registers a queue of three step types under a name. GetQueueType returns true only for
        // the report that completes that queue.
        Util.AddQueueType("CharacterEventList", typeof(CharacterSkinHead), typeof(CharacterAsset), typeof(CharacterAnim));
        // A second CharacterAsset report, a type not in the queue and an unknown queue name all
        // return false.
        Assert.False(Util.GetQueueType("CharacterEventList", typeof(CharacterAsset)));
        Assert.False(Util.GetQueueType("CharacterEventList", typeof(CharacterAsset)));
        Assert.False(Util.GetQueueType("CharacterEventList", typeof(CharacterHairGlass)));
        Assert.False(Util.GetQueueType("NoSuchQueue", typeof(CharacterAnim)));

        // Adding the name again replaces the queue. HairGlass reports first, Anim then completes
        // it and returns true, and a further Anim finds nothing left.
        Util.AddQueueType("CharacterEventList", typeof(CharacterAnim), typeof(CharacterHairGlass));
        Assert.False(Util.GetQueueType("CharacterEventList", typeof(CharacterSkinHead)));
        Assert.False(Util.GetQueueType("CharacterEventList", typeof(CharacterHairGlass)));
        Assert.True(Util.GetQueueType("CharacterEventList", typeof(CharacterAnim)));
        Assert.False(Util.GetQueueType("CharacterEventList", typeof(CharacterAnim)));
    }

    [Fact]
    public void EventsRunInOrderOverASnapshotWithNestedSendsAndRemovalDuringDispatch()
    {
        Run.Start();
        object target = new object();
        object payload = new object();
        AppFacade.Instance.RegisterEventCommand("EventA", e =>
        {
            seen.Add("first");
            Assert.Same(payload, e.eventParams);
            Assert.Same(target, e.target);
            // Second is removed while EventA is dispatching, yet it still runs this time; the new
            // late handler waits for the next send.
            AppFacade.Instance.RemoveEventCommand("EventA", Second);
            AppFacade.Instance.RegisterEventCommand("EventA", l => seen.Add("late"));
            AppFacade.Instance.SendEventCommand(new UEvent("EventB", "nested"));
        });
        AppFacade.Instance.RegisterEventCommand("EventA", Second);
        AppFacade.Instance.RegisterEventCommand("EventB", e => seen.Add("B:" + e.eventParams));

        AppFacade.Instance.SendEventCommand(new UEvent("EventA", payload, target));
        // EventB runs at once inside the first handler, before Second is reached.
        Assert.Equal(new[] { "first", "B:nested", "second:" + payload }, seen);
        seen.Clear();
        AppFacade.Instance.SendEventCommand(new UEvent("EventA", payload, target));
        // The second send sees the changed list: Second is gone and late runs last.
        Assert.Equal(new[] { "first", "B:nested", "late" }, seen);

        // Sending, or removing a handler, on a name nobody listens to has to pass quietly.
        AppFacade.Instance.SendEventCommand(new UEvent("EventNobodyListensTo"));
        AppFacade.Instance.RemoveEventCommand("EventNobodyListensTo", Second);
    }

    [Fact]
    public void EachSendRunsANewCommandAndARemovedNameKeepsTheHandlersItsCommandsRegistered()
    {
        Run.Start();
        AppFacade.Instance.RegisterCommand("GeneratePhotoPanelCtrl", typeof(GeneratePhotoPanelCtrl));
        // Each send builds a new command and panel. The comma-separated arguments come from the
        // second send, which leaves c in TxtMessage1.
        AppFacade.Instance.SendMessageCommand("GeneratePhotoPanelCtrl", "f,a,b");
        AppFacade.Instance.SendMessageCommand("GeneratePhotoPanelCtrl", "m,c,d");
        AppFacade.Instance.RemoveCommand("GeneratePhotoPanelCtrl");
        // After RemoveCommand this send builds nothing, so two panels remain.
        AppFacade.Instance.SendMessageCommand("GeneratePhotoPanelCtrl", "f,e,f");
        AppFacade.Instance.RegisterMultiEventCommand(new[] { typeof(BackImagePanelCtrl) });
        AppFacade.Instance.RemoveMultiEventCommand(new[] { typeof(BackImagePanelCtrl) });
        // The type was removed before the send, so no BackImagePanel is created.
        AppFacade.Instance.SendMultiEventCommand(new[] { typeof(BackImagePanelCtrl) });

        Transform canvas = GameObject.Find("ButtonCanvas").transform;
        Assert.Equal(2, canvas.childCount);
        Assert.Equal("c", GeneratePhotoPanel.TxtMessage1.text);
        Assert.Null(GameObject.Find("GuiCamera/BackImagePanel"));

        // Each command's close handler outlives the removed name and closes its own panel.
        AppFacade.Instance.SendEventCommand(new UEvent("DispatchDestoryObj"));
        Engine.Tick();
        // Both panels are closed after one tick.
        Assert.Equal(0, canvas.childCount);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }
}
