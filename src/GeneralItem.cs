/*
 * A draggable general card showing the icon, quality frame colour, level badge, stars, team badge,
 * and new and upgrade flags. Three SetData overloads serve different callers. The first takes a
 * General with an optional level display, and the second takes raw name, level, quality and evolve
 * values. The third takes a General plus its final info and team position; it also makes the
 * general the drag and drop payload and renders through RefreshUI. RefreshGeneral swaps in a new
 * General and plays the star-add effect when evolveTimes went up. Each drag gesture is sorted once
 * into a card drag or a scroll.
 */
using UnityEngine;
using System;
using proto_structs;
using GDSKit;


public class GeneralItem : Draggable
{
    public GameObject content;
    public UISprite sprGeneral;
    public UISprite sprCursorBg;
    public UISprite sprBg;
    public UILabel lv;
    public UISprite sprLevel;
    public UISprite frame;
    /// <summary>
    /// Indexed by quality minus one, so quality 1 uses element 0.
    /// </summary>
    public Color[] qualityColor;
    public GameObject newFlag;
    public GameObject objTeamInfo;
    public UISprite sprTeamId;
    public GeneralStars stars;

    public Vector3 lvSlPos;
    public Vector3 lvSlScale;
    public Vector3 lvNoSlPos;
    /// <summary>
    /// Write-only. Each assignment lays out the level badge again at once.
    /// </summary>
    public Vector3 levelScale
    {
        set
        {
            _levelScale = value;
            RefreshLevelScale();
        }
    }

    /// <summary>
    /// Bit flags; only the LevelScale bit affects the layout.
    /// </summary>
    public enum GeneralStyle
    {
        Common = 1 << 0,
        LevelScale = 1 << 4,
    }

    private Vector3 _levelScale = Vector3.one;
    private GeneralStyle _generalStyle = GeneralStyle.Common;
    /// <summary>
    /// The setter keeps the old style so that OnScaleChange can re-lay the badge only when the
    /// LevelScale bit actually changes.
    /// </summary>
    public GeneralStyle generalStyle { set
    {
        GeneralStyle prevStyle = _generalStyle;
        _generalStyle = value;
        OnScaleChange(prevStyle);
    }
    get { return _generalStyle; }
    }

    private bool _needUpgradeFlag = false;
    public bool needUpgradeFlag
    {
        set { _needUpgradeFlag = value; }
        get { return _needUpgradeFlag; }
    }
    public GameObject upgradeHintFlag;

    public Action<General> onClickHdl;
    public General general;
    public string GeneralName
    {
        get { return general.name; }
    }
    private GeneralProxy.GeneralFinalInfo _generalInfo;
    /// <summary>
    /// A value of 0 means the general is in no team. Any other value picks the sprite "squad_" plus
    /// that number.
    /// </summary>
    private uint m_teamPos;

    public void SetNew(bool isNew)
    {
        newFlag.SetActive(isNew);
    }

    /// <summary>
    /// Unlike the three-argument overload, this one leaves the general field, drag payloads and
    /// team badge untouched, and it always hides the upgrade hint.
    /// </summary>
    public void SetData(General gnr,bool showLevel=false)
    {
        _generalInfo = App.ProxyMgr.GeneralProxy.GetGeneralFinalInfo(gnr.name);
        sprGeneral.spriteName = "gnr_icon_" + _generalInfo.avatar;
        if (showLevel)
        {
            Utils.SetActive(sprLevel.gameObject, true);
            lv.text = gnr.level.ToString();
        }
        else
        {
            Utils.SetActive(sprLevel.gameObject, false);
        }

        int quality = GDSKit.general_stats.GetInstance(gnr.name).general_quality;
        frame.color = qualityColor[quality - 1];
        stars.SetData(gnr.evolveTimes);

        if (upgradeHintFlag != null)
        {
            upgradeHintFlag.SetActive(false);
        }
    }



    /// <summary>
    /// Quality comes from the caller rather than from config, and the level text is set without
    /// changing the badge's visibility.
    /// </summary>
    public void SetData(string generalName, int generalLevel, int generalQuality,int evolveTimes)
    {
        _generalInfo = App.ProxyMgr.GeneralProxy.GetGeneralFinalInfo(generalName);
        sprGeneral.spriteName = "gnr_icon_" + _generalInfo.avatar;
        lv.text = generalLevel.ToString();
        frame.color = qualityColor[generalQuality - 1];
        stars.SetData(evolveTimes);
        
        if (upgradeHintFlag != null)
        {
            upgradeHintFlag.SetActive(false);
        }
    }

