/*
 * A dialog with no behavior of its own, driven by its mediator.
 */
using UnityEngine;

public class ActivityFirstPayDialog : GUIDialog
{

}
