/*
 * Checks the game's rules by calling GameManager's public methods on a loaded scene and reading
 * menus, texts, the time scale, prefs and ads. Load deletes prefs.txt first, so saved scores and
 * settings start empty, while tests of saving reload with Scene.Load alone, which keeps the file.
 * Engine.Run advances real time in frames of about 16 ms, so timed checks leave margin, such as
 * 1.2 seconds for a one-second step, or assert a range or a lower bound.
 */
using TMPro;
using UnityEngine;
using Xunit;

// One class, so that the tests, which share the engine's static scene, never run in parallel.
public class GameTests
{
    static GameManager Load()
    {
        // Scene.Load drops the cached prefs, so with the file gone every key reads as its default.
        File.Delete("prefs.txt");
        return Scene.Load();
    }

    static TextMeshProUGUI Text(GameObject o) => o.GetComponent<TextMeshProUGUI>();

    [Fact]
    public void LoadShowsStartMenuWithSavedHighScore()
    {
        var gm = Load();
        Assert.Equal("HIGH SCORE: 0", Text(gm.scoreText).text);
        Assert.True(gm.deathMenu.activeSelf);
        Assert.False(gm.retryMenu.activeSelf);
        Assert.False(Scene.Get("Lines").activeSelf);
        Assert.True(gm.mCamera.GetComponent<MenuCameraController>().enabled);
        Assert.False(gm.mCamera.GetComponent<CameraController>().enabled);
        Assert.False(gm.player.GetComponent<PlayerController>().enabled);
        Assert.Equal(2, gm.player.GetComponent<PlayerController>().currentSlot);
        Assert.Equal(0, Text(gm.infoText).alpha);

        PlayerPrefs.SetInt("highscore", 42);
        gm = Scene.Load();
        Assert.Equal("HIGH SCORE: 42", Text(gm.scoreText).text);
    }

    [Fact]
    public void StartGameOpensTheRun()
    {
        var gm = Load();
        gm.StartGame();
        Assert.Equal("SCORE: 0", Text(gm.scoreText).text);
        Assert.True(Scene.Get("Lines").activeSelf);
        Assert.False(gm.mCamera.GetComponent<MenuCameraController>().enabled);
        Assert.True(gm.mCamera.GetComponent<CameraController>().enabled);
        Assert.True(gm.player.GetComponent<PlayerController>().enabled);
        Assert.True(gm.controllers.activeSelf);
        Assert.False(gm.deathMenu.activeSelf || gm.retryMenu.activeSelf);
        Assert.True(AdManager.instance.fullScreenAd.IsLoaded());
    }

    [Fact]
    public void ScoreAndDifficultyStepEachSecondWithinTheirBounds()
    {
        var gm = Load();
        gm.StartGame();
        Assert.Equal(91, gm.meteorSpeed);
        Assert.Equal(1.29f, gm.meteorSpawnRate, 0.0001f);

        // 0.605 sits just above 0.6, and the asserts expect the one-second step to leave speed at
        // 270 and stop the rate at exactly 0.6.
        gm.meteorSpeed = 270;
        gm.meteorSpawnRate = 0.605f;
        Engine.Run(1.2);
        Assert.Equal("SCORE: 1", Text(gm.scoreText).text);
        Assert.Equal(270, gm.meteorSpeed);
        Assert.Equal(0.6f, gm.meteorSpawnRate);
    }

    [Fact]
    public void MeteorsSpawnWhileARunLastsAndStopOnRestart()
    {
        var gm = Load();
        gm.meteorSpawnRate = 0.1f;
        gm.StartGame();
        Engine.Run(0.3);
        int spawned = Scene.Meteors();
        // Only a lower bound is asserted, as the count depends on how many 16 ms frames fit in 0.3
        // real seconds.
        Assert.True(spawned >= 1);

        gm.FinishGame();
        gm.RestartGame();
        Engine.Run(0.6);
        Assert.Equal(spawned, Scene.Meteors());
    }

    [Fact]
    public void ScorePickupShowsInfoThatANewerMessageKeepsUp()
    {
        var gm = Load();
        gm.StartGame();
        gm.increaseScore(5);
        Assert.Equal("SCORE: 5", Text(gm.scoreText).text);
        Assert.Equal("+5", Text(gm.infoText).text);

        // The newer message comes 0.5 seconds after '+5'; 1.2 seconds later, 1.7 in all, info is
        // still fully shown, and by 2.2 it has faded to 0.
        Engine.Run(0.5);
        gm.GiveInfo("newer");
        Engine.Run(1.2);
        Assert.Equal(1, Text(gm.infoText).alpha);
        Engine.Run(0.5);
        Assert.Equal(0, Text(gm.infoText).alpha);
    }

