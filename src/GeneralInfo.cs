/*
 * Shows a general's level stats panel. It compares the current stats with those at the next level,
 * leaves out growth rate, and updates the level-up item. SetData stores the general and then runs
 * a coroutine through the GUI manager's ExecMouseDisabledTask. When fade is set, the coroutine
 * fades the panel out, swaps the content, and fades it back in. AfterUpgraded updates the panel at
 * once without a fade, and it passes false as the props' third argument where the first fill
 * passes true. Once the level reaches maxLvl, no next-level comparison is built.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GeneralInfo : MonoBehaviour
{
    public GeneralProps props;
    public GeneralLevelUpItem levelUpItem;
    public GameObject levelUpEffectTemplate;
    public GameObject effectContent;
    public TooltipBtn tooltip;
    public proto_structs.General generalVO;

    public float recommendedTroopInterval = 50f;
    public float animDuration = 0.2f;

    private void Start()
    {
        tooltip.msg = DI18n.T("hints.general_exp");
    }

    public void SetData(proto_structs.General general, GeneralProxy.GeneralFinalInfo generalInfo, int maxLvl, bool fade)
    {
        generalVO = general;
        App.TaskMgr.Exec(App.GUIMgr.ExecMouseDisabledTask(SetDataCo(general, generalInfo, maxLvl, fade)));
    }

    private IEnumerator SetDataCo(proto_structs.General general, GeneralProxy.GeneralFinalInfo generalInfo, int maxLvl, bool fade)
    {
        UIPanel pnl = GetComponent<UIPanel>();
        UIPanelAlphaAnimation alphaAnim = null;

        if (fade)
            alphaAnim = new UIPanelAlphaAnimation(pnl, 1f, 0f, animDuration);

        // The panel goes from alpha 1 to 0 over animDuration before the content changes, and the
        // reverse animation brings it back. The swap therefore happens while the panel is
        // invisible.
        if (fade)
            yield return alphaAnim.DoAnimation();

        SetDataImp(general, generalInfo, maxLvl);

        if (fade) yield return alphaAnim.GetReverseAnimation().DoAnimation();
    }

    private void SetDataImp(proto_structs.General general, GeneralProxy.GeneralFinalInfo generalInfo, int maxLvl)
    {
        Dictionary<string, int> curInfo = generalInfo.CreateCompatibleInfoDict(general, true);
        // At maxLvl or above, nextInfo is null, so props gets only the current values and no
        // highlighted keys.
        Dictionary<string, int> nextInfo = general.level < maxLvl ? generalInfo.CreateCompatibleInfoDict(general, general.level + 1, general.enhanseTimes, general.evolveTimes, true) : null;
        curInfo.Remove("growrate");
        if (nextInfo != null)
        {
            nextInfo.Remove("growrate");
            props.SetData(curInfo, nextInfo, true, GetShowLineUp());
        }
        else
        {
            props.SetData(curInfo, nextInfo, true, null);
        }
        levelUpItem.SetData(general, maxLvl, false, false);
    }

    public void AfterUpgraded(proto_structs.General general, GeneralProxy.GeneralFinalInfo generalInfo, int maxLvl,bool lvlUpgraded)
    {
        levelUpItem.SetData(general, maxLvl, true, lvlUpgraded);
        Dictionary<string, int> curInfo = generalInfo.CreateCompatibleInfoDict(general, true);
        Dictionary<string, int> nextInfo = general.level < maxLvl ? generalInfo.CreateCompatibleInfoDict(general, general.level + 1, general.enhanseTimes, general.evolveTimes, true) : null;
        curInfo.Remove("growrate");
        if (nextInfo != null)
        {
            nextInfo.Remove("growrate");
            props.SetData(curInfo, nextInfo, false, GetShowLineUp());
        }
        else
        {
            props.SetData(curInfo, nextInfo, false, null);
        }
    }

    public void PlayLevelUpEffect()
    {
        // Turning the effect off and then on restarts it, even if it is still active.
        levelUpEffectTemplate.SetActive(false);
        levelUpEffectTemplate.SetActive(true);
    }

    private void OnDisable()
    {
        levelUpEffectTemplate.SetActive(false);
    }

    /// <summary>
    /// Stats highlighted in the level comparison; growth rate is never among them.
    /// </summary>
    private List<string> GetShowLineUp()
    {
        List<string> greenKeys = new List<string>();
        greenKeys.Add("attack");
        greenKeys.Add("defense");
        greenKeys.Add("life");
        greenKeys.Add("leadership");
        return greenKeys;
    }
}
