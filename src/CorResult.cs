/*
 * Collects result objects in one list, and Merge appends another result's items in their order. A
 * null argument to Merge leaves the list as it is.
 */
using System.Collections.Generic;
using UnityEngine;

public class CorResult
{
    private List<System.Object> data = new List<object>();
    public List<System.Object> Data { get { return data; } }

    public void Merge(CorResult another)
    {
        if (another != null)
        {
            data.AddRange(another.data);
        }
    }
}
