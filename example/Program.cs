// The start: loads the scene, then turns each typed command into what a button, pickup or collision
// does in the game, runs the frame loop and prints a status line read from the scene.
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

public static class Program
{
    const string Commands = "commands: start | wait SECONDS | bonus N | slow SCALE SECONDS | hit | retry";

    public static void Main()
    {
        // Invariant culture makes float.Parse accept 0.5 with a dot, and makes the status line
        // print one, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var gameManager = Scene.Load();
        Console.WriteLine(Status(gameManager) + " | effects on: " + string.Join(", ", Scene.Effects()));

        // The loop ends when input ends, because ReadLine then gives null.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // A blank line leaves no words, so words[0] throws IndexOutOfRangeException and the
            // usage line is printed.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Only wait sets this; every other command still runs Engine.Run(0), which is one
            // frame, so its effect shows in the status line.
            float seconds = 0;
            try
            {
                switch (words[0])
                {
                    case "start": gameManager.StartGame(); break;
                    case "wait": seconds = float.Parse(words[1]); break;
                    case "bonus": gameManager.increaseScore(int.Parse(words[1])); break;
                    case "slow": gameManager.SlowDown(float.Parse(words[1]), float.Parse(words[2])); break;
                    case "hit": gameManager.FinishGame(); break;
                    case "retry": gameManager.RestartGame(); break;
                    default: throw new FormatException();
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
            {
                // Input such as 'wait x', 'bonus 99999999999' or 'slow 0.5' prints the usage and
                // skips both the frame and the status line.
                Console.WriteLine(Commands);
                continue;
            }
            Engine.Run(seconds);
            Console.WriteLine(Status(gameManager));
        }
    }

    static string Status(GameManager gameManager)
    {
        var info = gameManager.infoText.GetComponent<TextMeshProUGUI>();
        // A score text such as 'GAME OVER, SCORE: 7\nNEW HIGH SCORE' prints as 'GAME OVER, SCORE:
        // 7 / NEW HIGH SCORE' to keep the status on one line; the info part shows only while its
        // alpha is above 0.
        return gameManager.scoreText.GetComponent<TextMeshProUGUI>().text.Replace("\n", " / ")
            + (info.alpha > 0 ? " | info: " + info.text : "")
            + " | menu: " + (gameManager.deathMenu.activeSelf ? "start" : gameManager.retryMenu.activeSelf ? "retry" : "none")
            + $" | timeScale {Time.timeScale:0.00} | meteorSpeed {gameManager.meteorSpeed}"
            + $" | spawnRate {gameManager.meteorSpawnRate:0.00} | meteors {Scene.Meteors()}";
    }
}
