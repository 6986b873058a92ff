/*
 * A MonoBehaviour that parents modules and attaches mediator components, calling their lifecycle
 * hooks in a fixed order: OnRegister then OnOpen on attach, and OnRemove before destroy. It also
 * forwards the Escape key to App and counts frames per second with a one-second repeating timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Game : MonoBehaviour
{
    private int frameCnt;
    private int fps;

    private bool testAreaDisplayed;

    public Game()
    {

    }

    public T CreateModule<T>(string name) where T : Module
    {
        // OnRegister runs right after creation, before the caller gets the module.
        T module = GameObjectMgr.CreateComponent<T>(name, transform);
        module.OnRegister();
        return module;
    }

    public void RemoveModule(string name)
    {
        // Find searches only direct children by name; if none matches, or the child has no Module,
        // the next line dereferences null.
        Module module = transform.Find(name).GetComponent<Module>();
        module.OnRemove();
        NGUITools.DestroyImmediate(module.gameObject);
    }

    public void ClearModules()
    {
        // Children are copied first because destroying them immediately while walking by index
        // would shift the remaining indices.
        List<Transform> childList = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            childList.Add(transform.GetChild(i));
        }
        foreach (Transform child in childList)
        {
            Module module = child.GetComponent<Module>();
            module.OnRemove();
            NGUITools.DestroyImmediate(module.gameObject);
        }
    }

    // Mediator
    public IMediator AttachMediator(Type mediatorType, GameObject go, System.Object param = null)
    {
        var mediator = go.GetComponent(mediatorType);
        // Existing mediators of this type are destroyed one at a time, each with an error log, so
        // the object ends up with exactly one fresh instance.
        while (mediator != null)
        {
            DebugLogger.LogError("should not attach multiple mediators on one GameObject!");
            UnityEngine.Object.DestroyImmediate(mediator);
            mediator = go.GetComponent(mediatorType);
        }
        var m = go.AddComponent(mediatorType) as IMediator;
        // OnRegister comes before OnOpen, so a Mediator has cached its view before it receives the
        // open parameter.
        m.OnRegister();
        m.OnOpen(param);
        return m;
    }

    public T AttachMediator<T>(GameObject go, System.Object param = null) where T : MonoBehaviour, IMediator
    {
        var mediator = go.GetComponent<T>();
        while (mediator != null)
        {
            DebugLogger.LogError("should not attach multiple mediators on one GameObject!");
            UnityEngine.Object.DestroyImmediate(mediator);
            mediator = go.GetComponent<T>();
        }
        var m = go.AddComponent<T>();
        m.OnRegister();
        m.OnOpen(param);
        return m;
    }

    public void RemoveMediatorAndDestroy(GameObject go)
    {
        IMediator m = go.GetComponent(typeof(IMediator)) as IMediator;
        if(m != null)
        {
            m.OnRemove();
        }
        NGUITools.Destroy(go);
    }

    public void RemoveMediator(GameObject go)
    {
        IMediator m = go.GetComponent(typeof(IMediator)) as IMediator;
        if (m != null)
        {
            m.OnRemove();
        }
    }

    public void BeforeRemoveMediator(GameObject go)
    {
        IMediator m = go.GetComponent(typeof(IMediator)) as IMediator;
        if (m != null)
        {
            m.OnBeforeRemove();
        }
    }
    // -------------

    void Start()
    {
        // HeartBeat first runs after one second and then once a second, so fps holds the frames
        // counted in the previous second; 58 Update calls give fps 58.
        InvokeRepeating("HeartBeat", 1, 1);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            App.OnAndroidEscape();
        }

        ++frameCnt;
    }

    void HeartBeat()
    {
        fps = frameCnt;
        frameCnt = 0;
    }

}
