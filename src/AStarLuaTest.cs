/*
 * Loads a map byte asset from Resources on start and passes its bytes to the Lua function
 * InitMapProxy through a LuaCaller.
 */
using UnityEngine;
using LuaInterface;
using static LuaUtil;

public class AStarLuaTest : MonoBehaviour
{
    void Start()
    {
        TextAsset textAsset = Resources.Load("mapuint16", typeof(TextAsset)) as TextAsset;
        byte[] luaBytes = textAsset.bytes;
        LuaCaller luaCaller = new LuaCaller("MapAStar");
        luaCaller.CallFunc("InitMapProxy", luaBytes);
    }

    void Update()
    {
    }
}
