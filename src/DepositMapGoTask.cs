/*
 * Warms the pool with four map sub-view instances, then with batches of the sub-view's block
 * template and several map tile shells. It runs once per process because the guard flag is static,
 * and it ends by posting a login log step.
 */
using UnityEngine;

public class DepositMapGoTask : DepositGoTask
{
	/// map prefab包含了blocktmp，造一次topview就丢去地裡面了，原因大概是去建索引了，造一个主界面缓存住一些地图的prefab，做热身吧
	static bool hasRunned = false;
	public override System.Collections.IEnumerator Exec()
	{
		if (hasRunned)
		{
			yield break;
		}
		hasRunned = true;
		var subViewBlockPrefab = (GameObject)null;
        var mapSubViewPrefab = Load("SubMapView");
		for (int i = 0; i < 4; i++)
		{
			GameObject subView = GameObject.Instantiate(mapSubViewPrefab) as GameObject;
            if (null == subViewBlockPrefab)
            {
                // Only the first instance supplies the block template. The loop always runs, so
                // the template is set before DepositBatch uses it.
                subViewBlockPrefab = subView.GetComponent<SubMapView>().blockTmp.gameObject;
            }
            // Instantiate appends "(Clone)" to the name. Renaming keeps the pool key equal to the
            // prefab name.
            subView.name = mapSubViewPrefab.name;
			App.GameObjectPool.RecycleGo(subView.name, subView);
		}
        yield return null;

        yield return DepositBatch(subViewBlockPrefab, 250, 15);//只有250个，是对象池的大小
        yield return DepositBatch("MapTileCityShell", 30, 15);
        yield return DepositBatch("MapTilePveShell", 33, 15);
        yield return DepositBatch("MapTilePveShell_1", 33, 15);
        yield return DepositBatch("MapTilePveShell_2", 33, 15);
        yield return DepositBatch("MapTileResourceShell", 100, 15);
        
		App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DeposiMapGoTaskFinish, string.Empty);
	}
}
