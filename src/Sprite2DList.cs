/*
 * Holds a serialized list of sprites and fills two 4x4 lookup tables from their names, indexed by
 * camp and variant. Map tiles can then fetch mountain and tree sprites without searching. Get
 * falls back to a linear search by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sprite2DList : MonoBehaviour {

    [SerializeField]
    public List<Sprite> sprites;

    /// <summary>
    /// Set by the first InitCache call, so later calls return without rescanning.
    /// </summary>
    public bool cache_inited = false;
    /// <summary>
    /// 为地图tile定制的cache
    /// </summary>
    public Sprite[,] mt_cache_ = new Sprite[4, 4];
    /// <summary>
    /// 树
    /// </summary>
    public Sprite[,] tree_cache_ = new Sprite[4, 4];

    public Sprite2DList()
    {
        sprites = new List<Sprite>();
    }

    public void InitCache()
    {
        if (!cache_inited)
        {
            cache_inited = true;
            //Init mt cache.
            string[] roots = new string[4];
            for (int i = 0; i < roots.Length; ++i)
            {
                // Reads the first four entries of MapTileVO.CampName, and each camp's index
                // becomes the first cache index.
                roots[i] = MapTileVO.CampName[i] + "_mountain_";
            }
            string[] roots_tree = new string[4];
            for (int i = 0; i < roots.Length; ++i)
            {
                roots_tree[i] = MapTileVO.CampName[i] + "_tree_";
            }

            foreach (var spr in sprites)
            {
                string name = spr.name;
                for (int i = 0; i < roots.Length; ++i)
                {
                    // A name made of camp 0's name, "_mountain_" and "2" lands in mt_cache_[0, 2].
                    // The tree prefix is tested only when the mountain prefix does not match.
                    if (name.StartsWith(roots[i]))
                    {
                        string tail = name.Substring(roots[i].Length);
                        int num = 0;
                        // Tails that do not parse as an integer are skipped silently, and numbers
                        // of 4 or more are logged instead of stored.
                        if (int.TryParse(tail, out num))
                        {
                            if (num < 4)
                            {
                                mt_cache_[i, num] = spr;
                            }
                            else
                            {
                                DebugLogger.LogError("GetSprite 1 Error" + name);
                            }
                        }
                    }
                    else if (name.StartsWith(roots_tree[i]))
                    {
                        string tail = name.Substring(roots_tree[i].Length);
                        int num = 0;
                        if (int.TryParse(tail, out num))
                        {
                            if (num < 4)
                            {
                                tree_cache_[i, num] = spr;
                            }
                            else
                            {
                                DebugLogger.LogError("GetSprite 2 Error" + name);
                            }
                        }
                    }
                }

            }
        }
    }

    public Sprite Get(string spriteName)
    {
        // Returns the first sprite whose name matches, or null when none does.
        var sprite = sprites.Find(delegate(Sprite obj)
        {
            return obj.name == spriteName;
        });

        return sprite;
    }
}
