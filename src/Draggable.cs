/*
 * Base component that forwards NGUI drag, drop and release events to the callbacks a
 * DragDropController installs. OnDrag calls the drag callback only when OnDragStarted allows it, a
 * drop or a press release calls the drop callback, and subclasses can override these hooks and
 * Dropped.
 */
using UnityEngine;

public abstract class Draggable : MonoBehaviour, IDraggable, IDroppable
{
    protected DragDropController.DragHandler _onDragHdl;
    protected DragDropController.DropHandler _onDropHdl;

    public object dragParam;
    public object dropParam;

    protected Draggable()
    {
        
    } 

    public virtual void OnDrag(Vector2 delta)
    {
        if (this.OnDragStarted(delta))
        {
            if (_onDragHdl != null)
            {
                _onDragHdl(this, delta, this.dragParam);
            }
        }
    }

    public virtual void OnDrop(GameObject go)
    {
        OnDragStopped();

        if (_onDropHdl != null)
            _onDropHdl(this, dropParam);
    }

    public virtual void OnPress(bool press)
    {
        OnDragStopped();

        // Only a release reports a drop; pressing down just runs OnDragStopped.
        if (!press && _onDropHdl != null)
            _onDropHdl(this, dropParam);
    }

    public virtual bool OnDragStarted(Vector2 delta)
    {
        return true;
    }
    
    public virtual void OnDragStopped() 
    {  

    }

    public void SetDragHandler(DragDropController.DragHandler onDragHdl)
    {
        _onDragHdl = onDragHdl;
    }

    public void SetDropHandler(DragDropController.DropHandler onDropHdl)
    {
        _onDropHdl = onDropHdl;
    }



    public virtual void Dropped(IDraggable go, object param)
    {
        
    }
}
