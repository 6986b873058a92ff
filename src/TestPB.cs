using UnityEngine;
using System.Collections;

public class TestPB : MonoBehaviour
{
	public UIProgressBar pb;
	// Use this for initialization
	void Start() 
    {
        pb.value = 0;
        StartCoroutine(UpdatePBValueCoroutine());
	}

    IEnumerator UpdatePBValueCoroutine()
    {
        // At 0.001 per frame this takes about 1000 frames to fill.
        while (pb.value < 1)
        {
            pb.value += 0.001f;
            yield return null;
        }
    }
	// Update is called once per frame
	void Update () 
    {
	
	}
}
