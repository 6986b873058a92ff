using System;
using UnityEngine;

/// <summary>
/// The chat row of the console: the mail and report tabs and a preview slot that shows the newest
/// entry, or a default preview when there is none.
/// </summary>
public class ConsoleNavigationChatMenu : ConsoleNavigationMenu
{
    public GameObject previewRoot;
    public GameObject defaultPreview;

    public Action hdlOnDefaultPreviewClicked;

    private GameObject _preview;

    protected override string TriggerPrefix { get { return "ConsoleNavigationChatMenu"; } }

    public void Init()
    {
        UIEventListener.Get(defaultPreview).onClick = go =>
        {
            if (hdlOnDefaultPreviewClicked != null)
            {
                hdlOnDefaultPreviewClicked();
            }
        };
        Utils.SetActive(defaultPreview, _preview == null);
    }

    public void AttachToPreview(GameObject go)
    {
        DettachPreview();
        _preview = go;
        Utils.AddChildAndReset(previewRoot, go);
        Utils.SetActive(go, true);
        Utils.SetActive(defaultPreview, false);
    }

    /// <summary>
    /// Destroys the attached preview and shows the default one.
    /// </summary>
    public void DettachPreview()
    {
        if (_preview != null)
        {
            Destroy(_preview);
            _preview = null;
        }
        Utils.SetActive(defaultPreview, true);
    }
}
