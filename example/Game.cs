// The host's part for the snake game: builds the scenes in code, as the editor would set them up,
// and plays them from typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game {
    /// <summary>
    /// Hold the objects of the scene built last. Each branch of Build sets only its own fields, so
    /// during a level the menu fields point at destroyed objects, which compare equal to null.
    /// </summary>
    public static SceneMaster menu;
    public static GameObject audio, levelsPanel, play, quit;
    public static Snake snake;
    public static CameraFollow cam;
    public static Animation coin;
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Names and tags the object alike and puts it at height 0 with a box collider; a trigger
    /// collider makes touches arrive as OnTriggerEnter, otherwise as OnCollisionEnter.
    /// </summary>
    static GameObject Put(string tag, float x, float z, bool shown = true, bool trigger = false) {
        var o = New(tag, shown);
        o.tag = tag;
        o.transform.position = new Vector3(x, 0, z);
        o.AddComponent<BoxCollider>().isTrigger = trigger;
        return o;
    }

    static GameObject New(string name, bool shown = true) {
        var o = new GameObject(name);
        o.SetActive(shown);
        return o;
    }

    /// <summary>
    /// Scene 0 gets the menu; every other index gets the same level layout.
    /// </summary>
    public static void Build(int scene) {
        if (scene == 0) {
            audio = New("Audio");
            audio.AddComponent<AudioSource>();
            var sounds = audio.AddComponent<AudioSystem>();
            sounds.booSound = new AudioClip { name = "boo" };
            sounds.yaySound = new AudioClip { name = "yay" };
            menu = New("SceneMaster").AddComponent<SceneMaster>();
            // [SerializeField] private fields, set by name as the editor does.
            typeof(SceneMaster).GetField("levelsPanel", Private).SetValue(menu, levelsPanel = New("LevelsPanel", false));
            typeof(SceneMaster).GetField("play", Private).SetValue(menu, play = New("Play"));
            typeof(SceneMaster).GetField("quit", Private).SetValue(menu, quit = New("Quit"));
            menu.buttons = new[] { 1, 2, 3 }.Select(i => New("Level " + i).AddComponent<Button>()).ToArray();
            menu.audi = audio;
            return;
        }
        // The head starts at the origin facing +z, so unsteered it runs through the apples and
        // pickups placed at x = 0.
        var head = Put("Player", 0, 0);
        snake = head.AddComponent<Snake>();
        snake._health = 2;
        snake.totalPoints = 5;
        snake.healthSpawnIndex = 1;
        snake.speedSpawnIndex = 2;
        snake.slowSpawnIndex = 3;
        snake.speedSpawnIndex2 = 5;
        snake.slowSpawnIndex2 = 6;
        snake.BodyPrefab = New("Body", false);
        snake.apples = New("apples");
        // Ten apples at z = 4, 8, … 40 as triggers under one parent, so child index follows path
        // order; only the first starts shown.
        for (int i = 1; i <= 10; i++) Put("apple", 0, 4 * i, i == 1, true).transform.SetParent(snake.apples.transform);
        snake.heart = Put("heart", 0, 6, false);
        snake.speed = Put("speed", 0, 10, false);
        snake.slow = Put("slow", 0, 14, false);
        snake.speed2 = Put("speed", 0, 22, false);
        snake.slow2 = Put("slow", 0, 26, false);
        // Hazards sit 3 units off the path, beyond the 1-unit touch distance, so contact needs
        // steering or placing the head beside them.
        Put("spike", 3, 2);
        Put("spike2", 3, -2);
        Put("barrier", -3, 2);
        snake.WinPanel = New("WinPanel", false);
        snake.losePanel = New("LosePanel", false);
        snake.healthText = New("HealthText").AddComponent<TextMeshProUGUI>();
        snake.targetText = New("TargetText").AddComponent<TextMeshProUGUI>();
        cam = New("Camera").AddComponent<CameraFollow>();
        cam.target = head.transform;
        coin = New("Coin").AddComponent<Animation>();
        coin.transform.position = new Vector3(3, 1, 0);
    }

    // A click on level button n loads the level only while the button is interactable.
    public static void Click(int n) {
        // n counts from 1; an n outside 1 to buttons.Length throws, so Main checks the range
        // first.
        if (menu.buttons[n - 1].interactable) menu.LevelLoad(n);
        else Console.WriteLine($"level {n} is locked");
    }

    /// <summary>
    /// Returns the snake's own private list, so it reflects growth after the call.
    /// </summary>
    public static List<GameObject> Body() => (List<GameObject>)typeof(Snake).GetField("BodyParts", Private).GetValue(snake);

    /// <summary>
    /// The menu lists open levels by number and locked ones as '-', e.g. '1 2 -' with level 3
    /// locked; a level shows its last body part as the tail, or '-' when there is none.
    /// </summary>
    static string Status() {
        int scene = SceneManager.GetActiveScene().buildIndex;
        if (scene == 0) {
            return $"menu: {(levelsPanel.activeSelf ? "levels" : "play, quit")} shown; levels open: "
                + string.Join(" ", menu.buttons.Select((b, i) => b.interactable ? $"{i + 1}" : "-"));
        }
        var t = snake.transform;
        return $"level {scene}: head {t.position} facing {t.forward}, tail {Body().LastOrDefault()?.transform.position.ToString() ?? "-"}, "
            + $"health {snake.healthText.text}, target {snake.targetText.text}, speed {snake.MoveSpeed}, win {snake.WinPanel.activeSelf}, "
            + $"lose {snake.losePanel.activeSelf}, camera {cam.transform.position}, coin y {coin.transform.position.y:F2}";
    }

    static void Main() {
        // LoadScene only queues scene 0; the first Frame builds it at its end and wakes its
        // scripts.
        Engine.BuildScene = Build;
        SceneManager.LoadScene(0);
        Engine.Frame(1 / 60f);
        Console.WriteLine(Status());
        while (!Application.quitRequested && Console.ReadLine() is string line) {
            // Padding lets short commands read w[1] and w[2]; an empty or bad word parses as 0, so
            // 'run 30 -1' gives n = 30 and axis = -1, and 'play' gives n = 0.
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Concat(new[] { "", "", "" }).ToArray();
            bool inMenu = SceneManager.GetActiveScene().buildIndex == 0;
            int.TryParse(w[1], out int n);
            float.TryParse(w[2], out float axis);
            Input.axes["Horizontal"] = w[0] == "run" ? axis : 0;
            // Menu words work only in scene 0 and level words only in a level; anything else, or
            // run without a positive count, gets the help line.
            if (inMenu && w[0] == "play") menu.Play();
            else if (inMenu && w[0] == "back") menu.Back();
            else if (inMenu && w[0] == "quit") menu.Quit();
            else if (inMenu && w[0] == "level" && n >= 1 && n <= menu.buttons.Length) Click(n);
            else if (!inMenu && w[0] == "restart") snake.RestartLevel();
            else if (!inMenu && w[0] == "menu") snake.ToMainMenu();
            else if (w[0] != "run" || n < 1) {
                Console.WriteLine("menu: play, back, quit, level N; level: restart, menu; run F [A]: F frames, axis A (-1 left, 1 right)");
                continue;
            }
            // A run advances n frames and other commands one, so a scene load queued by a command
            // is applied before Status reads the scene.
            for (int i = 0; i < (w[0] == "run" ? n : 1) && !Application.quitRequested; i++) Engine.Frame(1 / 60f);
            if (!Application.quitRequested) Console.WriteLine(Status());
        }
    }
}
