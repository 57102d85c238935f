/*
 * Marks a scene object as a spawn location for one team.
 */
using UnityEngine;

public class SpawnPoint:MonoBehaviour
{
    public TeamColours Team;
}
