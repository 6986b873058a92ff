/*
 * On start, runs sum through Task.Recursion: a MultiTask holding a counting coroutine and a web
 * request, followed by a second counting pass. cor0 prints 0 to 9 one frame apiece and then nests
 * cor1, which prints 10 to 19.
 */
using UnityEngine;
using System.Collections;

public class TCoroutine : MonoBehaviour 
{

    IEnumerator cor0()
    {
        for (int i = 0; i < 10; ++i)
        {
            print(i);
            yield return null;
        }
        yield return cor1();
    }

    IEnumerator cor1()
    {
        for (int i = 10; i < 20; ++i)
        {
            print(i);
            yield return null;
        }
    }

    IEnumerator corWWW()
    {
        WWW www = new WWW("http://www.baidu.com");
        yield return www;
    }

    IEnumerator sum()
    {
        MultiTask mt = new MultiTask();
        mt.AddSubTask(cor0());
        mt.AddSubTask(corWWW());
        yield return mt.Exec();
        yield return cor1();
    }

	void Start () 
    {
        StartCoroutine(Task.Recursion(sum()));
	}
	
}
