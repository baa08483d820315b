/*
 * Runs three xUnit tests on the flock scene, each starting it with Host.Start, advancing it with
 * Host.Step and then checking agent, target and Blood state read through GameManager.instance and
 * Host.Find.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class FlockTests
{
    [Fact]
    public void AgentsCloseOnTheTargetFacingItAndSettle()
    {
        Host.Start("flock");
        var manager = GameManager.instance;
        Host.Step("400");
        // Positions after 400 steps must match those after 60 more, so the flock has come to rest.
        var settled = manager.agents.Select(a => a.transform.position).ToList();
        Host.Step("60");
        Assert.Equal(settled, manager.agents.Select(a => a.transform.position));
        Assert.All(manager.agents, a => Assert.InRange(Vector3.Distance(a.transform.position, manager.targetPos), 1.3f, 1.5f));
        var toTarget = manager.targetPos - manager.agents[1].transform.position;
        // Expected facing is atan2(-x, y) in degrees, so a target straight above gives 0; compared
        // to 3 decimal places.
        Assert.Equal(Math.Atan2(-toTarget.x, toTarget.y) * 180 / Math.PI, manager.agents[1].transform.localRotation.eulerAngles.z, 3);
    }

    [Fact]
    public void LoneAgentsSteerStraightInAgentsInsideTheStartDistanceStayAndNeighboursKeepApart()
    {
        Host.Start("flock");
        var agents = GameManager.instance.agents;
        var target = GameManager.instance.targetPos;
        var step = agents[1].transform.position - new Vector3(7, 5, 0);
        var toTarget = target - new Vector3(7, 5, 0);
        step.Normalize();
        toTarget.Normalize();
        // A zero gap between the unit vectors means agent 1 moved exactly along the line from (7,
        // 5, 0) toward the target.
        Assert.Equal(0, Vector3.Distance(step, toTarget), 4);
        var near = target + new Vector3(1, 0, 0);
        agents[2].transform.position = near;
        Host.Step("60");
        Assert.Equal(near, agents[2].transform.position);
        Assert.True(Vector3.Distance(agents[0].transform.position, agents[4].transform.position) > 1.4f);
    }

    [Fact]
    public void SpawnedBloodLiesAtTheAgentUntilItsTimerRunsOut()
    {
        UnityEngine.Random.source = new Rolls(1);
        Host.Start("flock");
        var at = GameManager.instance.agents[0].transform.position;
        Host.Step("SpawnBlood");
        var blood = Host.Find<Blood>();
        Assert.Equal(at, blood.transform.position);
        Host.Step("70");
        // Unity's overloaded == reports a destroyed object as null, so the Blood disappears
        // between 70 and 75 steps.
        Assert.False(blood == null);
        Host.Step("5");
        Assert.True(blood == null);
    }
}
