/*
 * A behaviour with no members; tests expect it enabled on the start menu.
 */
using UnityEngine;

public class MenuCameraController : MonoBehaviour
{
}
