using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Climber.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part of the Unity engine: the build list with each scene built as its scene file
/// would, the user's input, and a line of what the screen shows.
/// </summary>
public static class Host
{
    /// <summary>
    /// A scene's index here is its level number, so this order must match the builders that Start
    /// puts in Application.scenes: climber 0, catch 1, falling 2, flock 3, which Describe switches
    /// on.
    /// </summary>
    public static readonly string[] Scenes = { "climber", "catch", "falling", "flock" };

    public static void Start(string scene)
    {
        Application.scenes = new List<Action> { Climber, Catch, Falling, Flock };
        Application.quitting = false;
        Time.timeScale = 1;
        EventSystem.pointerOverUI = false;
        Input.touches = new Touch[0];
        // LoadLevel only records the index, and the Frame below does the load; a name not in
        // Scenes gives -1, which logs an error, loads nothing and leaves any previous scene's
        // objects running.
        Application.LoadLevel(Array.IndexOf(Scenes, scene));
        Engine.Frame();
    }

    /// <summary>
    /// L, R or M: a press on the left half, the right half or the centre column for one frame; a
    /// number: that many frames; any other word: a click on the button that calls the public
    /// method of that name, then one frame.
    /// </summary>
    public static void Step(string step)
    {
        // A number is tested first, so "1" means one frame and never a side; zero or a negative
        // count runs no frame.
        if (int.TryParse(step, out int frames))
        {
            for (int i = 0; i < frames; i++) Engine.Frame();
            return;
        }
        int side = "LMR".IndexOf(step);
        if (step.Length == 1 && side >= 0)
        {
            // L, M and R give x 200, 400 and 600 on the 800-wide screen. Held stays set for
            // exactly the one frame below, and Frame clears down at its end.
            Input.mousePosition = new Vector3(Screen.width * (side + 1) / 4f, 100, 0);
            Input.held = Input.down = true;
        }
        else
        {
            // DeclaredOnly skips inherited methods such as those of MonoBehaviour, and
            // FindObjectsOfType sees only scripts on active objects, so a method on a hidden panel
            // is not found. The first match in object creation order is invoked with no arguments.
            var button = Object.FindObjectsOfType(typeof(MonoBehaviour)).FirstOrDefault(s => s.GetType().GetMethod(step, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) != null);
            if (button == null) Console.WriteLine("no button " + step);
            else button.GetType().GetMethod(step).Invoke(button, null);
        }
        Engine.Frame();
        Input.held = false;
    }

    /// <summary>
    /// Through the stub's FindObjectOfType this gives the first match on an active object, or null
    /// when there is none.
    /// </summary>
    public static T Find<T>() where T : Object => (T)Object.FindObjectOfType(typeof(T));

    public static string Describe()
    {
        string line;
        switch (Application.loadedLevel)
        {
            case 0:
                var manager = Find<TotemManager>();
                var climber = Find<Player>().transform.position;
                // Only totems more than half a Distance above the climber count, lowest first and
                // at most five. With Distance 1.5 and the climber at y -2.5, that means totems
                // above y -1.75.
                var rows = manager.TotemList.Where(t => t.position.y > climber.y + manager.Distance / 2).OrderBy(t => t.position.y).Take(5)
                    .Select(BlockSide);
                line = $"{manager.State} score {manager.ScoreText.text ?? "-"} bar {manager.TimerImage.rectTransform.sizeDelta.x:0.0} climber {(climber.x < 0 ? "left" : "right")} blocks above {string.Join(" ", rows)}";
                if (manager.GameOverPanel.activeSelf)
                    line += $" | game over panel score {manager.GameOverPanel.transform.FindChild("Score").GetComponent<Text>().text} total {PlayerPrefs.GetInt("Score")}";
                break;
            case 1:
                line = $"catcher x {Find<CatchPlayerControl>().transform.position.x:0.00} pause {Find<CatchMenuManager>().isPause}";
                break;
            case 2:
                var rock = Find<FallingRock>();
                var totem = Find<SpriteRenderer>();
                // The stub's == makes a destroyed rock equal null, so once the rock is gone the
                // totem is reported; Find<SpriteRenderer> skips the inactive Totem prefab and
                // finds the instantiated copy.
                line = rock != null ? $"rock scale {rock.transform.localScale.x:0.00}" : $"totem at {Show(totem.transform.position)} under {totem.transform.parent.gameObject.name}";
                break;
            default:
                var target = GameManager.instance.targetPos;
                // The Blood prefabs are inactive, so only their active copies are counted.
                var bloods = Object.FindObjectsOfType(typeof(Blood));
                line = string.Join(" ", GameManager.instance.agents.Select(a => $"{Show(a.transform.position)} d {Vector3.Distance(a.transform.position, target):0.00}"))
                    + $" | bloods {bloods.Length} " + string.Join(" ", bloods.Select(b => Show(((Blood)b).transform.position)));
                break;
        }
        return line + $" | timeScale {Time.timeScale}" + (Application.quitting ? " | quit" : "");
    }

    // Which side of a totem holds a block: L, R, or . for none.
    public static string BlockSide(Transform totem) => totem.childCount == 0 ? "." : totem.GetChild(0).localPosition.x < 0 ? "L" : "R";

    /// <summary>
    /// Only x and y, to two decimals; z is dropped.
    /// </summary>
    static string Show(Vector3 v) => $"({v.x:0.00}, {v.y:0.00})";

