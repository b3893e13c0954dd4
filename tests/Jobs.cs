/*
 * Plays the game through Game.Command and Engine.Step as a player would, then checks the scene:
 * panels, texts, tagged objects, positions and Time.timeScale. Each test starts in the game
 * scene's main menu. Setting Frame.level before clicking Start chooses the bubbles, and Park
 * decides what they meet.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One class, so the tests run one at a time (the stand-in's state is static); each starts from the
// splash with a PlayerPrefs file of its own.
public class Jobs : IDisposable
{
    /// <summary>
    /// The first Boot ends any scene an earlier test left and restores timeScale, which the
    /// level-up and game-over panels leave at 0. Only then is a fresh file set, so the scene built
    /// by the second Boot reads it.
    /// </summary>
    public Jobs()
    {
        Game.Register();
        Boot(0);
        PlayerPrefs.file = Path.GetTempFileName();
        Boot(1.2f);
    }

    public void Dispose() => File.Delete(PlayerPrefs.file);

    // The first frame ends the scene before; then time runs as at the program's start.
    static void Boot(float seconds)
    {
        SceneManager.LoadScene("StartScreen");
        Engine.Step();
        Time.timeScale = 1;
        // 1.2 s is 72 frames. The splash test shows the game scene appearing between 0.9 and 1.1
        // s.
        Game.Run(seconds);
    }

    static void Do(params string[] commands) { foreach (string c in commands) Game.Command(c); }
    static CreateBubble Frame => GameObject.Find("Frame").GetComponent<CreateBubble>();
    static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);
    static Rigidbody Body(GameObject o) => o.GetComponent<Rigidbody>();
    static string Panels => Game.Active("Panel");
    static Vector3 Player => GameObject.Find("Player").transform.position;

    // Stops the spawned bubbles at (x, 10), so that a test decides what they meet.
    static void Park(float x)
    {
        // Zero velocity keeps them in place. x 0 lies on the shot's path from the player at x 0,
        // and x 40 is out of it.
        foreach (GameObject b in Tagged("Bubble")) { b.transform.position = new Vector3(x, 10, 0); Body(b).velocity = default; }
    }

    [Fact]
    public void SplashLoadsTheGameSceneAfterOneSecond()
    {
        Boot(0.9f);
        Assert.Null(GameObject.Find("Frame"));
        Game.Run(0.2f);
        Assert.Equal("PanelMainMenu", Panels);
        Assert.Equal("1", Game.Text("Text_Level"));
        Assert.Equal("1", Game.Text("Text_HighScore"));
    }

    [Fact]
    public void StartClearsTheFieldAndSpawnsTheLevelAtFrame()
    {
        // The second Start comes after the player moved and fired, and must reset both.
        Do("click Start", "hold Right 0.2", "press Jump", "click Start");
        Assert.Equal("", Panels);
        Assert.Empty(Tagged("Shot"));
        GameObject bubble = Assert.Single(Tagged("Bubble"));
        Assert.InRange(bubble.transform.position.y, 9, 11);
        Assert.Equal(new Vector3(0, -26.19f, 0), Player);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ArrowsAndTiltMoveThePlayerAndAddUp()
    {
        Do("click Start");
        Park(40);
        // 30 frames to x 25: the arrows move 50 units per second.
        Do("hold Right 0.5");
        Assert.Equal(25, Player.x, 1);
        Assert.Equal("Char_right", Game.Active("Char_"));
        Do("hold Left 0.25");
        Assert.Equal(12.5, Player.x, 1);
        Assert.Equal("Char_left", Game.Active("Char_"));
        // Tilt -0.25 for 15 frames cancels the 12.5, the same speed as the arrow.
        Do("tilt -0.25 0.25");
        Assert.Equal(0, Player.x, 1);
        Assert.Equal("Char_left", Game.Active("Char_"));
        Input.keys.Add(KeyCode.LeftArrow);
        Input.acceleration = new Vector3(-0.5f, 0, 0);
        // One frame with the left arrow and tilt -0.5 moves 2.5: 0.83 from the arrow plus 1.67
        // from the tilt, so the two add up.
        Engine.Step();
        Input.keys.Clear();
        Input.acceleration = default;
        Assert.Equal(-2.5, Player.x, 1);
        Do("wait 0.1");
        Assert.Equal("Char_middle", Game.Active("Char_"));
        // Three seconds would carry the player 150 units; the walk must stop between -50 and -49.
        Do("hold Left 3");
        Assert.InRange(Player.x, -50, -49);
        Do("tilt 0.5 0.25");
        Assert.Equal("Char_right", Game.Active("Char_"));
        Do("tilt 1 3");
        Assert.InRange(Player.x, 49, 53);
    }

    [Fact]
    public void FiringAgainReplacesTheShotWhichGoesAtTheTop()
    {
        Do("click Start");
        Park(40);
        // Both presses fire, and one shot remains.
        Do("press Jump", "press Mouse0");
        GameObject shot = Assert.Single(Tagged("Shot"));
        Assert.Equal(new Vector3(0, -26.19f + 6, 0), shot.transform.position);
        Assert.Equal(new Vector3(0, 80, 0), Body(shot).velocity);
        // At 80 units per second from y -20.19, the shot passes y 40, the top wall's inner edge,
        // in about 0.75 s.
        Do("wait 1");
        Assert.Empty(Tagged("Shot"));
    }

    [Theory]
    [InlineData(1, "BlueSpot", "")]
    [InlineData(3, "GreenSpot", "Bubble1")]
    [InlineData(6, "YellowSpot", "Bubble2")]
    [InlineData(9, "OrangeSpot", "Bubble3")]
    [InlineData(12, "RedSpot", "Bubble4")]
    public void HitBubbleSplitsInTwoSmallerAndPaintsItsColour(int level, string spot, string smaller)
    {
        // The level chooses the starting bubble, and Park(0) puts it on the shot's path so the
        // shot hits within 0.5 s.
        Frame.level = level;
        Do("click Start");
        Park(0);
        Do("press Jump", "wait 0.5");
        Assert.Empty(Tagged("Shot"));
        Assert.Equal(spot + "(Clone)", Assert.Single(Tagged("Spot")).name);
        GameObject[] bubbles = Tagged("Bubble");
        Assert.Equal(smaller == "" ? 0 : 2, bubbles.Length);
        foreach (GameObject b in bubbles)
        {
            Assert.Equal(smaller + "(Clone)", b.name);
            Assert.InRange(Math.Abs(Body(b).velocity.x), 15, 45);
            Assert.InRange(Math.Abs(Body(b).velocity.y), 15, 45);
        }
    }

    [Fact]
    public void LevelGoesUpAtTheSecondEmptyCheckAndSpotsStay()
    {
        Do("click Start");
        Park(0);
        // RefreshTime is an absolute time, so this runs until 0.02 s past it before the bubble is
        // shot.
        Game.Run(Frame.RefreshTime - Time.time + 0.02f);
        Do("press Jump", "wait 1");
        Assert.Equal(1, Frame.level);
        Assert.Equal("", Panels);
        Do("wait 1.1");
        Assert.Equal(2, Frame.level);
        Assert.Equal("PanelLevelUp", Panels);
        Assert.Equal(0, Time.timeScale);
        Do("click Start");
        Assert.Equal("", Panels);
        // Level 2 starts with two bubbles, while the first level's spot stays.
        Assert.Equal(2, Tagged("Bubble").Length);
        Assert.Single(Tagged("Spot"));
    }

    [Fact]
    public void HighscoreIsSavedOnlyWhenBeatenAndReadBackOnRestart()
    {
        PlayerPrefs.SetInt("Highscore", 5);
        Boot(1.2f);
        Assert.Equal("5", Game.Text("Text_HighScore"));
        Assert.Equal(5, PlayerPrefs.GetInt("Highscore"));
        // Level 6 beats the stored 5, so both texts show 6, and the next Boot reads 6 back from
        // the file.
        Frame.level = 6;
        Do("wait 0.1");
        Assert.Equal("6", Game.Text("Text_Level"));
        Assert.Equal("6", Game.Text("Text_HighScore"));
        Boot(1.2f);
        Assert.Equal("6", Game.Text("Text_HighScore"));
    }

    [Fact]
    public void CancelPausesOnlyWhilePlayingAndResumeGoesOn()
    {
        Do("press Cancel");
        Assert.Equal("PanelMainMenu", Panels);
        Do("click Start", "press Cancel");
        Assert.Equal("PanelPaused", Panels);
        Vector3 at = Tagged("Bubble")[0].transform.position;
        // While paused, the bubble keeps its exact position through 60 frames.
        Do("wait 1");
        Assert.Equal(at, Tagged("Bubble")[0].transform.position);
        Do("click Resume", "wait 0.1");
        Assert.Equal("", Panels);
        Assert.NotEqual(at, Tagged("Bubble")[0].transform.position);
    }

    [Fact]
    public void BubbleOnThePlayerEndsTheGameAndMainMenuClearsSpots()
    {
        // Level 3's Bubble2 splits on the hit, and one of the smaller bubbles is moved onto the
        // player.
        Frame.level = 3;
        Do("click Start");
        Park(0);
        Do("press Jump", "wait 0.5");
        Tagged("Bubble")[0].transform.position = Player;
        Do("wait 0.1");
        Assert.Equal("PanelGameOver", Panels);
        Assert.Equal(1, Frame.level);
        Assert.Equal(0, Time.timeScale);
        Do("click MainMenu");
        Assert.Equal("PanelMainMenu", Panels);
        Assert.Empty(Tagged("Spot"));
    }

    [Fact]
    public void ExitQuits()
    {
        Assert.False(Game.Command("click Exit"));
        Assert.True(Application.quitting);
    }

    [Fact]
    public void LevelTableSplitsGreedilyAbove14()
    {
        // The index is the level. Each string lists the spawned bubbles' size digits, largest
        // first: level 1 gives one Bubble1, and level 15 gives five bubbles.
        string[] want = { "", "1", "11", "2", "21", "22", "3", "32", "33", "4", "43", "44", "5", "54", "55", "55221", "55321", "553211", "554211" };
        for (int level = 1; level < want.Length; level++)
        {
            Frame.level = level;
            Do("click Start");
            // b.name[6] is the digit in names like "Bubble3(Clone)". Sorting makes the spawn order
            // irrelevant.
            Assert.Equal(want[level], string.Concat(Tagged("Bubble").Select(b => b.name[6]).OrderDescending()));
        }
    }
}