    public void SetData(proto_structs.General gnr, GeneralProxy.GeneralFinalInfo generalInfo, uint teamPos)
    {
        general = gnr;
        // The same general is used as both the drag payload and the drop payload.
        dragParam = gnr;
        dropParam = gnr;
        m_teamPos = teamPos;
        stars.SetData(gnr.evolveTimes);
        _generalInfo = generalInfo;
        RefreshUI(false);
    }

    public void SetShowStars(bool isShow)
    {
        Utils.SetActive(stars.gameObject, isShow);
    }

    public void RefreshGeneral(proto_structs.General gnr)
    {
        bool isEvolved = false;
        // Only a strict rise in evolveTimes counts as evolved and triggers the star-add effect.
        // The general field must already be set by the three-argument SetData.
        if (gnr.evolveTimes > general.evolveTimes)
        {
            isEvolved = true;
        }
        general = gnr;
        RefreshUI(isEvolved);
    }

    private void OnScaleChange(GeneralStyle oldStyle)
    {
        // 需要缩放 
        if ((oldStyle & GeneralStyle.LevelScale) != (_generalStyle & GeneralStyle.LevelScale))
        {
            RefreshLevelScale();
        }
    }

    private void RefreshLevelScale()
    {
        // Example: with the LevelScale bit set and levelScale (2,2,2), the badge scale is
        // lvSlScale doubled per axis and the label scale is 0.8. With Common, the badge scale is
        // just (2,2,2).
        bool isScale = (_generalStyle & GeneralStyle.LevelScale)!=0;
        sprLevel.transform.localPosition = isScale ? lvSlPos : lvNoSlPos;
        sprLevel.transform.localScale = Vector3.Scale(isScale ? lvSlScale : Vector3.one, _levelScale);
        lv.transform.localScale = isScale ? new Vector3(0.8f, 0.8f, 0.8f) : Vector3.one;
    }

    private void RefreshUI(bool isEvolved = false)
    {
        stars.SetData(general.evolveTimes);
        if (isEvolved)
        {
            stars.OnAddStar();
        }
        sprGeneral.spriteName = "gnr_icon_" + _generalInfo.avatar;
        lv.text = general.level.ToString();
        frame.color = qualityColor[_generalInfo.quality - 1];
        // 武将队伍信息
        if (m_teamPos == 0)
        {
            objTeamInfo.gameObject.SetActive(false);
        }
        else
        {
            objTeamInfo.gameObject.SetActive(true);
            sprTeamId.spriteName = "squad_" + m_teamPos;
        }

        if (upgradeHintFlag != null)
        {
            // The hint shows only when the flag was requested and the general has an id;
            // UpgradeHintFunc decides the rest.
            if (general != null && general.id != null && needUpgradeFlag)
            {
                upgradeHintFlag.SetActive(UpgradeHintFunc.IsGeneralUpgradable(general.id));
            }
            else
            {
                upgradeHintFlag.SetActive(false);
            }
        }
    }

    public void OnGeneralClick()
    {
        if (onClickHdl != null)
        {
            onClickHdl(general);
        }
    }

    public void ToCursor()
    {
        BoxCollider boxCol = GetComponent<BoxCollider>();
        Vector3 boxSize = boxCol.size;
        // Moves the content half the collider's width to the left and half its height up. The
        // collider is then turned off so this cursor copy takes no input.
        content.transform.localPosition = new Vector3(-boxSize.x / 2, boxSize.y / 2);
        boxCol.enabled = false;
        sprBg.gameObject.SetActive(false);
        sprCursorBg.gameObject.SetActive(true);
    }

    public float dragFactor = 0.75f;
    private DraggedState _draggedState = DraggedState.None;
    private enum DraggedState
    {
        None,
        Scrolling,
        Dragging
    }
    public Action onDragBeginHdl;
    public Action onDragEndHdl;
    public override bool OnDragStarted(Vector2 delta)
    {
        // The choice is made once per gesture. Later calls return false until OnDragStopped resets
        // the state.
        if (_draggedState != DraggedState.None)
            return false;
        // Only a mainly rightward motion starts a card drag: delta.x must exceed dragFactor ×
        // |delta.y| / 2. With 0.75, delta (10, 20) drags because 10 > 7.5, while (5, 20) or any
        // leftward delta counts as scrolling.
        if (delta.x > dragFactor * Math.Abs(delta.y) / 2f)
        {
            _draggedState = DraggedState.Dragging;
            if (onDragBeginHdl != null) onDragBeginHdl();
            return true;
        }
        else
        {
            _draggedState = DraggedState.Scrolling;
            return false;
        }
    }
    public override void OnDragStopped()
    {
        // Resets the state for the next gesture and notifies the end handler.
        _draggedState = DraggedState.None;
        if (onDragEndHdl != null) onDragEndHdl();
    }
}