    /// <summary>
    /// Prefabs stay inactive, so their scripts never get Awake or Update and their colliders never
    /// touch; Instantiate copies one and activates the copy. The sprite takes the prefab's name,
    /// which the tests read back.
    /// </summary>
    static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        prefab.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        return prefab;
    }

    /// <summary>
    /// The object starts at the origin and the parent setter keeps its world position, so a child
    /// of a moved parent gets the opposite of the parent's position as its local offset.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        var component = new GameObject(name).AddComponent<T>();
        component.transform.parent = parent;
        return component;
    }

    static void Climber()
    {
        var totem = Prefab("Totem");
        totem.AddComponent<TotemBehaviour>();
        var block = Prefab("Block");
        // Block and climber boxes are both 1 by 1, so Engine.Contacts reports them touching when
        // their centres are less than 1 apart on both axes.
        block.AddComponent<Collider2D>().size = new Vector2(1, 1);
        var managerObject = new GameObject("TotemManager");
        managerObject.AddComponent<AudioSource>();
        var manager = managerObject.AddComponent<TotemManager>();
        manager.GameOverClip = new AudioClip { name = "GameOver" };
        manager.PoolItemCount = 10;
        manager.Distance = 1.5f;
        manager.TimeLimit = 2;
        manager.NextLevel = 1;
        manager.TotemPrefab = totem.transform;
        manager.BlockPrefab = block.transform;
        for (int i = 0; i < 4; i++) manager.TotemSpriteList.Add(new Sprite { name = "Totem" + i });
        for (int i = 0; i < 3; i++) manager.BlockSpriteList.Add(new Sprite { name = "Block" + i });
        manager.Recycler = new GameObject("Recycler").transform;
        manager.Recycler.position = new Vector3(0, -4, 0);
        manager.Background = new GameObject("Background").transform;
        manager.TutorialPanel = Add<Animator>("TutorialPanel").gameObject;
        manager.InGamePanel = Add<Animator>("InGamePanel").gameObject;
        manager.GameOverPanel = Add<Animator>("GameOverPanel").gameObject;
        manager.PausePanel = Add<Animator>("PausePanel").gameObject;
        // Describe and the tests find the game over score by this child name.
        Add<Text>("Score", manager.GameOverPanel.transform);
        manager.PauseButton = Add<Button>("PauseButton", manager.InGamePanel.transform).gameObject;
        manager.ScoreText = Add<Text>("ScoreText", manager.InGamePanel.transform);
        manager.TimerImage = Add<Image>("TimerImage", manager.InGamePanel.transform);
        var climber = new GameObject("Player");
        // The climber starts left of centre at x -1.955; ClimberTests expects a right climb to put
        // it at +1.955.
        climber.transform.position = new Vector3(-1.955f, -2.5f, 0);
        climber.AddComponent<Player>().Climb = new AudioClip { name = "Climb" };
        climber.AddComponent<Animator>();
        climber.AddComponent<AudioSource>();
        climber.AddComponent<Collider2D>().size = new Vector2(1, 1);
    }

    static void Catch()
    {
        new GameObject("Catcher").AddComponent<CatchPlayerControl>().speed = 3;
        Menu(new GameObject("MenuManager").AddComponent<CatchMenuManager>());
    }

    static void Falling()
    {
        var totem = Prefab("Totem");
        var level = new GameObject("Level");
        level.transform.position = new Vector3(0, 1, 0);
        var rock = Add<FallingRock>("Rock", level.transform);
        // The parent is set first, so world (0.5, 3) under Level at y 1 is stored as local (0.5,
        // 2).
        rock.transform.position = new Vector3(0.5f, 3, 0);
        rock.fallingCounter = 3;
        rock.totemPrefab = totem;
        Menu(new GameObject("MenuManager").AddComponent<FallingMenuManager>());
    }

    // The menu managers of Catch and Falling share their fields but no type.
    static void Menu(dynamic menu)
    {
        // Because menu is dynamic, a manager lacking one of these fields fails only at run time,
        // with a binder exception.
        menu.ekranGUI = new GameObject("ScreenGUI");
        menu.pauseGUI = new GameObject("PauseGUI");
        menu.retryGUI = new GameObject("RetryGUI");
        menu.endText = Add<Text>("EndText");
        // An EventSystem object is created so that EventSystem.current finds one in these scenes.
        new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    static void Flock()
    {
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.targetPos = new Vector3(1, 1, 0);
        // Two Blood prefabs with timers 1 and 1.25; all five agents share this one array.
        var bloods = new[] { 1f, 1.25f }.Select(timer =>
        {
            var blood = Prefab("Blood");
            blood.AddComponent<Blood>().terminateTimer = timer;
            return blood;
        }).ToArray();
        // Each agent gets a Rigidbody2D, whose velocity Engine.Frame adds to its position every
        // frame.
        foreach (var start in new[] { new Vector3(-6, 4, 0), new Vector3(7, 5, 0), new Vector3(-5, -5, 0), new Vector3(6, -4, 0), new Vector3(-5.5f, 4.5f, 0) })
        {
            var agent = Add<Agent>("Agent");
            agent.transform.position = start;
            agent.gameObject.AddComponent<Rigidbody2D>();
            agent.neighborhood = 1.5f;
            agent.seperationDistance = 1.5f;
            agent.startMovingDistance = 1.5f;
            agent.speed = 240;
            agent.bloods = bloods;
            // The list is filled here directly, while GameManager.instance is set only when Awake
            // runs in the Frame that Start runs after the load.
            manager.agents.Add(agent);
        }
    }
}
