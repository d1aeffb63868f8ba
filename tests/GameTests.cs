/*
 * xUnit tests that play the game through Program.Run's text commands, as the host does, and then
 * read the result from the scene: GameObject.Find (active objects only), Engine.scene, component
 * state and the scripts' static fields. Most tests begin with NewGame, which rebuilds the scenes
 * through Program.Start and enters the game from the menu. Durations become frames of 1/60 s, so
 * the expected numbers follow from that step. One test starts the built program as a separate
 * process in a fresh folder to check what PlayerPrefs keep between runs, and two tests capture
 * console output to see the ad's log line.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class, so the tests run one at a time: the scripts share statics.
public class GameTests
{
    /// <summary>
    /// Runs each command as the host does, but prints no screen.
    /// </summary>
    static void Play(params string[] commands)
    {
        foreach (var command in commands)
            Program.Run(command);
    }

    /// <summary>
    /// The press runs in the next frame, followed by the 30 frames of wait 0.5, so each test starts
    /// inside the game scene.
    /// </summary>
    static void NewGame()
    {
        Program.Start();
        Play("click Loadgame", "wait 0.5");
    }

    static GameObject Find(string name) => GameObject.Find(name);
    static string Text(string name) => Find(name).GetComponent<Text>().text;
    /// <summary>
    /// Gives false rather than an exception when the panel is hidden or gone, since Find returns
    /// null for inactive objects.
    /// </summary>
    static bool Shows(string panel, string parameter) => Find(panel)?.GetComponent<Animator>().GetBool(parameter) == true;
    /// <summary>
    /// Counts clones by name in Engine.scene, hidden ones included. A destroyed clone leaves the
    /// scene when its frame ends.
    /// </summary>
    static int Count(string prefab) => Engine.scene.Count(g => g.name == prefab + "(Clone)");
    static float Y => Find("MainCharacter").transform.position.y;
    /// <summary>
    /// Reads track 0 of the player's skeleton; this throws if nothing has set that track.
    /// </summary>
    static string Animation => Find("MainCharacter").GetComponent<SkeletonAnimation>().state.tracks[0];
    static int Mana => int.Parse(Text("Mana"));

    [Fact]
    public void HoldingFliesOnManaAndTheGroundRefillsIt()
    {
        NewGame();
        int mana = Mana;
        Play("hold 1");
        Assert.True(Y > 0);
        Assert.Equal("fly", Animation);
        Assert.True(Mana < mana);
        Play("wait 2");
        // -3.5 is the resting height: the ground's top at -4 plus half the player's height.
        Assert.Equal(-3.5f, Y, 2);
        Assert.Equal("run", Animation);
        mana = Mana;
        Play("wait 1");
        Assert.True(Mana > mana);
    }

    [Fact]
    public void FlightIsLockedAtManaZeroUntilItRefills()
    {
        NewGame();
        // Holds in steps of 6 frames until mana reaches 0, so top is the height where flight
        // locked.
        while (Mana > 0)
            Play("hold 0.1");
        float top = Y;
        Play("hold 1");
        Assert.True(Y < top - 1);
        Play("wait 1");
        Assert.True(Mana > 0);
        Play("hold 0.3");
        Assert.True(Y > -3);
    }

    [Fact]
    public void PickupsGiveALifeAndAShieldThatBlocksHitsFor7Seconds()
    {
        NewGame();
        // Only the heart on the player's row at y -3.5 is collected, so 3 lives become 4; the
        // heart at y 3 passes overhead.
        Play("spawn heart -3 -3.5", "spawn heart 0 3", "wait 2");
        Assert.Equal("4", Text("Life"));
        Assert.Equal(1, Count("Eff"));
        Play("wait 2");
        Assert.Equal(0, Count("Eff"));
        // The missed heart started at x 0 and is near -8 after 4 s, a drift of 2 units a second.
        Assert.Equal(-8, Engine.scene.Single(g => g.name == "heart(Clone)").transform.position.x, 1);
        Play("wait 1.4");
        Assert.Equal(0, Count("heart"));

        Play("spawn shield -3 -3.5", "wait 2");
        Assert.NotNull(Find("Shield"));
        // While the shield shows, neither the enemy nor the bomb costs a life or kills, and all
        // three are gone after 4 s.
        Play("spawn enemy 0 -3.5", "spawn boom 2 -3.5", "wait 4");
        Assert.Equal("4", Text("Life"));
        Assert.Equal("run", Animation);
        Assert.Equal(0, Count("enemy") + Count("bulletEnemy") + Count("boom"));
        Play("wait 2.5");
        // The shield item starts 3 units right of the player at -6. It touches the player once it
        // is 1.99 units closer (half widths of 0.5 each plus the 0.01 contact margin), about 1 s
        // later at 2 units a second. This check falls 8.5 s after the spawn, about 7.5 s after
        // pickup.
        Assert.Null(Find("Shield"));
    }

    [Fact]
    public void SpeedBoostCountsDownAndRestoresEverythingAt19Seconds()
    {
        NewGame();
        Play("spawn speed -3 -3.5", "wait 2");
        // The speed item raises the drift from 2 to 4, the score rate from 10 to 15 and the scroll
        // rate from 0.5 to 1; each is a static.
        Assert.Equal(4, ItemController.speed);
        Assert.Equal(15, ScoreManager.pointTime);
        Assert.Equal(1, ScrollBackground.timeScroll);
        Assert.Equal("fastfly", Animation);
        int mana = Mana;
        Play("spawn enemy 0 -3.5", "wait 2");
        // An enemy hit during the boost still costs a life, but takes no mana.
        Assert.Equal("3", Text("Life"));
        Assert.Equal(mana, Mana);
        Play("wait 12.5");
        // Counted from the spawn, the Time text shows 3 with the notice panel at 16.5 s and 0 at
        // 19.5 s. At 20.5 s every value is back and the text is empty.
        Assert.Equal("3", Text("Time"));
        Assert.True(Shows("paneltext", "change"));
        Play("wait 3");
        Assert.Equal("0", Text("Time"));
        Play("wait 1");
        Assert.Equal(2, ItemController.speed);
        Assert.Equal(10, ScoreManager.pointTime);
        Assert.Equal(0.5f, ScrollBackground.timeScroll);
        Assert.Equal("run", Animation);
        Assert.Equal(string.Empty, Text("Time"));
        Assert.Null(Find("paneltext"));
        Play("wait 1");
        Assert.True(Mana > mana);
    }

    [Fact]
    public void EachHitCostsALifeAndTheLastEndsTheGameWithTheAd()
    {
        NewGame();
        // The enemy spawned 3 units ahead reaches the player within 0.6 s: 3 lives become 2 and
        // the hit panel flashes.
        Play("spawn enemy -3 -3.5", "wait 0.6");
        Assert.Equal("2", Text("Life"));
        Assert.True(Shows("PanelHitEnemy", "change"));
        Play("wait 0.25");
        Assert.True(Shows("PanelHitEnemy", "back"));
        Assert.False(Shows("PanelHitEnemy", "change"));
        Play("spawn boss -5 -3.5", "wait 1");
        Assert.Equal("1", Text("Life"));
        Assert.Null(Find("Panel"));
        // Captures console output, where the ad stub logs its line.
        var output = new StringWriter();
        System.Console.SetOut(output);
        Play("spawn bulletEnemy -5 -3.5", "wait 0.3");
        Assert.Equal("0", Text("Life"));
        Assert.Equal("die", Animation);
        // At 0 lives the die animation plays at once, but the end panel and the ad come only
        // within the next 0.2 s.
        Assert.Null(Find("Panel"));
        Play("wait 0.2");
        Assert.True(Shows("Panel", "isDisplayed"));
        Assert.Contains("ad", output.ToString());
    }

    [Fact]
    public void ABombKillsAndTheLandingEndsTheGame()
    {
        NewGame();
        // 2.5 s of holding takes the player up under the ceiling, where the bomb is spawned. The
        // bomb kills at once, stops the scroll and leaves the life count at 3.
        Play("hold 2.5", "spawn boom -4 4.5", "hold 1");
        Assert.Equal("die", Animation);
        Assert.Equal(0, ScrollBackground.timeScroll);
        Assert.Equal("3", Text("Life"));
        var output = new StringWriter();
        System.Console.SetOut(output);
        // The dead player falls back to -3.5, and only then does the game end, with exactly one ad
        // logged.
        Play("hold 2");
        Assert.Equal(-3.5f, Y, 2);
        Assert.Equal("0", Text("Life"));
        Assert.True(Shows("Panel", "isDisplayed"));
        Assert.Single(Regex.Matches(output.ToString(), "ad:"));
    }

    [Fact]
    public void FireShootsOneDanPer035SecondsThatKillsAnEnemy()
    {
        NewGame();
        // The two clicks land in consecutive frames, and only one dan is made.
        Play("spawn enemy 0 -3.5", "click Fire", "click Fire");
        Assert.Equal(1, Count("dan"));
        Play("wait 0.5");
        Assert.Equal(0, Count("enemy"));
        Assert.Equal(1, Count("EnemyDie"));
        Assert.True(Shows("dan(Clone)", "change"));
        Assert.True(Find("dan(Clone)").transform.position.x < Find("EnemyDie(Clone)").transform.position.x);
        Play("wait 0.5");
        Assert.Equal(0, Count("dan"));
        Play("wait 0.5");
        Assert.Equal(0, Count("EnemyDie"));

        // A dan that hits nothing is still there 1.5 s after the shot and gone by 1.7 s.
        Play("click Fire", "wait 1.5");
        Assert.Equal(1, Count("dan"));
        Play("wait 0.2");
        Assert.Equal(0, Count("dan"));
        // After OnDown a hold leaves the player on the ground; after onUp a hold lifts the player
        // again.
        Play("click OnDown", "hold 1");
        Assert.Equal(-3.5f, Y, 2);
        Play("click onUp", "hold 0.5");
        Assert.True(Y > -3);
    }

    [Fact]
    public void EnemiesMoveLeftAndShoot()
    {
        NewGame();
        Play("spawn enemy 0 3", "spawn boss 6 0", "wait 1");
        // In 1 s the enemy moves from x 0 to about -3.8 and has fired once; the boss never moves.
        Assert.Equal(-3.8f, Engine.scene.Single(g => g.name == "enemy(Clone)").transform.position.x, 1);
        Assert.Equal(1, Count("bulletEnemy"));
        Play("wait 0.4");
        Assert.Equal(2, Count("bulletEnemy"));
        Play("wait 2.35");
        Assert.Equal(0, Count("enemy"));
        Assert.Equal(2, Count("bulletEnemy"));
        Assert.Equal(6, Find("boss(Clone)").transform.position.x);
    }

    [Fact]
    public void ScoreRisesTenASecondWithANoticeEvery500()
    {
        NewGame();
        float score = ScoreManager.score;
        Play("wait 1");
        // The score rises about 10 a second; the range allows some slack either side.
        Assert.InRange(ScoreManager.score - score, 9, 11);
        Assert.Equal(ScoreManager.score + " M", Text("Score"));
        Play("wait 49");
        // After about 50 s the notice panel shows 500. It turns back 2 s later and hides after one
        // more second.
        Assert.Equal("500 M", Text("PanelPb"));
        Assert.True(Shows("PanelPb", "changefly"));
        Play("wait 2");
        Assert.True(Shows("PanelPb", "back"));
        Play("wait 1");
        Assert.Null(Find("PanelPb"));
    }

    // Runs the start as a user does, in a folder of its own, with these commands.
    static string Start(string folder, params string[] commands)
    {
        // The working folder is where PlayerPrefs' relative file lands. Closing input ends Main's
        // loop, so ReadToEnd returns once the process has printed everything.
        var info = new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location) { WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true };
        using var run = Process.Start(info);
        run.StandardInput.Write(string.Join("\n", commands) + "\n");
        run.StandardInput.Close();
        return run.StandardOutput.ReadToEnd();
    }

    /// <summary>
    /// Finds the last screen line for that object, which is its state after the final command. The
    /// two leading spaces match Screen's indent.
    /// </summary>
    static string Last(string screen, string name) => Regex.Matches(screen, "  " + name + " .*").Last().Value;

    [Fact]
    public void TheBestScoreAndTheMuteChoiceAreThereOnTheNextStart()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        string first = Start(folder, "click MuteMusic", "click Loadgame", "wait 2");
        // Takes the quoted, nonzero text of the Score line, such as "20 M" after about 2 s at 10 a
        // second.
        string best = Regex.Match(Last(first, "Score"), "\"[1-9][0-9]* M\"").Value;
        Assert.NotEmpty(best);
        Assert.EndsWith(best, Last(first, "Best"));
        // The second run in the same folder reads the saved file: the menu's high score panel
        // shows that score and the music is stopped.
        string next = Start(folder, "click showHighScore", "wait 0.1");
        Assert.EndsWith(best, Last(next, "HighScorePanel"));
        Assert.EndsWith("music stopped", Last(next, "Music"));
    }

    [Fact]
    public void LivesNeverShowBelowZero()
    {
        NewGame();
        for (int i = 0; i < 4; i++)
            Play("spawn bulletEnemy -5 -3.5", "wait 0.1");
        // Four bullets take the 3 lives to -1, yet the text stops at 0.
        Assert.Equal(-1, HeartManager.life);
        Assert.Equal("0", Text("Life"));
    }

    [Fact]
    public void BackgroundScrollsWithTimeAndTheCameraIs16To10()
    {
        NewGame();
        // The background's offset is the time multiplied by its 0.5 scroll rate, checked to 3
        // decimals.
        Assert.Equal(Time.time * 0.5f, Find("Background").GetComponent<MeshRenderer>().material.mainTextureOffset.x, 3);
        Assert.Equal(1.6f, Camera.main.aspect, 3);
    }

    [Fact]
    public void PauseStopsTimeAndResumeRestartsIt()
    {
        NewGame();
        Play("click PauseGame", "wait 0.9");
        Assert.True(Shows("PanelPause", "change"));
        // 0.9 s after PauseGame, every frame's deltaTime is timeScale / 60 = 0, so Time.time stays
        // put.
        Assert.Equal(0, Time.timeScale);
        float time = Time.time;
        Play("wait 1");
        Assert.Equal(time, Time.time);
        // ReSume takes effect within the single frame of its click, with no wait.
        Play("click ReSume");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shows("PanelPause", "back"));
        Play("wait 0.6");
        Assert.Null(Find("PanelPause"));
        // A pause undone after 0.3 s leaves time running, and a pause after a resume is honoured
        // again.
        Play("click PauseGame", "wait 0.3", "click ReSume", "wait 1");
        Assert.Equal(1, Time.timeScale);
        Play("click PauseGame", "wait 0.9", "click ReSume", "wait 0.2", "click PauseGame", "wait 0.9");
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Find("PanelPause"));
    }

    [Fact]
    public void AfterAGameReplayStartsAnewAndLoadMenuGoesBack()
    {
        NewGame();
        Play("spawn boom -5 -3.5", "wait 1");
        Assert.True(Shows("Panel", "isDisplayed"));
        // Replay reloads the game: about 0.5 s in, the score has restarted and is near 5.
        Play("click Replay", "wait 0.5");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Null(Find("Panel"));
        Assert.InRange(ScoreManager.score, 4, 6);
        Play("hold 0.5");
        Assert.Equal("fly", Animation);
        Play("wait 1", "spawn boom -5 -3.5", "wait 0.1", "click LoadMenu");
        Assert.Equal("Menu", Application.loadedLevelName);
        Play("click Loadgame", "wait 0.5", "hold 0.5");
        Assert.Equal("fly", Animation);
        // Replaying during the speed boost puts the drift back to 2.
        Play("wait 2", "spawn speed -4 -3.5", "wait 1.5", "click PauseGame", "click Replay", "wait 0.1");
        Assert.Equal(2, ItemController.speed);
    }

    [Fact]
    public void MenuMutesShowsPanelsPausesExitsAndPlays()
    {
        // This test stays in the menu: Start loads it, and nothing enters the game until the last
        // commands.
        Program.Start();
        var music = Find("Music").GetComponent<AudioSource>();
        Play("click MuteMusic");
        bool playing = music.isPlaying;
        // checkmute is compared with the music's state after the first press, so the test does not
        // depend on either one's starting value.
        Assert.Equal(UIControl.checkmute, !playing);
        Play("click MuteMusic");
        Assert.Equal(!playing, music.isPlaying);
        Play("click EnbaleDisplayAnmitor PanelMenu", "click showHighScore");
        Assert.True(Shows("PanelMenu", "isDisplayed"));
        Assert.NotNull(Find("HighScorePanel"));
        Play("click exitHscore", "click PauseGame");
        Assert.Null(Find("HighScorePanel"));
        Assert.Equal(0, Time.timeScale);
        Play("click Exitgame");
        // Run does not stop on quit; only Main's loop checks the flag, so the commands below still
        // play.
        Assert.True(Application.quitRequested);
        Play("click Loadgame", "wait 0.1");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.InRange(ScoreManager.score, 0, 1);
    }
}
