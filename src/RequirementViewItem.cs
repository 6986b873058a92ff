/*
 * Fills one requirement row: label text, pass/fail colouring, type icon, an optional jump button
 * and, for player-level requirements, a tooltip. SetData builds the label from a translated name
 * and level word chosen by dependency type, followed by the required value.
 */
using UnityEngine;


public class RequirementViewItem : MonoBehaviour
{
    public UISprite sprIsOK;
    public UILabel lblName;
    public UISprite sprIcon;
    public Color yesColor;
    public Color noColor;
    public UIButton btnJump;
    public UILabel lblJump;
    public TooltipBtn tooltip;

    public void SetData(RequirementProxy.CheckResult.DependencyStatus ds, bool showJump, EventDelegate.Callback onJump)
    {
        // 名字
        // 是否满足
        // 图标

        // 跳转按钮
        string extra = string.Empty;
        string name = ds.dependency.name;
        switch (ds.dependency.type)
        {
            // Resource rows show only the icon and the amount; a resource named Food with value
            // 500 gives icon_food and the label " 500".
            case RequirementProxy.Dependency.DepType.RESOURCE:
                name = string.Empty;
                sprIcon.spriteName = "icon_" + ds.dependency.name.ToLower();
                break;
            case RequirementProxy.Dependency.DepType.BUILDING:
                sprIcon.spriteName = "icon_build";
                name = DI18n.T("building." + ds.dependency.name.ToLower() + ".name");
                extra = " " + DI18n.T("common.level");
                break;
            // Research and troop rows set no icon, which matches the icon-less template
            // RequirementView uses for them.
            case RequirementProxy.Dependency.DepType.RESEARCH:
                name = DI18n.T("research." + ds.dependency.name.ToLower() + ".name");
                extra = " " + DI18n.T("common.level");
                break;
            case RequirementProxy.Dependency.DepType.TROOP:
                // Troop keys include the value, in the form troop.<name>-<value>.name.
                name = DI18n.T("troop." + ds.dependency.name.ToLower() + "-" + ds.dependency.value.ToString().ToLower() + ".name");
                extra = " " + DI18n.T("common.level");
                break;
            case RequirementProxy.Dependency.DepType.PLAYER_LEVEL:
                sprIcon.spriteName = "icon_playerlevel";
                name = DI18n.T("common.player-level");
                extra = " " + DI18n.T("common.level");
                break;
        }

        // A type not handled above keeps the raw dependency name and gets no level word.
        lblName.text = name + extra + " " + ds.dependency.value;
        lblName.color = ds.isOk ? yesColor : noColor;
        // The tick sprite is com_icon_true or com_icon_false.
        sprIsOK.spriteName = "com_icon_" + (ds.isOk ? "true" : "false");
        sprIsOK.color = ds.isOk ? yesColor : noColor;

        lblJump.text = DI18n.T("button.go_to");
        if (showJump)
        {
            btnJump.gameObject.SetActive(true);
            btnJump.onClick.Add(new EventDelegate(onJump));
        }
        else
        {
            btnJump.gameObject.SetActive(false);
            // When the button is hidden, any handler added by an earlier SetData on this row is
            // removed.
            btnJump.onClick.Clear();
        }
        
        // When this row has a tooltip, it is shown only for player-level requirements.
        if (tooltip != null)
        {
            tooltip.gameObject.SetActive(ds.dependency.type == RequirementProxy.Dependency.DepType.PLAYER_LEVEL);
            if (ds.dependency.type == RequirementProxy.Dependency.DepType.PLAYER_LEVEL)
            {
                tooltip.msg = DI18n.T("hint.player_level_condition");
            }
            
        }
    }
}
