using System.Collections;
using UnityEngine;
using EventKit;

/// <summary>
/// The screen shown while a scene or the game loads. It shows the posted loading progress and tip,
/// and stays until the SceneSwitchDone of its own type arrives or EndAnim is called; then Show runs
/// the hide handler it was given.
/// </summary>
public class SceneSwitcher : MonoBehaviour, IEventListener
{
    public enum SceneSwitcherType
    {
        GameLoading,
    }

    /// <summary>
    /// The prefab of each switcher is named after its type.
    /// </summary>
    public static string GetPrefabNameByType(SceneSwitcherType type)
    {
        return type.ToString();
    }

    public SceneSwitcherType switcherType = SceneSwitcherType.GameLoading;
    public UILabel lblTip;
    public UIProgressBar progressBar;

    private bool _displaying;
    private bool _registered;

    public SceneSwitcherType SwitcherType
    {
        get { return switcherType; }
    }

    public void Init()
    {
        _displaying = true;
        if (!_registered)
        {
            _registered = true;
            App.EventMgr.Register(EventId.SceneSwitchDone, this);
            App.EventMgr.Register(EventId.GameLoadingProgress, this);
            App.EventMgr.Register(EventId.GameLoadingProgressTip, this);
            App.EventMgr.Register(EventId.LoginSceneProgressBar, this);
            App.EventMgr.Register(EventId.LoginSceneSwitchAllTip, this);
        }
    }

    /// <summary>
    /// Waits while displaying, then runs hideHdl and posts SceneSwitcherDone.
    /// </summary>
    public IEnumerator Show(IEnumerator hideHdl)
    {
        while (_displaying)
            yield return null;

        Unregister();
        if (hideHdl != null)
            yield return hideHdl;
        App.EventMgr.Post(EventId.SceneSwitcherDone, null);
    }

    public void EndAnim()
    {
        _displaying = false;
    }

    public void OnEvent(EventId eventId, object param)
    {
        switch (eventId)
        {
            case EventId.SceneSwitchDone:
                if ((SceneSwitcherType)param == switcherType)
                    EndAnim();
                break;
            case EventId.GameLoadingProgress:
                if (progressBar != null)
                    progressBar.value = Mathf.Clamp01((int)param / 100f);
                break;
            case EventId.GameLoadingProgressTip:
                if (lblTip != null)
                    lblTip.text = param as string;
                break;
            case EventId.LoginSceneProgressBar:
                if (progressBar != null)
                    progressBar.gameObject.SetActive((bool)param);
                break;
            case EventId.LoginSceneSwitchAllTip:
                if (lblTip != null)
                    lblTip.gameObject.SetActive((bool)param);
                break;
        }
    }

    void OnDestroy()
    {
        Unregister();
    }

    void Unregister()
    {
        if (!_registered || App.EventMgr == null)
            return;
        _registered = false;
        App.EventMgr.Remove(EventId.SceneSwitchDone, this);
        App.EventMgr.Remove(EventId.GameLoadingProgress, this);
        App.EventMgr.Remove(EventId.GameLoadingProgressTip, this);
        App.EventMgr.Remove(EventId.LoginSceneProgressBar, this);
        App.EventMgr.Remove(EventId.LoginSceneSwitchAllTip, this);
    }
}
