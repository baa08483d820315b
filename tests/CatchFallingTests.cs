/*
 * Checks the catch and falling scenes through Host: the catcher's movement and its limits, the
 * shared menu buttons, and the rock that turns into a totem.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CatchFallingTests
{
    static Transform StartCatch()
    {
        Host.Start("catch");
        return Host.Find<CatchPlayerControl>().transform;
    }

    [Fact]
    public void CatcherMovesTowardTheHeldSide()
    {
        var catcher = StartCatch();
        Host.Step("L");
        Host.Step("L");
        // Two left frames give -0.1 and one right frame brings it back to -0.05, so each frame
        // moves 0.05, which is the catcher's speed 3 times one frame's deltaTime of 1/60.
        Assert.Equal(-0.1f, catcher.position.x, 4);
        Host.Step("R");
        Assert.Equal(-0.05f, catcher.position.x, 4);
    }

    [Fact]
    public void CatcherIgnoresUiPressesAndTheCentreAndStopsPastTheBound()
    {
        var catcher = StartCatch();
        // With no touches the mouse, pointer -1, is over the UI, so L is ignored; with a touch of
        // fingerId 0 that touch is over it, so R is ignored; M, the centre column, then moves
        // nothing.
        EventSystem.pointerOverUI = true;
        Host.Step("L");
        Input.touches = new[] { new Touch { fingerId = 0 } };
        Host.Step("R");
        Input.touches = new Touch[0];
        EventSystem.pointerOverUI = false;
        Host.Step("M");
        Assert.Equal(0, catcher.position.x);
        for (int i = 0; i < 40; i++) Host.Step("L");
        // Forty left frames at 0.05 would reach -2, so ending between -1.75 and -1.68 shows the
        // catcher stops at a bound.
        Assert.InRange(catcher.position.x, -1.75f, -1.68f);
    }

    [Theory]
    [InlineData("catch")]
    [InlineData("falling")]
    public void MenuPausesRestartsMovesOnAndQuits(string scene)
    {
        Host.Start(scene);
        int level = Application.loadedLevel;
        dynamic menu = level == 1 ? Host.Find<CatchMenuManager>() : Host.Find<FallingMenuManager>();
        Assert.True(menu.ekranGUI.activeSelf);
        Assert.False(menu.pauseGUI.activeSelf);
        Host.Step("PauseController");
        // Putting timeScale back to 1 after the click shows that the 0 asserted after the next
        // frame is written during that frame.
        Time.timeScale = 1;
        Host.Step("1");
        Assert.Equal(0, Time.timeScale);
        Assert.True(menu.pauseGUI.activeSelf);
        Assert.False(menu.ekranGUI.activeSelf);
        Host.Step("PauseController");
        Assert.Equal(1, Time.timeScale);
        Host.Step("Restarter");
        // Restarter reloads the scene, and the stub's == makes the destroyed menu equal null.
        Assert.True(menu == null);
        Host.Step("Exit");
        Assert.True(Application.quitting);
        Host.Step("NextLevel");
        // NextLevel loads the next index in Host's build list: catch 1 goes to falling 2, and
        // falling 2 to flock 3.
        Assert.Equal(level + 1, Application.loadedLevel);
    }

    [Fact]
    public void RockShrinksThenTurnsIntoATotemInItsPlace()
    {
        Host.Start("falling");
        var rock = Host.Find<FallingRock>();
        var place = rock.transform.position;
        var parent = rock.transform.parent;
        Host.Step("60");
        // After 60 frames the rock's x scale equals its counter, set to 3 by Host and now between
        // 1.9 and 2.
        Assert.Equal(rock.fallingCounter, rock.transform.localScale.x);
        Assert.InRange(rock.fallingCounter, 1.9f, 2f);
        Host.Step("60");
        Assert.True(rock == null);
        // The inactive Totem prefab is skipped, so this finds the totem put where the rock was,
        // under the same Level parent.
        var totem = Host.Find<SpriteRenderer>().transform;
        Assert.Equal(place, totem.position);
        Assert.Same(parent, totem.parent);
    }
}
