/*
 * Checks two state types against fixed inputs: a bill's vetoed and revised flags built from lists
 * of policy vetoes, and event ids, default time and the JSON export of another event's id.
 */
using System.Collections.Generic;
using Xunit;

public class StateTests
{
    /// <summary>
    /// Each flag becomes one policy, so Bill(true, false) is a two-policy bill with only the first
    /// policy vetoed.
    /// </summary>
    private static BillTaskState Bill(params bool[] vetoes)
    {
        List<BillTaskState.PolicyState> policies = new List<BillTaskState.PolicyState>();
        foreach (bool vetoed in vetoes)
            policies.Add(new BillTaskState.PolicyState { isVetoed = vetoed });
        return new BillTaskState(policies);
    }

    [Fact]
    public void BillAnswersAllVetoedAndRevised()
    {
        Assert.False(Bill(false, false).allPoliciesVetoed);
        Assert.False(Bill(false, false).isRevised);
        Assert.False(Bill(true, false).allPoliciesVetoed);
        Assert.True(Bill(true, false).isRevised);
        Assert.True(Bill(true, true).allPoliciesVetoed);
        // An empty bill counts as all vetoed but not as revised.
        Assert.True(Bill().allPoliciesVetoed);
        Assert.False(Bill().isRevised);
    }

    [Fact]
    public void EventIdsCountUpAndSurviveInJson()
    {
        EventState first = new EventState();
        EventState second = new EventState();
        Assert.True(first.id > 0);
        Assert.Equal(first.id + 1, second.id);
        Assert.Equal(-1, second.time);
        second.otherId = first.id;
        Assert.Equal(first.id, second.json["otherId"].AsInt);
    }
}
