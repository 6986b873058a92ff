/*
 * Dialog that shows a spine character. Init clears spineRoot and loads the prefab into it.
 * OnDestroy unloads that resource only when spineRoot still has a child, meaning the load placed
 * something there.
 */
using UnityEngine;
/// <summary>
/// Alliance guide view.
/// </summary>
public class AllianceGuideView : GUIDialog
{
    #region UI引用    
    public UILabel lblTitle;
    public UILabel lblDesc1;
    public UILabel lblDesc2;
    public UILabel lblDesc3;
    public UILabel lblDesc4;
    public UILabel lblDesc5;
    public UILabel lblCreate;
    public UILabel lblJoin;
    public UIButton btnCreate;
    public UIButton btnJoin;
    public GameObject spineRoot;
    #endregion
    
    #region 生命周期
    /// <summary>
    /// 初始化界面
    /// </summary>
    public void Init()
    {
        Utils.DestroyAllChildren(spineRoot);

        // The empty callback means nothing is configured on the instance after it is added.
        Utils.AddPrefab(this, "Spine_fanny", spineRoot, Vector3.zero, (spine) =>
        {
        }, true);
    }

    void OnDestroy()
    {
        // 释放
        if (spineRoot.transform.childCount > 0) {
            App.ResMgr.Unload("Spine_fanny", typeof(GameObject));
        }
    }
    #endregion
}
