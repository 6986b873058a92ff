/// <summary>
/// A plain draggable area: its NGUI drags and drops go to the DragDropController it is added to,
/// and it accepts drops without reacting to them.
/// </summary>
public class DraggableRegion : Draggable
{
}
