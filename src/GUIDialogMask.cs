using System;
using UnityEngine;

/// <summary>
/// The backdrop behind an open dialog; a click on it runs hdlMaskClicked.
/// </summary>
public class GUIDialogMask : MonoBehaviour
{
    public Action hdlMaskClicked;

    void OnClick()
    {
        if (hdlMaskClicked != null)
            hdlMaskClicked();
    }
}
