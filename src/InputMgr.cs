/*
 * Declares InputMgr with only a parameterless constructor that does no work.
 */
using UnityEngine;

public class InputMgr
{
    public InputMgr()
    {
    }
}
