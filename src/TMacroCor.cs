/*
 * Tries nesting coroutines: PP0 and PP1 each wrap a five-step printing loop. On start, PP0 is run
 * through Task.Recursion and prints P0 0 to P0 4, one line per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TMacroCor : MonoBehaviour 
{
    IEnumerator P0()
    {
        for (int i = 0; i < 5; ++i)
        {
            print("P0 " + i);
            yield return null;
        }
    }

    IEnumerator PP0()
    {
        yield return P0();
    }

    IEnumerator P1()
    {
        for (int i = 0; i < 5; ++i)
        {
            print("P1 " + i);
            yield return null;
        }
    }

    IEnumerator PP1()
    {
        yield return P1();
    }
	// Use this for initialization
	void Start () 
    {
         MultiTask mt = new MultiTask();
         mt.AddSubTask(PP0());
         mt.AddSubTask(PP1());
         StartCoroutine(Task.Recursion(PP0()));
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
