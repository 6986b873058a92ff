/*
 * Battle badge for one squad, showing portrait, quality-coloured frame, level, evolve stars, troop
 * type and tier icons, a faction-coloured background and an HP fill. Init fills everything from a
 * SquadDisplayVO, and after that repeated SetData(vo) calls refresh only the HP fill. The proto
 * General overload instead sets up a static display with a blue background and a full bar. The two
 * progress bars are complementary: pbBg shows the shaped remaining share and pbFg shows the rest.
 */
using UnityEngine;

public class GeneralHeadInBattle : Draggable
{
    /// <summary>
    /// 武将头像
    /// </summary>
    public UISprite head;
    /// <summary>
    /// 边框着色
    /// </summary>
    public UISprite sprFrame;
    public UILabel lblLevel;
    public GeneralStars generalStars;
    public UISprite sprTroopLeve;
    /// <summary>
    /// 血条进度条
    /// </summary>
    public UIProgressBar pbFg;
    /// <summary>
    /// 血条进度条
    /// </summary>
    public UIProgressBar pbBg;
    /// <summary>
    /// 阵营着色
    /// </summary>
    public UISprite sprBg;
    public UISprite sprTroopType;
    public float bulkPercent;
    public GameObject troopInfo;
    private string mGeneralName;

    /// <summary>
    /// Components are written on a 0–255 scale and divided by 255 to give Unity's 0–1 range.
    /// </summary>
    public static Color flagColorRed = new Color(163f, 1f, 1f, 255f) / 255f;
    public static Color flagColorBlue = new Color(0f, 139f, 255f, 255f) / 255f;
    public static Color flagColorYellow = new Color(167f, 123f, 56f, 255f) / 255f;

    public string GeneralName
    {
        get
        {
            return mGeneralName;
        }
    }

    public void Init(SquadDisplayVO vo, Color color)
    {
        mGeneralName = vo.generalName;
        head.spriteName = "gnr_icon_"
            + GDSKit.general_stats.GetInstance(mGeneralName).general_icon.ToLower();
        sprFrame.color = Utils.getQualityColor(App.GDSMgr.Getgeneral_stats(vo.generalName).general_quality);
        lblLevel.text = vo.generalLevel.ToString();
        SetGeneralStars((int)vo.generalEvolveTimes);
        sprTroopType.spriteName = "icon_" + vo.troopName.ToLower();
        sprTroopLeve.spriteName = TroopProxy.GetTroopSpritename(vo.troopLevel);
        sprTroopLeve.MakePixelPerfect();

        sprBg.color = color;

        // A negative x scale mirrors the portrait and troop icon for the defending side.
        head.transform.localScale = new Vector3(vo.isAttacker ? 1f : -1f, 1f, 1f);
        sprTroopType.transform.localScale = new Vector3(vo.isAttacker ? 1f : -1f, 1f, 1f);
        SetData(vo);
    }

    public void SetData(SquadDisplayVO vo)
    {
        // curHP / maxHP is reshaped to match the background's outline before it is applied.
        var bulkVal = CalculateBulkPercent(vo.curHP / vo.maxHP);
        pbBg.value = bulkVal;
        pbFg.value = 1f - bulkVal;
    }

    private void SetGeneralStars(int evolveTimes)
    {
        generalStars.SetData(evolveTimes);
    }

    /**
	 * 设置数据
	 * @param ger
	 * @param troopName
	 * @param troopLevel
	 * @param isAttacker
	 */
    public void SetData(proto_structs.General ger, string troopName = null, int troopLevel = 0, bool isAttacker = true)
    {
        mGeneralName = ger.name;
        head.spriteName = "gnr_icon_"
             + GDSKit.general_stats.GetInstance(mGeneralName).general_icon.ToLower();
        sprFrame.color = Utils.getQualityColor(App.GDSMgr.Getgeneral_stats(ger.name).general_quality);
        lblLevel.text = ger.level.ToString();
        SetGeneralStars(ger.evolveTimes);

        // Without a troop name, both troop icons are hidden.
        if (string.IsNullOrEmpty(troopName))
        {
            Utils.SetActive(sprTroopType.gameObject, false);
            Utils.SetActive(sprTroopLeve.gameObject, false);
        }
        else
        {
            Utils.SetActive(sprTroopType.gameObject, true);
            Utils.SetActive(sprTroopLeve.gameObject, true);
            sprTroopType.spriteName = "icon_" + troopName.ToLower();
            sprTroopType.transform.localScale = new Vector3(isAttacker ? 1f : -1f, 1f, 1f);
            sprTroopLeve.spriteName = TroopProxy.GetTroopSpritename(troopLevel);
            sprTroopLeve.MakePixelPerfect();
        }

        sprBg.color = flagColorBlue;

        head.transform.localScale = new Vector3(isAttacker ? 1f : -1f, 1f, 1f);
        pbBg.value = 1f;
        pbFg.value = 0f;
    }

    /// <summary>
    /// Turns an HP fraction into a fill height. The shape is a rectangle whose bottom (1 -
    /// bulkPercent) of height is a triangle with area width * lowerThan / 2. Inside the triangle,
    /// height grows with the square root of area; above it, height grows linearly. For a 100 x 100
    /// sprite with bulkPercent 0.5, the triangle is 2500 out of a total of 7500: a fraction of 0.2
    /// gives 0.5 * sqrt(0.6) ≈ 0.387, and 0.5 gives 0.625.
    /// </summary>
    public float CalculateBulkPercent(float origPercent)
    {
        var width = sprBg.localSize.x;
        var height = sprBg.localSize.y;
        var lowerThan = height * (1f - bulkPercent);
        var baseUnitArea = width * lowerThan / 2f;
        var totalArea = width * height - baseUnitArea;
        var curArea = totalArea * origPercent;

        if (curArea < baseUnitArea)
            return (1f - bulkPercent) * Mathf.Sqrt(curArea / baseUnitArea);
        var trans = (totalArea - curArea) / width;
        return 1f - trans / height;
    }
}
