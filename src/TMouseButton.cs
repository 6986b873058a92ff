using UnityEngine;

public class TMouseButton : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
    {
	
	}
	
	    /// <summary>
	    /// Counts the frames since this behaviour started.
	    /// </summary>
	    private int i;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0))
        {

        }

        if (Input.GetMouseButtonDown(0))
        {

        }
        if (Input.GetMouseButtonUp(0))
        {
        }
        i++;
    }
}
