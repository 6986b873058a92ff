/*
 * Lists the requirements of a check result as a vertical stack of row objects under a scroll view,
 * each row with an optional jump button.
 */
using System.Collections.Generic;
using UnityEngine;


public class RequirementView : MonoBehaviour
{
    public UILabel lblTitle;
    public UIScrollView scrollView;
    public RequirementViewItem requirementViewItemTmp;
    public RequirementViewItem requirementViewItemTmpNoIcon;
    public float ItemHeight = 50f;

    public void Start()
    {
        lblTitle.text = DI18n.T("common.require") + ":";
    }

    public void SetData(RequirementProxy.CheckResult requirement, List<Tupple<bool, EventDelegate.Callback>> jumpHooks)
    {
        // jumpHooks is read at the same index as each dependency, so it needs at least as many
        // entries. Each entry says whether to show the jump button and which callback it runs.
        for (int i = 0; i < requirement.dependencies.Count; i++)
        {
            RequirementProxy.CheckResult.DependencyStatus ds = requirement.dependencies[i];
            RequirementViewItem tmp = null;
            // Only resource, building and player-level rows use the template with an icon; all
            // other types use the one without.
            if (ds.dependency.type == RequirementProxy.Dependency.DepType.RESOURCE ||
                ds.dependency.type == RequirementProxy.Dependency.DepType.BUILDING ||
                ds.dependency.type == RequirementProxy.Dependency.DepType.PLAYER_LEVEL)
            {
                tmp = Instantiate(requirementViewItemTmp);
            }
            else
            {
                tmp = Instantiate(requirementViewItemTmpNoIcon);
            }
            Utils.AddChildAndReset(scrollView.gameObject, tmp.gameObject);
            // Rows stack downward by ItemHeight; with the default 50, the third row sits at y =
            // -100.
            tmp.transform.localPosition = new Vector3(0, -ItemHeight * i);
            tmp.SetData(ds, jumpHooks[i].Item1, jumpHooks[i].Item2);
        }

        // The templates are hidden after all clones are made.
        requirementViewItemTmp.gameObject.SetActive(false);
        requirementViewItemTmpNoIcon.gameObject.SetActive(false);
    }
}
