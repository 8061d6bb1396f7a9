/*
 * Exercises the Utils helpers through results a test can see: state machine enter and exit order,
 * priority queue ordering, one-shot and looping timers, weighted random picks, shuffling, a cubic
 * Bezier point and transform searches. Step and Weighted supply just enough FSM.State and
 * IWeighted behaviour, and Step records its calls in a shared log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;
using Xunit;

public class UtilsTests
{
    private class Step : FSM.State
    {
        public readonly List<string> log;
        public readonly string name;
        public FSM.State next;

        public Step(string name, List<string> log) { this.name = name; this.log = log; }
        public override void Enter() { log.Add("enter " + name); }
        public override void Exit() { log.Add("exit " + name); }
        public override FSM.State Update() { return next; }
    }

    [Fact]
    public void FsmEntersAndExitsOnSetAndOnUpdate()
    {
        List<string> log = new List<string>();
        Step a = new Step("a", log), b = new Step("b", log);
        FSM fsm = new FSM(a);
        fsm.OnStateEnter += s => log.Add("heard " + ((Step)s).name);
        // The first Update enters a, and the expected log has no heard line for it, so
        // OnStateEnter is raised only on the later transition.
        fsm.Update();
        Assert.Equal(new[] { "enter a" }, log);
        a.next = b;
        // a.Update returns b, so this Update exits a, enters b and then raises OnStateEnter, in
        // that order.
        fsm.Update();
        Assert.Same(b, fsm.state);
        fsm.state = null;
        Assert.Equal(new[] { "enter a", "exit a", "enter b", "heard b", "exit b" }, log);
        // With no state left, Update must return without throwing.
        fsm.Update();
    }

    [Fact]
    public void PriorityQueueGivesLowestFirstAndNewestOfTies()
    {
        PriorityQueue<string> queue = new PriorityQueue<string>();
        queue.Enqueue("late", 5);
        queue.Enqueue("a", 2);
        queue.Enqueue("b", 2);
        queue.Enqueue("early", 1);
        Assert.Equal("early", queue.Peek());
        // Lower priority values come out first; a and b tie at 2, and b, enqueued later, comes out
        // before a.
        Assert.Equal(new[] { "early", "b", "a", "late" }, new[] { queue.Dequeue(), queue.Dequeue(), queue.Dequeue(), queue.Dequeue() });
        Assert.Equal(0, queue.Count);
    }

    [Fact]
    public void TimerFinishesOnceAndLoopsWhenAsked()
    {
        int done = 0;
        Timer once = new Timer(1, true);
        once.onComplete += t => done++;
        once.Update(0.6f);
        Assert.Equal(0.6f, once.percent, 3);
        // The total of 1.8 passes the duration of 1, yet onComplete fires once and the timer
        // stops.
        once.Update(0.6f);
        once.Update(0.6f);
        Assert.True(once.complete);
        Assert.False(once.active);
        Assert.Equal(1, done);

        Timer loop = new Timer(1, false, true);
        loop.onComplete += t => done++;
        // This timer was built without starting, so Update(2) leaves the count at 1.
        loop.Update(2);
        Assert.Equal(1, done);
        loop.Start();
        loop.Update(0.9f);
        loop.Update(0.3f);
        // 0.9 plus 0.3 is 1.2; the looping timer resets time to 0 instead of carrying 0.2 over,
        // stays active and completes once.
        Assert.Equal(0, loop.time);
        Assert.True(loop.active);
        Assert.Equal(2, done);
    }

    private class Weighted : IWeighted
    {
        public int weight;
        public int GetWeight() { return weight; }
    }

    [Fact]
    public void WeightedPicksOnlyLandOnWeightedItems()
    {
        Weighted heavy = new Weighted { weight = 3 };
        List<Weighted> items = new List<Weighted> { new Weighted(), heavy, new Weighted() };
        for (int i = 0; i < 50; i++)
        {
            // Zero-weight entries are never chosen, so with weights 0, 4, 0 every pick is index 1.
            Assert.Equal(1, Util.WeightedIndex(new List<int> { 0, 4, 0 }));
            Assert.Same(heavy, Util.WeightedChoice(items));
        }
        Random.InitState(1);
        int[] counts = new int[2];
        for (int i = 0; i < 1000; i++)
            counts[Util.WeightedIndex(new List<int> { 1, 3 })]++;
        // With weights 1 and 3 the expected share is 3/4, about 750 of 1000 picks, and the seed
        // makes the run repeatable.
        Assert.InRange(counts[1], 650, 850);
    }

    [Fact]
    public void ShuffleKeepsEveryItem()
    {
        List<int> list = Util.GetIntList(20);
        Util.ShuffleList(list);
        Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(x => x));
        // The sorted check proves nothing was lost or duplicated, and this line checks that the
        // order changed.
        Assert.NotEqual(Enumerable.Range(0, 20), list);
    }

    [Fact]
    public void BezierPassesEndsAndMidpoint()
    {
        Vector3 p0 = new Vector3(0, 0, 0), p1 = new Vector3(0, 8, 0), p2 = new Vector3(8, 8, 0), p3 = new Vector3(8, 0, 0);
        Assert.Equal(p0, Util.CalculateBezierPoint(0, p0, p1, p2, p3));
        Assert.Equal(p3, Util.CalculateBezierPoint(1, p0, p1, p2, p3));
        // At t = 0.5 the cubic weights are 1, 3, 3, 1 over 8: x = (0+0+24+8)/8 = 4 and y =
        // (0+24+24+0)/8 = 6.
        Assert.Equal(new Vector3(4, 6, 0), Util.CalculateBezierPoint(0.5f, p0, p1, p2, p3));
    }

    [Fact]
    public void FindChildSearchesDepthFirstAndCountsActiveChildren()
    {
        Engine.Reset();
        GameObject root = new GameObject("root");
        GameObject a = new GameObject("a"), deep = new GameObject("x"), b = new GameObject("x");
        a.transform.SetParent(root.transform);
        deep.transform.SetParent(a.transform);
        b.transform.SetParent(root.transform);
        // Two children are named x; the one under a is found first because the search goes down
        // into a before it visits b.
        Assert.Same(deep.transform, Util.FindChildRecursively(root.transform, "x"));
        Assert.Same(root.transform, Util.FindChildRecursively(root.transform, "root"));
        Assert.Null(Util.FindChildRecursively(root.transform, "none"));
        Util.ToggleChildren(root.transform, false);
        b.SetActive(true);
        // Only b is active among root's direct children, and deep stays active, so ToggleChildren
        // changes direct children only.
        Assert.Equal(1, Util.GetActiveChildCount(root.transform));
        Assert.True(deep.activeSelf);
    }
}
