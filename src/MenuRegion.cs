/*
 * DraggableRegion subclass whose constructor adds no behavior of its own.
 */
using UnityEngine;

public class MenuRegion : DraggableRegion 
{
    public MenuRegion()
    {

    }
}
