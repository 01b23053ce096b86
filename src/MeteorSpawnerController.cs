using System.Collections;
using UnityEngine;

public class MeteorSpawnerController : MonoBehaviour
{
    public GameManager gameManager;
    public GameObject meteor;

    public void startSpawningMeteors()
    {
        StartCoroutine("SpawnMeteors");
    }

    public void stopSpawningMeteors()
    {
        StopCoroutine("SpawnMeteors");
    }

    IEnumerator SpawnMeteors()
    {
        while (true)
        {
            // The rate is read afresh each time, so the ramp in GameManager takes effect.
            yield return new WaitForSeconds(gameManager.meteorSpawnRate);
            Instantiate(meteor, transform.position, Quaternion.identity);
        }
    }
}
