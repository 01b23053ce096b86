/*
 * Holds the player's current slot and destination and defines no methods.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public int currentSlot;
    public Vector3 destination;
}
