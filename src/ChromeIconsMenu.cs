using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the icon menus a Chrome holds. Subclasses set openingAnim and closingAnim in InitMenu;
/// Open and Close run them and track the state, and HideTemporally/ResumeFromHide take the menu off
/// screen for a while without touching that state.
/// </summary>
public class ChromeIconsMenu : GUIView
{
    public float openDuration = 0.3f;
    public float closeDuration = 0.3f;

    protected BaseAnimation openingAnim;
    protected BaseAnimation closingAnim;
    protected Chrome _chrome;

    protected bool _opened = false;
    protected bool _opening = false;
    protected bool _closing = false;

    private bool _hiddenTemporally = false;
    private bool _activeBeforeHide = true;

    public bool Opened { get { return _opened; } }
    public bool Opening { get { return _opening; } }
    public bool Closing { get { return _closing; } }

    public virtual void InitMenu(Chrome chrome)
    {
        _chrome = chrome;
    }

    /// <summary>
    /// Plays the opening animation; an open or opening menu is left as it is.
    /// </summary>
    public virtual IEnumerator Open(params object[] args)
    {
        if (_opened || _opening)
        {
            yield break;
        }

        _opening = true;
        _closing = false;
        yield return OpeningAnimation();
        _opening = false;
        _opened = true;
        OpenAnimComplete();
    }

    /// <summary>
    /// Plays the closing animation; a closed menu is left as it is.
    /// </summary>
    public virtual IEnumerator Close()
    {
        if (!_opened && !_opening)
        {
            yield break;
        }

        _closing = true;
        _opening = false;
        yield return ClosingAnimation();
        _closing = false;
        _opened = false;
        CloseAnimComplete();
    }

    public virtual IEnumerator OpeningAnimation()
    {
        if (openingAnim != null)
        {
            openingAnim.Reset();
            yield return openingAnim.DoAnimation();
        }
    }

    public virtual IEnumerator ClosingAnimation()
    {
        if (closingAnim != null)
        {
            closingAnim.Reset();
            yield return closingAnim.DoAnimation();
        }
    }

    protected virtual void OpenAnimComplete()
    {
    }

    protected virtual void CloseAnimComplete()
    {
    }

    /// <summary>
    /// Deactivates the menu and remembers whether it was active, so ResumeFromHide restores it.
    /// </summary>
    public virtual void HideTemporally()
    {
        if (_hiddenTemporally)
        {
            return;
        }
        _hiddenTemporally = true;
        _activeBeforeHide = gameObject.activeSelf;
        gameObject.SetActive(false);
    }

    public virtual void ResumeFromHide()
    {
        if (!_hiddenTemporally)
        {
            return;
        }
        _hiddenTemporally = false;
        gameObject.SetActive(_activeBeforeHide);
    }
}
