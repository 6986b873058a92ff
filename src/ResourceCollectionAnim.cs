/*
 * Spawns Count copies of a coin template at random times within CreateDuration, each at a random
 * point in a square of half-width Range around Offset. Each copy reports back when it finishes,
 * and once all Count have finished, the copies and this object are destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResourceCollectionAnim : MonoBehaviour
{

    public ResourceCollectionAnimItem template;

    public int Count = 40;

    public float CreateDuration = 0.6f;

    public float Range = 5f;

    public Vector2 Offset;

    bool _isPlaying = false;

    List<ResourceCollectionAnimItem> coins = new List<ResourceCollectionAnimItem> ();


    int FinishCount = 0;

    public bool IsPlaying
    {
        get { return _isPlaying; }
    }

    void Start()
    {
        template.gameObject.SetActive(false);
    }

    void CreateItem()
    {
        // With Range 5 and Offset (2, 0), x falls between -3 and 7.
        float x = UnityEngine.Random.Range(-Range, Range);
        float y = UnityEngine.Random.Range(-Range, Range);
        ResourceCollectionAnimItem coin = Instantiate<ResourceCollectionAnimItem>(template);
        coin.gameObject.SetActive(true);
        coin.transform.parent = transform;
        coin.xy = new Vector2(x, y) + Offset;
        coin.Play();
        coin.hdlComplete = OnItemPlayComplete;
        coins.Add(coin);
    }

    void OnItemPlayComplete()
    {
        // Destruction happens only when FinishCount equals Count exactly, so Count must stay
        // unchanged during a play.
        FinishCount++;
        if (FinishCount == Count)
        {
            Clear();
            NGUITools.Destroy(gameObject);
        }
    }

    void Update()
    {

    }
    public void Play(Vector2 offset)
    {
        Offset = offset;
        _isPlaying = true;
        FinishCount = 0;

        // All items are scheduled at once with Invoke; Clear cancels any that have not yet been
        // created.
        for (int i = 0; i < Count; i++)
        {
            Invoke("CreateItem", CreateDuration * UnityEngine.Random.Range(0f, 1f));
        }
    }

    public void Clear()
    {
        _isPlaying = false;
        CancelInvoke();
        foreach (var coin in coins)
        {
            NGUITools.Destroy(coin.gameObject);
        }
        coins.Clear();
    }
}
