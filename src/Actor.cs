/*
 * Declares an empty Actor class with only a parameterless constructor.
 */
using UnityEngine;

public class Actor
{
    public Actor()
    {
    }
}
