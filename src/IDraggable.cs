/// <summary>
/// Something the user can drag; DragDropController sets the handlers that get its drag and drop.
/// </summary>
public interface IDraggable
{
    void SetDragHandler(DragDropController.DragHandler onDragHdl);
    void SetDropHandler(DragDropController.DropHandler onDropHdl);
}

/// <summary>
/// Something a draggable can be dropped on.
/// </summary>
public interface IDroppable
{
    void Dropped(IDraggable go, object param);
}
