using UnityEngine;

public class MinHeapTest : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
    {

        // Unsorted values with duplicates and a minimum in the middle to exercise heapify.
        int[] vals = new int[]{ 3, 4, 5, 6, 7, 8, 9, 10, 1, 2, 4, 5, 6, 7, 8, 20, 21 };
        // The comparer returns true when the left value is smaller, which makes this a min-heap.
        MinHeap<int> h = new MinHeap<int>(vals, (int lhr, int rhr) =>
        {
            return lhr < rhr;
        });
        h.Print();
        h.Print();
        // Inserting 0, below every existing value, checks that a new minimum sifts up to the root.
        h.Insert(0);
        h.Print();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
