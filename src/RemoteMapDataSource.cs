/*
 * Decides which map blocks to fetch from the server and serves tile data from a local
 * MapDataCache. SetVisibleBlocks records the visible block ids, drops blocks judged barren, and
 * sends one H_GET_MAP request for the rest with each block's cached last update time. GetTileData
 * returns null for barren blocks and otherwise reads the cache. A block is barren when all 16×16
 * of its tiles are of type Block, and that verdict is stored per block id in barrenFlags.
 */
using System.Collections.Generic;
using System.IO;
using common;
using UnityEngine;
using proto_structs;

///远程Map数据管理器
public class RemoteMapDataSource {
    MapDataCache cache = new MapDataCache();

    /// <summary>
    /// 是否已经知道是不是一片荒地，从来决定是否要向服务器去要数据
    /// </summary>
    Dictionary<uint, bool> barrenFlags = new Dictionary<uint, bool>();

    /// <summary>
    /// 可见的BlockId,从来决定是否要向服务器索取数据
    /// </summary>
    HashSet<uint> visibleBlocks = new HashSet<uint>();

    public RemoteMapDataSource()
    {
    }

    public MapDataCache Cache
    {
        get { return cache; }
    }

    public HashSet<uint> VisibleBlocks
    {
        get
        {
            return visibleBlocks;
        }
    }

    /// <summary>
    /// 通知，现在可见的块是SetVisibleBlocks指定
    /// </summary>
    /// <param name="forceReplace">强制替换BlockId列表，即使BlockId列表现在没有变化</param>
    public void SetVisibleBlocks(List<uint> blockIds,bool forceReplace)
    {
        // Skips the work when the set is unchanged; SetEquals ignores order and duplicates.
        // visibleBlocks keeps barren ids too, since it is filled before filtering, and the
        // RemoveAll below shortens the caller's own list.
        if (!forceReplace && visibleBlocks.SetEquals(blockIds)) {
            return;
        }

        visibleBlocks.Clear();
        visibleBlocks.UnionWith(blockIds);

        blockIds.RemoveAll((id) => {
            return IsBarrenBlock(id);
        });

        if (blockIds.Count > 0) {
            GetBlocksFromServer(blockIds);
        }
    }


    /// <summary>
    /// 返回指定坐标处的数据，如果数据还未准备好，返回null
    /// </summary>
    public TileData GetTileData(int x,int y)
    {
        if (IsBarrenBlock(MapBlockData.TileCoord2BlockId(x,y)))
            return null;
        
        return cache.GetTileData(x,y);
    }

    #region 判断荒地相关

    /// <summary>
    /// 返回一个块是不是空块
    /// </summary>
    bool IsBarrenBlock(uint blockId)
    {        
        bool ret = false;
        if(!barrenFlags.TryGetValue(blockId,out ret))
        {
            ret = IsBarrenBlock_Internal(blockId);
            barrenFlags.Add(blockId,ret);
        }

        return ret;
    }

    bool IsBarrenBlock_Internal(uint blockId)
    {
        MapTileVO map_tile_vo = new MapTileVO();
        Coord block_coord = MapBlockData.BlockId2SubMapCoord(blockId);
        // Block coord (2,1) covers tiles x 32–47 and y 16–31; the scan stops at the first tile
        // that is not of type Block.
        for (int i = 0; i < 16; i++)
        {
            for (int j = 0; j < 16; j++)
            {
                int x = i + 16 * block_coord.x;
                int y = j + 16 * block_coord.y;
                MapTileVO tile = App.ProxyMgr.MapProxy.GetTile(x, y,map_tile_vo);

                if (tile.type != MapTileType.Block)
                {
                    return false;
                }
            }
        }

        return true;
    }

    #endregion

    #region 请求数据相关

    void GetBlocksFromServer(List<uint> blockIds)
    {
        RqMap rqMap = RequestVO.Create<RqMap>();

        foreach (var blockId in blockIds) {
            BlockUpdateTime updateTime = new BlockUpdateTime {blockId = blockId};
            var blockData = cache.GetBlockData(blockId);            
            // Blocks that are not in the cache send 0 as their last update time.
            updateTime.lastUpdatedAt = blockData != null ? blockData.LastUpdateAt : 0L;

            rqMap.blocks.Add(updateTime);
            rqMap.blockIds.Add(blockId);
        }


        App.SocketMgr.SendProto(RequestId.H_GET_MAP,rqMap.rqData.seqNum,rqMap);
    }

    #endregion
}
