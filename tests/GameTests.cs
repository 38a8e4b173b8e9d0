using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Drives the scripts as the example joins them; the engine stand-in is static, so one test at a time.
public class GameTests {
    static int Scene => SceneManager.GetActiveScene().buildIndex;
    static int Parts => Game.Body().Count;

    static void Frames(int n, float axis = 0) {
        Input.axes["Horizontal"] = axis;
        for (int i = 0; i < n; i++) Engine.Frame(1 / 60f);
    }

    static Snake Level(int n) {
        Engine.BuildScene = Game.Build;
        SceneManager.LoadScene(0);
        Frames(1);
        if (n > 0) Game.menu.LevelLoad(n);
        Frames(1);
        return Game.snake;
    }

    static StringWriter Sounds() {
        var log = new StringWriter();
        Console.SetOut(log);
        return log;
    }

    // Puts the head 1.2 units short of a point, facing it, and lets it run on.
    static void RunInto(Snake s, float x, float z) {
        s.transform.position = new Vector3(x, 0, z - 1.2f);
        // At 5 units a second the head closes the 0.2 units to touch distance in 3 of the 20
        // frames.
        Frames(20);
    }

    [Fact]
    public void MenuPlayBackQuit() {
        Level(0);
        Game.menu.Play();
        Assert.Equal((true, false, false), (Game.levelsPanel.activeSelf, Game.play.activeSelf, Game.quit.activeSelf));
        Game.menu.Back();
        Assert.Equal((false, true, true), (Game.levelsPanel.activeSelf, Game.play.activeSelf, Game.quit.activeSelf));
        Game.menu.Quit();
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void LevelButtonsFollowSavedProgress() {
        PlayerPrefs.SetInt("unlockedLevel", 2);
        Level(0);
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll(Game.menu.buttons, b => b.interactable));
        Game.Click(3);
        Frames(1);
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void AudioObjectOutlastsLoadsAndMenuCopyIsDestroyed() {
        Level(1);
        var first = AudioSystem.Instance;
        Assert.True(first != null);
        Level(0);
        Frames(1);
        // The menu's own Audio object is destroyed on return and compares equal to null, while the
        // instance kept from the first load survives.
        Assert.True(Game.audio == null);
        Assert.Same(first, AudioSystem.Instance);
    }

    [Fact]
    public void HeadMovesForwardAndSteers() {
        var s = Level(1);
        Frames(30);
        // 30 frames are half a second, so z = 2.5 means 5 units a second; then half a second of
        // left steering turns forward a quarter turn to -x.
        Assert.Equal(2.5f, s.transform.position.z, 2);
        Frames(30, -1);
        Assert.Equal(-1f, s.transform.forward.x, 2);
    }

    [Fact]
    public void BodyFollowsTheHeadsPath() {
        var s = Level(1);
        Frames(40);
        Frames(30, 1);
        var tail = Game.Body()[0].transform;
        var gap = s.transform.position - tail.position;
        Assert.InRange(gap.magnitude, 0.5f, 1.5f);
        // The tail lags the head by about one unit and faces along that gap toward the head.
        Assert.Equal(gap.x / gap.magnitude, tail.forward.x, 1);
    }

    [Fact]
    public void EatingAnAppleGrowsAndShowsTheNext() {
        var log = Sounds();
        var s = Level(1);
        // Pickups with index 1 appear with the first apple eaten; slow2, at index 2, waits for the
        // second.
        s.speedSpawnIndex = s.slowSpawnIndex = s.speedSpawnIndex2 = 1;
        s.slowSpawnIndex2 = 2;
        // 40 frames carry the head to z ≈ 3.3, within 1 unit of the first apple at z = 4; 50 more
        // reach 7.5, touching the second apple at 8.
        Frames(40);
        Assert.Equal(1, Parts);
        Assert.Contains("sound: yay", log.ToString());
        Assert.False(s.apples.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(s.apples.transform.GetChild(1).gameObject.activeSelf);
        Assert.True(s.heart.activeSelf && s.speed.activeSelf && s.slow.activeSelf && s.speed2.activeSelf);
        Assert.False(s.slow2.activeSelf);
        Frames(50);
        Assert.True(s.slow2.activeSelf);
    }

    [Fact]
    public void PickupsChangeHealthSpeedAndLength() {
        var s = Level(1);
        s.totalPoints = 3;
        s.apples.transform.GetChild(0).gameObject.SetActive(false);
        foreach (var p in new[] { s.heart, s.speed, s.slow }) p.SetActive(true);
        RunInto(s, 0, 6);
        RunInto(s, 0, 10);
        // The heart adds a life, and the speed pickup doubles the speed from 5 to 10.
        Assert.Equal((3, 10f), (s._health, s.MoveSpeed));
        RunInto(s, 0, 14);
        Assert.Equal((5f, 1), (s.MoveSpeed, Parts));
        Frames(60);
        Assert.Equal(2, Parts);
        Frames(60);
        Assert.Equal((3, true), (Parts, s.WinPanel.activeSelf));
    }

    [Fact]
    public void SpikesCostHealthAndLengthAndLose() {
        var log = Sounds();
        var s = Level(1);
        s.totalPoints = 100;
        Frames(125);
        Assert.Equal(3, Parts);
        RunInto(s, 3, 2);
        RunInto(s, 3, 2);
        Assert.Equal((2, 1), (s._health, Parts));
        RunInto(s, 3, -2);
        Assert.Equal((1, 1, false), (s._health, Parts, s.losePanel.activeSelf));
        RunInto(s, 3, -2);
        Assert.Equal((true, 0.25f), (s.losePanel.activeSelf, Time.timeScale));
        s = Level(1);
        RunInto(s, -3, 2);
        Assert.Equal((2, true), (s._health, s.losePanel.activeSelf));
        s.totalPoints = 1;
        RunInto(s, 0, 4);
        Assert.False(s.WinPanel.activeSelf);
        // After the loss the head stays at the 2.8 where RunInto put it, so a lost snake no longer
        // moves and cannot win.
        Assert.Equal(2.8f, s.transform.position.z, 3);
        Assert.Equal(4, log.ToString().Split("sound: boo").Length - 1);
    }

    [Fact]
    public void WinningLoadsTheNextLevelAndUnlocksOnce() {
        PlayerPrefs.SetInt("unlockedLevel", 1);
        PlayerPrefs.SetInt("ReachedIndex", 0);
        void Win(int level) {
            Level(level).totalPoints = 1;
            Frames(40);
            Assert.Equal((true, 0.25f), (Game.snake.WinPanel.activeSelf, Time.timeScale));
            // At the 0.25 time scale, 230 frames are about 0.96 s of game time and 250 about 1.04
            // s, so the next scene loads in between.
            Frames(230);
            Assert.Equal(level, Scene);
            Frames(20);
        }
        Win(1);
        Assert.Equal((2, 2), (Scene, PlayerPrefs.GetInt("unlockedLevel")));
        Assert.Contains("unlockedLevel=2", File.ReadAllText("PlayerPrefs.txt"));
        Win(1);
        Assert.Equal(2, PlayerPrefs.GetInt("unlockedLevel"));
        // Winning the last level returns to the menu.
        Win(3);
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void RestartReloadsAndMenuReturns() {
        Level(2).transform.position = new Vector3(5, 0, 5);
        Game.snake.RestartLevel();
        Frames(1);
        Assert.Equal((2, 0f), (Scene, Game.snake.transform.position.x));
        Game.snake.ToMainMenu();
        Frames(1);
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void HudShowsHealthAndParts() {
        var s = Level(1);
        Frames(13);
        Assert.Equal(("2", "0/5"), (s.healthText.text, s.targetText.text));
        Frames(50);
        Assert.Equal("1/5", s.targetText.text);
    }

    [Fact]
    public void CameraClosesAnEighthOfTheGap() {
        var s = Level(1);
        var cam = Game.cam.transform;
        float z = cam.position.z;
        Frames(1);
        // One frame moves the camera an eighth of the way to a point 10 units behind the head;
        // e.g. from z = 0 with the head at 0.08, it moves to -1.24.
        Assert.Equal(z + (s.transform.position.z - 10 - z) * 0.125f, cam.position.z, 4);
    }

    [Fact]
    public void CoinBobsAndSpins() {
        Level(1);
        Frames(30);
        var coin = Game.coin.transform;
        // Compared with Time.time, which keeps growing across tests. A forward.x of sin(π/8) is
        // 22.5 degrees of turn in 30 frames, since a +y turn moves +z toward +x.
        Assert.Equal(1 + MathF.Sin(Time.time), coin.position.y, 3);
        Assert.Equal(MathF.Sin(MathF.PI / 8), coin.forward.x, 3);
    }
}
