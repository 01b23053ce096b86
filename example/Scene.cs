// The host's part of loading the scene: an object for each thing the scripts are wired to, with the
// public fields set as the inspector would. The start command and the tests both load it here.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public static class Scene
{
    public static GameManager Load()
    {
        // Clear also resets the time scale and drops cached prefs, so each load rereads prefs.txt;
        // Engine.time is not reset.
        Engine.Clear();

        // Frames call scripts in creation order, so GameManager, made last, gets Awake, Start and
        // Update after every other script.
        var player = new GameObject("Player");
        player.AddComponent<PlayerController>();
        var mCamera = new GameObject("Main Camera");
        mCamera.AddComponent<MenuCameraController>();
        mCamera.AddComponent<CameraController>();
        new GameObject("Lines");
        var spawner = new GameObject("MeteorSpawner").AddComponent<MeteorSpawnerController>();
        spawner.meteor = new GameObject("Meteor");
        // The inactive template is skipped by frames and by GameObject.Find; each spawned copy is
        // a new active object named Meteor(Clone), which Meteors counts.
        spawner.meteor.SetActive(false);

        var volume = new GameObject("PostProcessing").AddComponent<PostProcessVolume>();
        volume.profile = new PostProcessProfile();
        // All six start active; with no saved prefs the tests expect only Bloom, Vignette and
        // ColorGrading to remain active after load.
        volume.profile.settings.AddRange(new PostProcessEffectSettings[]
        {
            new ChromaticAberration(), new Bloom(), new Grain(), new Vignette(), new ColorGrading(), new AmbientOcclusion()
        });
        volume.gameObject.AddComponent<PostProcessingManager>().PPV = volume;

        new GameObject("AdManager").AddComponent<AdManager>();

        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        spawner.gameManager = gameManager;
        gameManager.player = player;
        gameManager.mCamera = mCamera;
        gameManager.controllers = new GameObject("Controllers");
        gameManager.deathMenu = new GameObject("DeathMenu");
        gameManager.retryMenu = new GameObject("RetryMenu");
        gameManager.scoreText = Text("ScoreText");
        gameManager.debugText = Text("DebugText");
        gameManager.infoText = Text("InfoText");
        gameManager.warpParticleSystem = new GameObject("Warp").AddComponent<ParticleSystem>();
        // main is a struct that writes through to its system, so setting startSpeed on this copy
        // changes the warp particles.
        var warpMain = gameManager.warpParticleSystem.main;
        warpMain.startSpeed = 40;

        // A zero-second run is exactly one frame: every script gets Awake, Start and one Update
        // before the manager is returned.
        Engine.Run(0);
        return gameManager;
    }

    /// <summary>
    /// Unlike GameObject.Find, this also returns inactive objects, such as Lines before a run
    /// starts.
    /// </summary>
    public static GameObject Get(string name) => Engine.Objects.Find(o => o.name == name);

    public static int Meteors() => Engine.Objects.Count(o => o.name == "Meteor(Clone)");

    public static IEnumerable<string> Effects() =>
        Get("PostProcessing").GetComponent<PostProcessVolume>().profile.settings.Where(s => s.active).Select(s => s.GetType().Name);

    static GameObject Text(string name)
    {
        var text = new GameObject(name);
        text.AddComponent<TextMeshProUGUI>();
        return text;
    }
}
