/*
 * Coordinates drag and drop between registered IDraggable and IDroppable objects. AddDraggable
 * installs drag and drop callbacks on each draggable that route into Drag and Drop. These move
 * dragState between None and Dragging, show and clear a custom cursor through App.GUIMgr, and
 * deliver the drop to the registered droppable under UICamera's last hit. While Lock is in effect,
 * both callbacks only raise notifyLockHdl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DragDropController
{
    public enum DragState
    {
		Dragging,
	    Locking,
	    None,
    };



    public enum DragType
    {
        Generals,
    };

    public delegate void DragHandler(IDraggable sender, Vector2 delta, object param);
    public delegate void DropHandler(IDraggable sender, object param);
	public delegate GameObject GetCustomCursorHandler(IDraggable draggable);
	public delegate void NotifyDraggedHandler(IDraggable sender, Vector2 delta, object param);
	public delegate void NotifyDroppedHandler(IDraggable sender, IDroppable receiver, object param);
	public delegate void NotifyLockHandler();


	public GameObject cursor;
    public GetCustomCursorHandler getCustomCursorHandler;

    public event NotifyDraggedHandler notifyDraggedHdl;
    public event NotifyDroppedHandler notifyDroppedHdl;
	public event NotifyLockHandler notifyLockHdl;

    public DragState dragState = DragState.None;

	public int customCursorDepth = 1500;

    private List<IDraggable> _draggableList = new List<IDraggable>();
    private List<IDroppable> _droppableList = new List<IDroppable>();

    public void Clear()
    {
        // Both lists are copied to arrays because RmvDraggable and RmvDroppable remove from them
        // during the loops.
        var draggableToDelete = _draggableList.ToArray();
        var droppableToDelete = _droppableList.ToArray();

        foreach (var input in draggableToDelete)
        {
            RmvDraggable(input);
        }

        foreach (var input in droppableToDelete)
        {
            RmvDroppable(input);
        }

        App.GUIMgr.ClearCustomCursor();

        // Unlock also ends any drag in progress, since it forces dragState back to None.
        Unlock();
    }



	public void Lock()
	{
		this.dragState = DragState.Locking;
	}

	public void Unlock()
	{
		this.dragState = DragState.None;
	}



    public void AddDraggable(IDraggable draggable)
    {
        _draggableList.Add(draggable);
        draggable.SetDragHandler((IDraggable sender, Vector2 delta, object param) =>
            {
				if (dragState == DragState.Locking)
				{
					if (this.notifyLockHdl != null)
						notifyLockHdl();
					return;
				}

                // Drag returns true only for the call that starts a drag and finds a cursor, so
                // notifyDraggedHdl fires at most once per drag.
                bool started = Drag(sender, delta, param);
                if(started && notifyDraggedHdl != null)
                    notifyDraggedHdl(sender, delta, param);
            });



        draggable.SetDropHandler((IDraggable sender, object param) =>
        {
			if (dragState == DragState.Locking)
			{
				if (this.notifyLockHdl != null)
					notifyLockHdl();
				return;
			}

			// notifyDroppedHdl fires after every unlocked drop callback, with a null receiver when
			// no drag was in progress or no registered droppable was hit.
			IDroppable dropped = Drop(sender, param);
            if (notifyDroppedHdl != null)
                notifyDroppedHdl(draggable, dropped, param);

        });
    }

    public void RmvDraggable(IDraggable draggable)
    {
        _draggableList.Remove(draggable);
        // Clearing both callbacks detaches the draggable, so its later events no longer reach this
        // controller.
        draggable.SetDragHandler(null);
        draggable.SetDropHandler(null);
    }

    public void AddDroppable(IDroppable droppable)
    {
        _droppableList.Add(droppable);
    }

    public void RmvDroppable(IDroppable droppable)
    {
        _droppableList.Remove(droppable);
    }



    private bool Drag(IDraggable sender, Vector2 delta, object param)
    {
        if (dragState == DragState.Dragging)
            return false;

        // The state is set before the cursor is looked up, so a drag without a cursor still counts
        // as started and a later Drop call will complete it.
        dragState = DragState.Dragging;

        var tmpCursor = GetCurrentCursor(sender);
        if (tmpCursor != null)
        {
            App.GUIMgr.SetCustomCursor(tmpCursor);
            return true;
        }

        return false;
    }

    private IDroppable Drop(IDraggable sender, object param)
    {
        if (dragState == DragState.None)
            return null;

        dragState = DragState.None;

        App.GUIMgr.ClearCustomCursor();

        // The target comes from UICamera's last raycast hit; a droppable anywhere up the
        // collider's parents counts, but only if it was registered with AddDroppable.
        var hitInfo = UICamera.lastHit;
        if (hitInfo.collider != null && UICamera.IsResponsive(hitInfo.collider.gameObject))
        {
            var droppable = hitInfo.collider.GetComponentInParent<IDroppable>();

            if (_droppableList.Contains(droppable))
            {
                droppable.Dropped(sender, param);
                return droppable;
            }
        }

        return null;
    }

    private GameObject GetCurrentCursor(IDraggable draggable)
    {
        // The cursor is built once and then kept in the field, so every later drag reuses it
        // whatever the draggable; sortingOrder 6000 is set on its UIPanel only when it is created.
        if( cursor != null)
            return cursor;

        if (getCustomCursorHandler != null)
        {
            cursor = getCustomCursorHandler(draggable);
            if (cursor == null)
                return null;

            cursor.GetOrAddComponent<UIPanel>().sortingOrder = 6000;

            return cursor;
        }

        return null;
    }
}
