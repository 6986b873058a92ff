/*
 * On start, in edit mode as well as play mode, hands a fixed six-point outline to the first
 * PolygonSprite found on this object or its children.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PolygonSpriteTest : MonoBehaviour {

    // Use this for initialization
    void Start()
    {

        Init();
    }
    private void Init()
    {
        PolygonSprite sprite = GetComponentInChildren<PolygonSprite>();
        // If no PolygonSprite is found, nothing is added.
        if (sprite != null)
        {
            // The points are added in this order, from (0.5, 0.4) to (0.8, 0.4).
            List<Vector2> vec = new List<Vector2>();
            vec.Add(new Vector2(0.5f, 0.4f));
            vec.Add(new Vector2(0.3f, 0.4f));
            vec.Add(new Vector2(0.4f, 0.6f));
            vec.Add(new Vector2(0.5f, 0.8f));
            vec.Add(new Vector2(0.6f, 0.6f));
            vec.Add(new Vector2(0.8f, 0.4f));
            sprite.AddPolygon(vec);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
