/*
 * Holds one building's name, screen position and HP for the overlay; Reset zeroes all of them.
 */
using UnityEngine;

public class BuildingDisplayVO
{
    public string buildingName;
    public Vector2 screenPos;
    public float curHP;
    public float maxHP;

    public BuildingDisplayVO()
    {
    }

    public void Reset()
    {
        buildingName = string.Empty;
        screenPos = Vector2.zero;
        curHP = 0f;
        maxHP = 0f;
    }
}
