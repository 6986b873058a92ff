/*
 * Drives the attackers menu from game events. Each attacker-march update decides whether to open
 * the menu with a sound and fill it, refill it, or clear, fold and close it once no visible
 * attackers remain. Heartbeats refresh the rows' countdown text, and clicks anywhere outside the
 * menu fold it. Row clicks fold the menu and then either open the detail dialog or move the camera
 * or scene to the march's battle or route.
 */
using System.Collections.Generic;
using System.Collections;
using System;

public class AttackersMenuMediator : Mediator<AttackersMenu>
{
    private bool _marchListInited;

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        // Row click handlers are wired on the first unfold. FoldCo triggers this before it loads
        // the list, so the rows created by that load already receive them.
        View.onUnfoldHdl = () =>
            {
                if (!_marchListInited)
                {
                    _marchListInited = true;
                    View.marchList.onPositionClickHdl = OnPositionClick;
                    View.marchList.onDetailClickHdl = OnDetailClick;
                }
            };

        AddListener(EventId.AttackerMarchesReceived, OnAttackerMarchesReceived);
        AddListener(EventId.SceneClick, OnSceneClick);
        AddListener(EventId.NGUIEvent, OnNguiInput);
        AddListener(EventId.HeartBeat, OnHeartBeat);

        UpdateMenu();
    }

    public override void OnRemove()
    {
        base.OnRemove();
    }

    private void OnHeartBeat(object param)
    {
        View.marchList.UpdateItemsDesc();
    }

    private void UpdateMenu()
    {
        Dictionary<string, MarchVO> marchesData = App.ProxyMgr.MarchProxy.VisibleAttackersMarches();
        // Chooses one of three actions. If there are attackers and the menu is closed, it opens
        // the menu; if the menu is already open, it only refreshes the data. If there are none
        // (null or empty), it closes an open menu and does nothing when the menu is already
        // closed.
        if (marchesData != null && marchesData.Count > 0 && !View.Opened)
        {
            App.TaskMgr.Exec(ShowMenu(marchesData));
        }
        else if (marchesData != null && marchesData.Count > 0 && View.Opened)
        {
            App.TaskMgr.Exec(SetData(marchesData));
        }
        else if ((marchesData == null || marchesData.Count == 0))
        {
            if (View.Opened)
            {
                App.TaskMgr.Exec(HideMenu());
            }
        }     
    }

    private void OnAttackerMarchesReceived(object param)
    {
        UpdateMenu();
    }

    private IEnumerator SetData(Dictionary<string, MarchVO> marches)
    {
        View.SetData(marches);
        yield break;
    }

    private IEnumerator ShowMenu(Dictionary<string, MarchVO> marches)
    {
        App.SoundMgr.Play("se_other_attackerin");

        yield return View.Open();

        View.SetData(marches);
    }

    private IEnumerator HideMenu()
    {
        // Emptying the data first resets the count label to 0 before the fold and slide animations
        // play.
        View.SetData(new Dictionary<string, MarchVO>());

        if (!View.Folded)
        {
            yield return View.FoldCo();
        }

        yield return View.Close();
    }

    private IEnumerator ReturnToMainChrome()
    {
        App.GUIMgr.MainChrome.ResumeFromHide();

        yield break;
    }

    private void OnDetailClick(proto_structs.MarchInfo marchInfo)
    {
        App.TaskMgr.Exec(View.FoldCo());
        // ReturnToMainChrome's coroutine is passed to the dialog; when it runs, it resumes the
        // main chrome from its hidden state.
        App.GUIMgr.OpenDialog(GUIDialogId.AttackersDetail, marchInfo, ReturnToMainChrome());
    }

    private void OnPositionClick(proto_structs.MarchInfo marchInfo)
    {
        App.TaskMgr.Exec(View.FoldCo());
        switch (marchInfo.marchStatus)
        {
            case proto_structs.MarchStatus.MARCH_STATUS_BATTLE:
            // A battle at the player's own city switches to the city scene unless that scene is
            // already shown. Any other battle, or one at the city while the city scene is already
            // up, looks up the running battle on that tile. It enters the realtime battle scene
            // only if a battle exists there and has not expired.
            if (marchInfo.to.x == App.ProxyMgr.CityProxy.city.x && marchInfo.to.y == App.ProxyMgr.CityProxy.city.y 
                && !App.SceneMgr.IsInCityScene)
            {
                GameUtils.SwitchToCityScene();
            }
            else
            {
                int tileX = (int)marchInfo.to.x;
                int tileY = (int)marchInfo.to.y;

                App.ProxyMgr.BattleProxy.GetBattleRunningAtTile(tileX, tileY, () =>
                    {
                    }, (bi) =>
                    {
                        if (bi.info != null && !BattleProxy.IsBattleExpired(bi.info))
                        {
                            GameUtils.SwitchToRealtimeBattleScene(bi.info);
                        }
                    });
                
            }
            break;
            case proto_structs.MarchStatus.MARCH_STATUS_MARCHING:
                // On the map already, the view just focuses the march. Otherwise the map scene is
                // loaded with an argument telling it to focus that march on entry.
                if (App.SceneMgr.IsInMapScene)
                {
                    MapView.Current.SetFocusMarch(marchInfo.id);
                }
                else
                {
                    GameUtils.SwitchToMapScene(new SceneMap.EnterArg() { action = SceneMap.EnterArg.Action.FocusOnMarch, marchId = marchInfo.id });
                }
                break;
            // Waiting marches only fold the menu.
            case proto_structs.MarchStatus.MARCH_STATUS_WAITING:
                break;
        }
    }

    private void OnNguiInput(object param)
    {
        GUIMgr.NGUIEvent evt = param as GUIMgr.NGUIEvent;
        // Any NGUI click on an object outside this menu's hierarchy folds the menu if it is
        // unfolded.
        if (evt.funcName == "OnClick" && evt.go.GetComponentInParent<AttackersMenu>() == null && !View.Folded)
        {
            App.TaskMgr.Exec(View.FoldCo());
        }
    }

    private void OnSceneClick(object param)
    {
        if (!View.Folded)
        {
            App.TaskMgr.Exec(View.FoldCo());
        }
    }
}
