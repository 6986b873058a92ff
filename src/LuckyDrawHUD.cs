/*
 * Marks the lucky draw building with an icon that switches to a free-draw sprite, plus a green
 * effect, when a free draw is available. The object is active when either the internal flag or a
 * free draw holds and the external dragging flag allows it. While AppEnv.IsPublication is set, it
 * stays hidden.
 */
using UnityEngine;

public class LuckyDrawHUD : BuildingSingleHUD
{
    private const string normalSprName = "icon_free_gacha";
    private const string freeSprName = "icon_freelottery";

    private GameObject greenEffect;

    private UISprite mIcon;

    protected bool externalVisible = true;
    protected bool internalVisible = true;

    public override void Init(object obj)
    {
        base.Init(obj);
        externalVisible = gameObject.activeSelf;

        UpdateSelf();
    }

    public override void SetDragging(bool isDragging)
    {
        Visible = !isDragging && !AppEnv.IsPublication;
    }

    public override bool Visible
    {
        get { return externalVisible; }
        set { externalVisible = value; SyncFinalVisible(); }
    }

    void SyncFinalVisible()
    {
        bool b = App.ProxyMgr.LuckyDrawProxy.IsCanFreeDraw();
        // For example, internal false, free draw true and not dragging still shows the HUD. The
        // icon and effect are left as they were, since both updates below need the internal flag.
        Utils.SetActive(gameObject, (internalVisible||b) && externalVisible);
        if (internalVisible && !b)
        {
            MyIcon.spriteName = normalSprName;
        }
        else if (internalVisible && b)
        {
            MyIcon.spriteName = freeSprName;
        }
        if (internalVisible && externalVisible && GreenEffect!=null)
        {
            GreenEffect.SetActive(b);
        }
    }

    public override void UpdateSelf()
    {
        base.UpdateSelf();
        // These early returns deactivate the object directly and leave both flags unchanged.
        if (AppEnv.IsFTE && AppEnv.SuppressHUD)
        {
            Utils.SetActive(gameObject, false);
            return;
        }
        if (AppEnv.IsPublication)
        {
            Utils.SetActive(gameObject, false);
            return;
        }
            
        internalVisible = App.ProxyMgr.LuckyDrawProxy.CanDraw() 
            && App.ProxyMgr.LuckyDrawProxy.CheckDrawNeed();
        SyncFinalVisible();
    }
    public void OnGachaClick()
    {
        App.GUIMgr.OpenDialog(GUIDialogId.LuckyDraw,null,null,null,GUIMgr.GUIDialogWaitOption.Inherited);
    }

    /// <summary>
    /// Child lookups by name are done once and cached in the backing field.
    /// </summary>
    private GameObject GreenEffect
    {
        get {
            if (greenEffect == null)
            {
                greenEffect = this.transform.FindChild("ef_tuijian_fangshe").gameObject;
            }
            return greenEffect;
        }
    }

    private UISprite MyIcon
    {
        get {
            if (mIcon == null)
            {
                mIcon = this.transform.FindChild("sprIcon").GetComponent<UISprite>();
            }
            return mIcon; 
        }
    }
}
