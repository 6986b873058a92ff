/*
 * Shows or hides a child object named "flag" by polling a caller-supplied predicate once per
 * second, starting at once; with no predicate set, the flag is hidden.
 */
using UnityEngine;
using System;

public class UpgradeHintFlag : MonoBehaviour
{
    public Func<bool> hdlActive;
    private GameObject _flag;
    private bool _active;
    private bool active
    {
        get { return _active; }
        set
        {
            _active = value;
            _flag.SetActive(_active);
        }
    }

    private void Start()
    {
        // Set before InvokeRepeating so the first HeartBeat, at zero delay, already has _flag for
        // the active setter.
        _flag = transform.Find("flag").gameObject;
        InvokeRepeating("HeartBeat", 0, 1);
    }

    private void HeartBeat()
    {
        if (hdlActive != null)
        {
            active = hdlActive();
        }
        else
        {
            active = false;
        }
    }
}
