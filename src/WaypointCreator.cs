/*
 * Marks a waypoint of the map. Settings draws its message distance around each one in the editor.
 */
using UnityEngine;

public class WaypointCreator : MonoBehaviour
{
}
