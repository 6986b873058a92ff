/*
 * Waits for three events (scene switch done, main chrome loaded and scene-switch animation done)
 * in any order, recording each in a flag, then resumes chrome loading through the GUI manager once
 * all three have arrived.
 */
using UnityEngine;

public class LoadingModule: Module
{
    void Start()
    {
        AddListener(EventId.SceneSwitchAnimationDone, OnLoadingAnimCompleted);
        AddListener(EventId.MainChromeLoaded, OnMainChromeLoaded);
        AddListener(EventId.SceneSwitchDone, OnSceneLoaded);
    }

	
	void Update ()
	{


	}

    /// <summary>
    /// These flags are set but never cleared here.
    /// </summary>
    private bool _sceneLoaded = false;
    private bool _mainChromeLoaded = false;
    private bool _loadingAnimCompleted = false;

    void OnSceneLoaded(object param)
    {
        _sceneLoaded = true;
        CheckLoadingComplete();
    }

    void OnMainChromeLoaded(object param)
    {
        _mainChromeLoaded = true;
        CheckLoadingComplete();
    }

    void OnLoadingAnimCompleted(object param)
    {
        _loadingAnimCompleted = true;
        CheckLoadingComplete();
    }

    void CheckLoadingComplete()
    {
        // This first passes when the last of the three events arrives; earlier ones do nothing.
        if(_sceneLoaded && _mainChromeLoaded && _loadingAnimCompleted)
        {
            App.GUIMgr.ContinueLoadChrome();
        }
    }
}
