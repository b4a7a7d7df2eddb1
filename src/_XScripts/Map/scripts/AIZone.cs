/*
 * Holds a zone's 2D position and size as plain serializable data.
 */
using UnityEngine;

[System.Serializable]
public class AIZoneData
{
    public Vector2 position;
    public Vector2 size;
}
