/*
 * Runs one round of the game and the menu around it. Start caches components and calls
 * ResetGameStatus, which puts everything in the menu state. StartGame turns on spawning, the game
 * camera, the player and the IncreaseScore coroutine. FinishGame stops that coroutine and stores
 * the high score in PlayerPrefs, and RestartGame may show a full-screen ad before resetting.
 * SlowDown starts a timed slow motion that Update eases Time.timeScale into and back out of, while
 * IncreaseScore reads the same clock flag to pause the difficulty ramp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.PostProcessing;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Captured once in Start, this is the baseline that every reset and FinishGame restore.
    /// </summary>
    private float defaultTimeScale;
    /// <summary>
    /// Set in SlowDown to defaultTimeScale times the pickup's factor, and this is where Update
    /// lerps Time.timeScale down to.
    /// </summary>
    private float destinationTimeScale;


    public ParticleSystem warpParticleSystem;
    public ParticleSystem.MainModule warpParticleSystemMain;
    private float originalWarpSpeed;


    public float score;
    private int lastIntScore;

    public GameObject scoreText;
    public GameObject debugText;
    public GameObject infoText;

    private TextMeshProUGUI scoreTextTMP;
    private TextMeshProUGUI debugTextTMP;
    private TextMeshProUGUI infoTextTMP;

 

    private GameObject meteorSpawner;
    private GameObject lines;
    private MeteorSpawnerController meteorSpawnerController;
    public GameObject mCamera;
    public GameObject player;
    public GameObject controllers;
    public GameObject deathMenu;
    public GameObject retryMenu;

    public int playerDefaultSlot;
    public Vector3 playerDefaultPosition;

    public float meteorSpeed;
    private float lastMeteorSpeedBeforeClock;
    
   
    /// <summary>
    /// These two caps bound the difficulty ramp in IncreaseScore.
    /// </summary>
    private float maxMeteorSpeed = 270;

    public float meteorSpawnRate;
    private float lastMeteorSpawnRateBeforeClock;
    private float minMeteorSpawnRate = 0.6f;


    public float deltaTime;
    
    public bool isStarted;
    public bool isAlive;

    private PlayerController playerController;


    private bool isClockTaken;
    private DateTime clockTakenAt;
    private float clockTimeScale;
    private float clockDuration;

    /// <summary>
    /// Starts at -1 so the first RestartGame checks for an ad.
    /// </summary>
    int tries = -1;



    void Start()
    {
        defaultTimeScale = Time.timeScale;
        playerDefaultSlot = 2;
        playerDefaultPosition = new Vector3(0,0,0);

        playerController = player.GetComponent<PlayerController>();
        scoreTextTMP = scoreText.GetComponent<TextMeshProUGUI>();
        debugTextTMP = debugText.GetComponent<TextMeshProUGUI>();
        infoTextTMP = infoText.GetComponent<TextMeshProUGUI>();
        lines = GameObject.Find("Lines");
        meteorSpawner = GameObject.Find("MeteorSpawner");
        meteorSpawnerController = meteorSpawner.GetComponent<MeteorSpawnerController>();

        warpParticleSystemMain = warpParticleSystem.main;
        originalWarpSpeed = warpParticleSystemMain.startSpeed.constant;

        ResetGameStatus();
    }


    void Update()
    {
        if (isStarted && isAlive)
        {
            if (isClockTaken)
            {
                // Uses wall-clock time, which Time.timeScale does not slow, so slow motion cannot
                // stretch its own duration.
                double secondsPast = (DateTime.UtcNow - clockTakenAt).TotalSeconds;
              
                if (secondsPast >= clockDuration)
                {
                    
                    isClockTaken = false;
                    GiveInfo("Slow motion over");
                }
                else
                {
                    // Shows the whole seconds left. For example, a duration of 5 with 0.3 s gone
                    // gives (int)5.7 = 5.
                    GiveInfo((int)(clockDuration+1-secondsPast)+"");

                }
                
                if ( Time.timeScale > destinationTimeScale)
                {
                    // Because Time.deltaTime is itself scaled, this easing slows down as the time
                    // scale drops.
                    Time.timeScale = Mathf.Lerp(Time.timeScale, destinationTimeScale, 5 * Time.deltaTime);
                }
                
            }
            else if ( Time.timeScale < defaultTimeScale)
            {
                Time.timeScale = Mathf.Lerp(Time.timeScale, defaultTimeScale, 5 * Time.deltaTime);
            }
        }
        

    }

    private void DetectControls()
    {
        
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (isStarted || !isAlive)
            {
                RestartGame();
            }
        }
        
    }

    public void StartGame()
    {
        isStarted = true;

        lines.SetActive(true);

        scoreText.GetComponent<TextMeshProUGUI>().text = "SCORE: 0";

        lastMeteorSpeedBeforeClock = -1;
        lastMeteorSpawnRateBeforeClock = -1;
       

        meteorSpawnerController.startSpawningMeteors();
               
        mCamera.GetComponent<MenuCameraController>().enabled = false;
        mCamera.GetComponent<CameraController>().enabled = true;

        playerController.enabled = true;

        controllers.SetActive(true);

        deathMenu.SetActive(false);
        retryMenu.SetActive(false);

        // Started by name so the StopCoroutine("IncreaseScore") call in FinishGame can stop it.
        StartCoroutine("IncreaseScore");
        AdManager.instance.HideBanner();
        AdManager.instance.RequestFullScreenAd();

    }

    public void FinishGame()
    {
        StopCoroutine("IncreaseScore");



        isStarted = false;
        isAlive = false;
        // Restored here directly because Update only eases the time scale while a round is
        // running.
        Time.timeScale = defaultTimeScale;


        player.SetActive(false);
        controllers.SetActive(false);

        retryMenu.SetActive(true);

        scoreTextTMP.text = "GAME OVER, SCORE: " + lastIntScore;

        int highscore = PlayerPrefs.GetInt("highscore", 0);

        if (lastIntScore > highscore)
        {
            PlayerPrefs.SetInt("highscore", lastIntScore);
            scoreTextTMP.text += "\nNEW HIGH SCORE";
        }

        AdManager.instance.RequestBanner();

    }


    /// <summary>
    /// Leaves isAlive true and isStarted false, so Update does nothing until StartGame runs.
    /// </summary>
    private void ResetGameStatus()
    {


        destinationTimeScale = defaultTimeScale;
        Time.timeScale = defaultTimeScale;

        isStarted = false;
        isAlive = true;

        isClockTaken = false;

        meteorSpeed = 90;
        meteorSpawnRate = 1.3f;
        // Starts at -1 because the first IncreaseScore tick adds 1, so the first score shown is
        // "SCORE: 0".
        score = -1;
        lastIntScore = -1;

        mCamera.GetComponent<MenuCameraController>().enabled = true;
        mCamera.GetComponent<CameraController>().enabled = false;

        lines.SetActive(false);
        meteorSpawnerController.stopSpawningMeteors();

        warpParticleSystemMain.startSpeed = originalWarpSpeed;
        
        ResetPlayerStatus();
        playerController.enabled = false;


        controllers.SetActive(false);


        deathMenu.SetActive(true);
        retryMenu.SetActive(false);

        int highscore = PlayerPrefs.GetInt("highscore", 0);
        scoreTextTMP.text = "HIGH SCORE: "+ highscore;

        HideInfoText();
    }

    public void RestartGame()
    {

        // Traced from -1: an ad shown sets tries to 0, and the increment makes it 1. The next
        // restart skips the check and makes it 2, and the one after checks again. If no ad is
        // loaded, tries keeps growing past 2 and every restart checks.
        if (tries < 0 || tries >= 2)
        {
            if (AdManager.instance.fullScreenAd != null)
            {
                if (AdManager.instance.fullScreenAd.IsLoaded())
                {
                    AdManager.instance.ShowFullScreenAd();
                    tries = 0;
                }
            }
        }
        tries++;


        // Reactivated before the reset because FinishGame deactivated the player.
        player.SetActive(true);
        
        ResetGameStatus();

    }

    private void ResetPlayerStatus()
    {
        playerController.currentSlot = playerDefaultSlot;
        playerController.transform.position = playerDefaultPosition;
        playerController.destination = playerDefaultPosition;
    }




    public void increaseScore(int scoreFactor)
    {
        GiveInfo("+" + scoreFactor);
        score += scoreFactor;
        UpdateScore();
    }

    /// <summary>
    /// Only the first pickup records the factor, duration and snapshots. A pickup while slow motion
    /// is active just restarts the timer with the original values.
    /// </summary>
    public void SlowDown(float timeScale, float duration)
    {
       
        if (!isClockTaken)
        {
            isClockTaken = true;
            clockTimeScale = timeScale;
            clockDuration = duration;
            lastMeteorSpeedBeforeClock = meteorSpeed;
            lastMeteorSpawnRateBeforeClock = meteorSpawnRate;
            destinationTimeScale = defaultTimeScale * clockTimeScale;
        }
        clockTakenAt = DateTime.UtcNow;

    }


    /// <summary>
    /// Keeps each live particle's direction and sets its speed. A particle with zero velocity stays
    /// at zero, since normalizing a zero vector gives zero.
    /// </summary>
    private void SetWarpSpeed(float speed)
    {
        int count = warpParticleSystem.particleCount;
     
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[count];
        warpParticleSystem.GetParticles(particles);

        for (int i = 0; i < particles.Length; i++)
        {
            ref ParticleSystem.Particle particle = ref particles[i];
            particle.velocity = particle.velocity.normalized * speed;
        }
        warpParticleSystem.SetParticles(particles, count);
    }

    public void GiveInfo(String text)
    {
        // Cancelling the pending hide gives the newest message the full 1.5 seconds.
        CancelInvoke("HideInfoText");
        infoTextTMP.alpha = 1;
        infoTextTMP.text = text;

        Invoke("HideInfoText", 1.5f);
    }

    public void HideInfoText()
    {
        infoTextTMP.alpha = 0;
    }



    /// <summary>
    /// Each tick adds 1 to the score and, unless slow motion is active, raises meteorSpeed by 1 up
    /// to 270 and lowers meteorSpawnRate by 0.01 down to 0.6. From the reset values, speed reaches
    /// its cap after 180 ticks and spawn rate after 70.
    /// </summary>
    IEnumerator IncreaseScore()
    {
        while (true)
        {
            if (!isClockTaken && meteorSpeed < maxMeteorSpeed)
            {
                meteorSpeed += 1;
            }
            if (!isClockTaken && meteorSpawnRate > minMeteorSpawnRate)
            {
                meteorSpawnRate -= 0.01f;
            }
            // The clamp is needed because repeated 0.01 float steps can land just below the
            // minimum.
            if (meteorSpawnRate < minMeteorSpawnRate)
            {
                meteorSpawnRate = minMeteorSpawnRate;
            }
            score += 1;
            UpdateScore();
            // WaitForSeconds counts scaled time, so waiting Time.timeScale seconds gives about one
            // tick per real second. At scale 0.5, a 0.5 s wait is about one real second.
            yield return new WaitForSeconds(Time.timeScale);
        }
    }


    private void UpdateScore()
    {
        lastIntScore = Mathf.RoundToInt(score);
        scoreTextTMP.text = "SCORE: " + lastIntScore;
    }


    /// <summary>
    /// Keeps an exponential moving average of frame time with weight 0.1 and returns its
    /// reciprocal. A steady 0.016 s frame converges to about 62.5.
    /// </summary>
    float GetFPS()
    {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        return 1.0f / deltaTime;
    }

}
