/*
 * Concrete Draggable with default behaviour that requires a BoxCollider.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class DraggableContainer : Draggable
{
}