    [Fact]
    public void SlowMotionEasesFreezesDifficultyAndCountsDownInRealTime()
    {
        var gm = Load();
        gm.StartGame();
        Engine.Run(0.9);
        gm.SlowDown(0.5f, 1);
        Engine.Run(0.4);
        // After 0.4 real seconds the scale is still easing toward 0.5, the score has reached 1,
        // yet speed and spawn rate keep their start values.
        Assert.InRange(Time.timeScale, 0.5f, 0.99f);
        Assert.Equal("1", Text(gm.infoText).text);
        Assert.Equal("SCORE: 1", Text(gm.scoreText).text);
        Assert.Equal(91, gm.meteorSpeed);
        Assert.Equal(1.29f, gm.meteorSpawnRate, 0.0001f);

        // During the first slow motion, a second call is expected not to push the scale below the
        // first call's 0.5.
        gm.SlowDown(0.1f, 1);
        Engine.Run(0.8);
        Assert.True(Time.timeScale > 0.5f);
        Assert.Equal("1", Text(gm.infoText).text);

        float slowest = Time.timeScale;
        Engine.Run(0.5);
        Assert.Equal("Slow motion over", Text(gm.infoText).text);
        Assert.True(Time.timeScale > slowest);
    }

    [Fact]
    public void GameOverSavesOnlyANewHighScore()
    {
        var gm = Load();
        gm.StartGame();
        gm.increaseScore(7);
        gm.SlowDown(0.1f, 5);
        Engine.Run(0.3);
        gm.FinishGame();
        // FinishGame during slow motion puts the scale back to 1 at once, before any frame runs.
        Assert.Equal(1, Time.timeScale);
        Engine.Run(1.2);
        Assert.Equal("GAME OVER, SCORE: 7\nNEW HIGH SCORE", Text(gm.scoreText).text);
        Assert.Equal(7, PlayerPrefs.GetInt("highscore", 0));
        Assert.False(gm.player.activeSelf || gm.controllers.activeSelf);
        Assert.True(gm.retryMenu.activeSelf);

        gm.RestartGame();
        gm.StartGame();
        gm.increaseScore(3);
        gm.FinishGame();
        // Checked with no frame run; a lower score adds no NEW HIGH SCORE line and leaves the
        // saved 7.
        Assert.Equal("GAME OVER, SCORE: 3", Text(gm.scoreText).text);
        Assert.Equal(7, PlayerPrefs.GetInt("highscore", 0));
    }

    [Fact]
    public void RestartShowsTheAdOnTheFirstAndThenEverySecondTime()
    {
        var gm = Load();
        var shown = new List<bool>();
        for (int i = 0; i < 3; i++)
        {
            gm.StartGame();
            gm.increaseScore(4);
            gm.FinishGame();
            gm.RestartGame();
            // Show clears the ad's loaded flag and each StartGame leaves a loaded ad, so a false
            // IsLoaded after a restart means that restart showed the ad.
            shown.Add(!AdManager.instance.fullScreenAd.IsLoaded());
        }
        Assert.Equal(new[] { true, false, true }, shown);
        Assert.True(gm.player.activeSelf && gm.deathMenu.activeSelf);
        Assert.Equal("HIGH SCORE: 4", Text(gm.scoreText).text);
    }

    [Fact]
    public void PostProcessingAppliesSavedChoicesAndOnlyAStoredOneTurnsOn()
    {
        Load();
        Assert.Equal(new[] { "Bloom", "Vignette", "ColorGrading" }, Scene.Effects());

        PlayerPrefs.SetInt(PostProcessingManager.SETTINGS_GRAIN, 1);
        PlayerPrefs.SetInt(PostProcessingManager.SETTINGS_BLOOM, 2);
        PlayerPrefs.SetInt(PostProcessingManager.SETTINGS_VIGNETTE, 0);
        Scene.Load();
        // Only 1 switches an effect on: Grain at 1 appears, Bloom at 2 and Vignette at 0 both drop
        // out, and ColorGrading, never saved, keeps its default.
        Assert.Equal(new[] { "Grain", "ColorGrading" }, Scene.Effects());
    }
}
