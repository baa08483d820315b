/*
 * Drives the climber scene through Host with scripted random rolls and checks the tower, block
 * placement, taps, the timer bar, recycling, game over, pause and restart. Rolls replaces
 * UnityEngine.Random.source so each Random.Range call takes the next listed value. StartClimber
 * installs it before Host.Start because the tower is already built when that first frame ends.
 * Most tests then press StartGameButton, tap with L or R, run frames, and compare TotemManager's
 * fields, the UI objects Host created and PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Climber.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Feeds Random.Range the given rolls in order, then real random ones.
class Rolls : System.Random
{
    readonly Queue<int> _rolls;

    public Rolls(params int[] rolls) => _rolls = new Queue<int>(rolls);

    /// <summary>
    /// A listed roll is returned without regard to minValue and maxValue, so a value outside the
    /// range still comes back as is.
    /// </summary>
    public override int Next(int minValue, int maxValue) => _rolls.Count > 0 ? _rolls.Dequeue() : base.Next(minValue, maxValue);
}

public class ClimberTests
{
    // Sprite 3 on every totem from the third up: no blocks anywhere.
    static readonly int[] Clear = { 3, 3, 3, 3, 3, 3, 3, 3 };

    static TotemManager StartClimber(params int[] rolls)
    {
        UnityEngine.Random.source = new Rolls(rolls);
        Host.Start("climber");
        return Host.Find<TotemManager>();
    }

    /// <summary>
    /// ToList takes the heights now, so a saved result stays fixed while the tower later moves.
    /// </summary>
    static IEnumerable<float> Heights(TotemManager manager) => manager.TotemList.Select(t => t.position.y).ToList();

    [Fact]
    public void TowerIsBuiltFromTheRecyclerUpward()
    {
        var manager = StartClimber();
        // Totem i sits at -4 + 1.5 i, from -4 up to 9.5; each one's BelowTotem is the one before,
        // and the first's is null.
        Assert.Equal(Enumerable.Range(0, 10).Select(i => -4 + 1.5f * i), Heights(manager));
        Assert.Equal(new Transform[] { null }.Concat(manager.TotemList.Take(9)), manager.TotemList.Select(t => t.GetComponent<TotemBehaviour>().BelowTotem));
        // The first two totems keep the prefab's sprite name, Totem, and carry no block.
        Assert.All(manager.TotemList.Take(2), t => Assert.Equal(".Totem", Host.BlockSide(t) + t.GetComponent<SpriteRenderer>().sprite.name));
        Assert.False(manager.GameOverPanel.activeSelf);
        Assert.True(manager.InGamePanel.activeSelf);
        Host.Step("StartGameButton");
        Assert.Equal(60, manager.TimerImage.rectTransform.sizeDelta.x);
    }

    [Fact]
    public void BlockChancesRiseWithEachMissAndEachBlockOnTheRight()
    {
        // Per totem: sprite, then on sprites 0-2 the block roll, then for a block the side roll.
        var manager = StartClimber(0, 59, 24, 3, 1, 60, 2, 69, 25, 0, 59, 49, 0, 60);
        // Traced from the rolls: totem 2 takes sprite 0, block roll 59 and side 24, giving L;
        // totem 3 takes sprite 3 and gets no block; totem 4 takes sprite 1 and 60, none; totem 5
        // takes sprite 2, 69 and side 25, giving R; totem 6 takes sprite 0, 59 and 49, giving L;
        // totem 7 takes sprite 0 and 60, none. So 59 blocks where 60 does not, yet 69 still blocks
        // after two bare totems.
        Assert.Equal("L..RL.", string.Concat(manager.TotemList.Skip(2).Take(6).Select(Host.BlockSide)));
        var blocked = manager.TotemList[5].GetChild(0);
        // The right-hand block on totem 5 uses Block2 and is turned 180 degrees about y.
        Assert.Equal(("Block2", 180f), (blocked.GetComponent<SpriteRenderer>().sprite.name, blocked.localRotation.eulerAngles.y));
        Assert.Equal(4, manager.TotemList[4].GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal("Totem3", manager.TotemList[3].GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void TapsWaitForStartGameButton()
    {
        var manager = StartClimber(Clear);
        // A tap before StartGameButton leaves state, score and the climber's x unchanged.
        Host.Step("R");
        Assert.Equal((GameState.Tutorial, 0, -1.955f), (manager.State, manager.Score, Host.Find<Player>().transform.position.x));
        Host.Step("StartGameButton");
        var tutorial = manager.TutorialPanel.GetComponent<Animator>();
        Assert.Equal((GameState.Playing, "MenuItem_SlideOut", 2f), (manager.State, tutorial.state, tutorial.speed));
    }

    [Fact]
    public void TapClimbsToThatSideScoresAndMovesTheTowerDown()
    {
        var manager = StartClimber(Clear);
        var player = Host.Find<Player>();
        Host.Step("StartGameButton");
        var heights = Heights(manager);
        Host.Step("R");
        // A right tap mirrors the climber to x 1.955, turns it 180 degrees about y and leaves its
        // collider off.
        Assert.Equal((1.955f, 180f, false), (player.transform.position.x, player.transform.localRotation.eulerAngles.y, player.GetComponent<Collider2D>().enabled));
        Assert.Equal("Climb", player.GetComponent<Animator>().state);
        Assert.Same(player.Climb, player.GetComponent<AudioSource>().playing);
        Assert.Equal(("1", 1f), (manager.ScoreText.text, manager.SpeedModifier));
        // Four frames later every totem and the background have moved down one step of 1.5.
        Host.Step("4");
        Assert.Equal(heights.Select(h => h - 1.5f), Heights(manager));
        Assert.Equal(-1.5f, manager.Background.position.y);
    }

    [Fact]
    public void TimeIsCappedAndTapsWhileTheTowerMovesOnlyScoreAndAddTime()
    {
        var manager = StartClimber(Clear);
        var bar = manager.TimerImage.rectTransform;
        Host.Step("StartGameButton");
        var heights = Heights(manager);
        Host.Step("L");
        Host.Step("1");
        // A tap at a full bar leaves it at 60, so time is capped at the bar's full width.
        Assert.Equal(60, bar.sizeDelta.x);
        Host.Step("L");
        Host.Step("L");
        Host.Step("60");
        Assert.Equal("3", manager.ScoreText.text);
        // Three taps score 3, but the taps made while the tower was still moving did not move it
        // further: it is down only one step.
        Assert.Equal(heights.Select(h => h - 1.5f), Heights(manager));
        float width = bar.sizeDelta.x;
        Host.Step("L");
        Host.Step("1");
        // A tap adds 11 frames of drain; two frames drained meanwhile.
        Assert.Equal(width + 30 * (11 / 60f - 0.02f), bar.sizeDelta.x, 3);
    }

    [Fact]
    public void SpeedRisesEveryThirtyPointsUpToFive()
    {
        var manager = StartClimber();
        // 29 points keep speed 1, the 30th makes it 2, and 230 stops at 5.
        manager.IncreaseScore(29);
        Assert.Equal(1, manager.SpeedModifier);
        manager.IncreaseScore(1);
        Assert.Equal(2, manager.SpeedModifier);
        manager.IncreaseScore(200);
        Assert.Equal(5, manager.SpeedModifier);
    }

    [Fact]
    public void TotemsThatDropBelowTheBottomGoOnTopWithANewBlock()
    {
        // After Clear, the rolls 0, 29 and 24 go to the first recycled totem: sprite 0 and a left
        // block using Block0.
        var manager = StartClimber(Clear.Concat(new[] { 0, 29, 24 }).ToArray());
        var bottom = manager.TotemList[0];
        var top = manager.TotemList[9];
        Host.Step("StartGameButton");
        for (int i = 0; i < 5; i++)
        {
            Host.Step("L");
            Host.Step("6");
        }
        Assert.Equal(new[] { bottom }, manager.TotemList.Skip(9));
        // The recycled totem goes 1.5 above the old top, which becomes its BelowTotem, and the
        // list stays sorted by height with the new bottom first.
        Assert.Equal(top.position.y + 1.5f, bottom.position.y);
        Assert.Same(top, bottom.GetComponent<TotemBehaviour>().BelowTotem);
        Assert.Equal(Heights(manager).OrderBy(h => h), Heights(manager));
        Assert.Equal(("L", "Block0"), (Host.BlockSide(bottom), bottom.GetChild(0).GetComponent<SpriteRenderer>().sprite.name));
        Assert.Same(manager.TotemList[0], manager.BottomTotem);
        // Nine more go on top, then this one again on sprite 3, which carries no block.
        UnityEngine.Random.source = new Rolls(Enumerable.Repeat(3, 10).ToArray());
        for (int i = 0; i < 10; i++) manager.Recycle(manager.TotemList[0].GetComponent<TotemBehaviour>());
        Host.Step("1");
        Assert.Equal(("Totem3", "."), (bottom.GetComponent<SpriteRenderer>().sprite.name, Host.BlockSide(bottom)));
    }

    [Fact]
    public void Recycle2KeepsTheSpriteAndPlacesABlockThreeTimesInTen()
    {
        var manager = StartClimber(Clear);
        var first = manager.TotemList[0];
        // The two calls spend these three rolls between them. The first totem ends with a left
        // block at local x -0.75 and keeps the prefab sprite name Totem, the second gets none, and
        // both move to the end of the list.
        UnityEngine.Random.source = new Rolls(70, 49, 69);
        manager.Recycle2(first.GetComponent<TotemBehaviour>());
        var second = manager.TotemList[0];
        manager.Recycle2(second.GetComponent<TotemBehaviour>());
        Assert.Equal(new[] { first, second }, manager.TotemList.Skip(8));
        Assert.Equal(("Totem", -0.75f), (first.GetComponent<SpriteRenderer>().sprite.name, first.GetChild(0).localPosition.x));
        Assert.Equal(".", Host.BlockSide(second));
    }

    [Fact]
    public void TimeDrainsWithTheBarsLeftEdgeFixedUntilItRunsOut()
    {
        var manager = StartClimber(Clear);
        var bar = manager.TimerImage.rectTransform;
        Host.Step("StartGameButton");
        Host.Step("L");
        Host.Step("31");
        // After 31 frames the bar is 51 wide, and its left edge, centre minus half the width,
        // stays at -30, where the full 60-wide bar began.
        Assert.Equal(51, bar.sizeDelta.x, 3);
        Assert.Equal(-30, bar.localPosition.x - bar.sizeDelta.x / 2, 3);
        // It is still playing after 165 more frames and over within the next 10.
        Host.Step("165");
        Assert.Equal(GameState.Playing, manager.State);
        Host.Step("10");
        Assert.Equal(GameState.GameOver, manager.State);
    }

    [Fact]
    public void ClimbingIntoABlockEndsTheGame()
    {
        // Rolls 0, 0, 0 put a left block on totem 2, so the first left climb hits it within four
        // frames.
        var manager = StartClimber(0, 0, 0);
        Host.Step("StartGameButton");
        Host.Step("L");
        Host.Step("4");
        Assert.Equal(GameState.GameOver, manager.State);
    }

    [Fact]
    public void ABlockMetWhileTheColliderIsOffAfterASwapCountsOnlyOnceItIsBack()
    {
        // The side roll 99 gives totem 2 a right block. Engine.Contacts skips disabled colliders
        // and remembers only pairs that touched in the last frame, so the overlap begun while the
        // climber's collider is off is reported once the collider is enabled again, three frames
        // later.
        var manager = StartClimber(0, 0, 99);
        var collider = Host.Find<Player>().GetComponent<Collider2D>();
        Host.Step("StartGameButton");
        Host.Step("R");
        Host.Step("4");
        Assert.Equal((false, GameState.Playing), (collider.enabled, manager.State));
        Host.Step("3");
        Assert.Equal(GameState.GameOver, manager.State);
    }

    [Fact]
    public void GameOverShowsTheScoreAndAddsEachRunToTheTotal()
    {
        // PlayerPrefs is static and kept across tests, so the total is read first and only its
        // growth is checked.
        int total = PlayerPrefs.GetInt("Score");
        // Two sets of Clear rolls, one for each run's tower.
        var manager = StartClimber(Clear.Concat(Clear).ToArray());
        var stdout = Console.Out;
        var log = new StringWriter();
        // Console output is captured because the stub's Debug.Log writes there, and the run is
        // expected to log GameOver.
        Console.SetOut(log);
        Host.Step("StartGameButton");
        Host.Step("L");
        Host.Step("6");
        Host.Step("R");
        Host.Step("250");
        Console.SetOut(stdout);
        Assert.Equal(GameState.GameOver, manager.State);
        Assert.Contains("GameOver", log.ToString());
        Assert.Same(manager.GameOverClip, manager.GetComponent<AudioSource>().playing);
        Assert.Equal("2", manager.GameOverPanel.transform.FindChild("Score").GetComponent<Text>().text);
        Assert.True(manager.GameOverPanel.activeSelf);
        Assert.Equal(("MenuItem_SlideIn", "MenuItem_SlideOut"), (manager.GameOverPanel.GetComponent<Animator>().state, manager.InGamePanel.GetComponent<Animator>().state));
        // The score of 2 from two climbs is added to the total, and after Restart a one-climb run
        // adds 1 more.
        Assert.Equal(total + 2, PlayerPrefs.GetInt("Score"));
        Host.Step("Restart");
        Host.Step("StartGameButton");
        Host.Step("L");
        Host.Step("250");
        Assert.Equal(total + 3, PlayerPrefs.GetInt("Score"));
    }

    [Fact]
    public void PauseAndUnPause()
    {
        var manager = StartClimber(Clear);
        var button = manager.PauseButton.GetComponent<Button>();
        var panel = manager.PausePanel.GetComponent<Animator>();
        Host.Step("StartGameButton");
        Host.Step("Pause");
        // Pausing stops time, disables the pause button and slides the pause panel in; unpausing
        // undoes all three.
        Assert.Equal((GameState.Paused, 0f, false, "MenuItem_SlideIn"), (manager.State, Time.timeScale, button.interactable, panel.state));
        Host.Step("UnPause");
        Assert.Equal((GameState.Playing, 1f, true, "MenuItem_SlideOut"), (manager.State, Time.timeScale, button.interactable, panel.state));
    }

    [Fact]
    public void RestartGivesAFreshTowerAndPlayNextLoadsTheNextLevel()
    {
        var manager = StartClimber(Clear);
        Host.Step("StartGameButton");
        Host.Step("L");
        Host.Step("Pause");
        Host.Step("Restart");
        var fresh = TotemManager.Instance;
        // The stub's == makes the destroyed old manager equal null; the reloaded scene has a new
        // one at score 0, in Tutorial, with time back at 1 and the tower again starting at -4.
        Assert.True(manager == null);
        Assert.Equal((0, GameState.Tutorial, 1f, -4f), (fresh.Score, fresh.State, Time.timeScale, fresh.TotemList[0].position.y));
        Host.Step("PlayNext");
        // PlayNext loads level 1, which Host's build list makes the catch scene.
        Assert.Equal(1, Application.loadedLevel);
    }
}
