/*
 * A component that only stores a public parameterless callback; nothing here invokes it.
 */
using UnityEngine;

public class GUIInvoker : MonoBehaviour
{
    public delegate void GUIHandler();
    public GUIHandler guiHandler;
}
