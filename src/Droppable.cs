/*
 * Base drop target whose Dropped ignores drops unless overridden.
 */
using UnityEngine;

public abstract class Droppable : MonoBehaviour, IDroppable
{
    protected Droppable()
    {

    } 

    public virtual void Dropped(IDraggable go, object param)
    {
        
    }
}
