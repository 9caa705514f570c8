/*
 * Checks the shared library pieces on their own. Events delivers each event type only to its own
 * listeners. CommandQueue and CommandScheduler step commands by elapsed time and by frame. Engine
 * runs Initialization so that its event fires from the first frame update rather than while the
 * object is built. The command tests use no host and need no setup. The Events and Engine tests
 * share static state and reset it before use.
 */
using System.Collections.Generic;
using CommandLibrary;
using UnityEngine;
using Xunit;

public class EventsTests : HostTest
{
    [Fact]
    public void ListenersHearOnlyTheirTypeUntilRemovedOrReset()
    {
        // Events.instance is static, so listeners from earlier tests are cleared before counting
        // starts.
        Events.ResetEvents();
        int resets = 0, loads = 0;
        Events.EventDelegate<ResetGameEvent> onReset = e => resets++;
        Events.instance.AddListener(onReset);
        Events.instance.AddListener<WebViewLoadCompleteEvent>(e => loads++);
        Events.instance.Raise(new ResetGameEvent());
        Assert.Equal((1, 0), (resets, loads));

        Events.instance.RemoveListener(onReset);
        // A second removal of a listener that is already gone must not throw.
        Events.instance.RemoveListener(onReset);
        Events.instance.Raise(new ResetGameEvent());
        Events.instance.Raise(new WebViewLoadCompleteEvent());
        Assert.Equal((1, 1), (resets, loads));

        // ResetEvents drops every listener, so the load count stays at 1.
        Events.ResetEvents();
        Events.instance.Raise(new WebViewLoadCompleteEvent());
        Assert.Equal(1, loads);
    }
}

public class CommandTests
{
    [Fact]
    public void QueueRunsInOrderAndCarriesLeftOverTime()
    {
        var log = new List<string>();
        var queue = new CommandQueue();
        queue.Enqueue(Commands.WaitForSeconds(1), Commands.Do(() => log.Add("a")), Commands.WaitForSeconds(1), Commands.Do(() => log.Add("b")));
        // 0.5 s is not enough for the 1 s wait. Adding 0.75 s makes 1.25 s, which ends the wait,
        // runs "a", and leaves 0.25 s over.
        Assert.False(queue.Update(0.5));
        Assert.False(queue.Update(0.75));
        Assert.Equal(new[] { "a" }, log);
        // 0.25 s were left over from the first wait, so 0.75 s more ends the second.
        Assert.True(queue.Update(0.75));
        Assert.Equal(new[] { "a", "b" }, log);
    }

    [Fact]
    public void WhileRepeatsASequenceUntilTheConditionFails()
    {
        int passes = 0;
        bool run = true;
        var queue = new CommandQueue();
        queue.Enqueue(Commands.While(() => run, Commands.Sequence(Commands.WaitForSeconds(1), Commands.Do(() => passes++))));
        // Seven updates of 0.5 s make 3.5 s, which completes three 1 s passes; the fourth is half
        // done.
        for (int i = 0; i < 7; i++) queue.Update(0.5);
        Assert.Equal(3, passes);
        run = false;
        // Update returns true once the loop has ended and the queue is empty.
        Assert.True(queue.Update(0.5));
    }

    [Fact]
    public void ChangeToEasesToItsEndValueAndWaitForFramesCountsUpdates()
    {
        float value = 2;
        var queue = new CommandQueue();
        queue.Enqueue(Commands.WaitForFrames(2), Commands.ChangeTo(new Ref<float>(() => value, v => value = v), 10, 1, Ease.Smooth()));
        // WaitForFrames(2) uses up these two updates whatever their length, and the 0.8 s they
        // carry does not start the ease.
        queue.Update(0.4);
        queue.Update(0.4);
        Assert.Equal(2, value);
        queue.Update(0.5);
        // 0.5 s into a 1 s ease with Smooth gives the midpoint: 2 + (10 - 2) × 0.5 = 6.
        Assert.Equal(6, value, 3);
        // The extra 0.7 s goes past the end, and the value lands exactly on 10.
        Assert.True(queue.Update(0.7));
        Assert.Equal(10, value);
    }

    [Fact]
    public void SchedulerRejectsNegativeTimeAndHoldsStillWhilePaused()
    {
        int done = 0;
        var scheduler = new CommandScheduler();
        scheduler.Add(Commands.Sequence(Commands.WaitForSeconds(1), Commands.Do(() => done++)));
        Assert.Throws<System.ArgumentOutOfRangeException>(() => scheduler.Update(-1));
        scheduler.Paused = true;
        // Time that passes while paused is not counted, so nothing has run yet.
        scheduler.Update(2);
        Assert.Equal(0, done);
        scheduler.Paused = false;
        scheduler.Update(2);
        scheduler.Update(2);
        // Although 4 s of updates pass, the sequence runs its action only once.
        Assert.Equal(1, done);
    }
}

public class EngineTests : HostTest
{
    [Fact]
    public void InitializationRaisesItsEventFromTheFirstUpdateNotFromStart()
    {
        Start();
        string raisedFrom = null;
        // The stack trace shows which method was running when the event was raised.
        Events.instance.AddListener<InitializationCompleteEvent>(e => raisedFrom = System.Environment.StackTrace);
        Engine.Build(() => new GameObject("Initialization").AddComponent<Initialization>());
        // Building the object must not raise the event.
        Assert.Null(raisedFrom);
        Engine.Frame();
        Assert.Contains("Initialization.Update", raisedFrom);
        Assert.DoesNotContain("Initialization.Start", raisedFrom);
    }
}
