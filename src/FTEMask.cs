/*
 * Drives a first-time-experience overlay. NPC portraits and top and bottom letterbox bars slide in
 * and out on Go tweens, dialogue is typed into one of several word widgets, and NPCActionFinish is
 * posted when those animations end. It also limits which UI objects respond to input by replacing
 * UICamera.hdlGenericResponseChecker with a delegate that matches by object name, by the single
 * collider, or by registered FTETrigger names. Triggers are kept by name in a dictionary.
 * FocusTrigger stores the current trigger, and while it is set, Update re-runs SetFocusAnim every
 * frame so the arrow and the button-flow effect follow the trigger's screen rectangle. The arrow
 * locks in place and shakes once its target has stayed still for over a second; that lock clears
 * when focus moves to another trigger or the arrow is hidden.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Spine;

public class FTEMask : SingleInstanceComponent<FTEMask>
{
    public Transform trSpineNpcLeft;
    public Transform trSpineNpcRight;
    public UIWidget[] wgtWords;
    /// <summary>
    /// Word widget in use. Awake sets it to wgtWords[0], NPCSpeak and OnSpeakFinished switch it by
    /// index, and SetNPCShow fades it out when an NPC is hidden.
    /// </summary>
    UIWidget curWords;
    public UISprite sprTopMask;
    public UISprite sprBottomMask;
    public UISprite sprMask;
    public UITexture texHollowMask;
    public GameObject fteCollider;
    public GameObject texArrow;
    public Transform texDragHand;

    public GameObject[] pfbEfButtonFlows;
    /// <summary>
    /// Instances of pfbEfButtonFlows, created in Awake at the same indexes. FTETrigger.effectIndex
    /// refers to them 1-based (index - 1), so an effectIndex of 0 or -1 shows none of them.
    /// </summary>
    GameObject[] efButtonFlows;

    /// <summary>
    /// Set while the words fade-out is running, so a second hide does not start another fade on top
    /// of it.
    /// </summary>
    bool isHidingWords = false;

    public enum Position
    {
        Left,
        Right,
        LeftBottom,
        RightBottom,
    }

    /// <summary>
    /// Radius written to the hollow material in Awake; SetHollowPos later overwrites it with its
    /// own radius argument.
    /// </summary>
    public float hollowRaidusPercent = 0.15f;

    /// <summary>
    /// True from NPCSpeak until the speaker's colour tween completes and the text is placed, or
    /// until OnFTEClick clears it first.
    /// </summary>
    public bool IsSpeaking = false;
    public TypewriterEffect typing;
    float npcShowDuration = 0.3f;
    float npcMaskTweenDuration = 0.3f;
    float npcSwitchDuration = 0.2f;

    /// <summary>
    /// Local Y used for the LeftBottom and RightBottom positions; the other positions use
    /// NpcNormalY.
    /// </summary>
    public float NpcBottomY = -176f;

    public float NpcNormalY = -26f;

    /// <summary>
    /// Resource name of the last spine that attached successfully, kept so UnLoadSpine can release
    /// it. Empty means nothing is loaded.
    /// </summary>
    string mCurNpcSpineName = string.Empty;
    /// <summary>
    /// Once true, SetArrowPosition returns at once and the arrow stays frozen. HideArrow,
    /// SetFocusAnim(null) and FocusTrigger with a different trigger clear it.
    /// </summary>
    bool mStopResetPos = false;

    float dontMoveConfirmTime = 1;
    /// <summary>
    /// Collects Time.deltaTime while the arrow's target position stays the same. When it passes
    /// dontMoveConfirmTime (1 second), the arrow is locked and starts shaking.
    /// </summary>
    float dontMoveLast = 0;

    FTETrigger _curTrigger;
    /// <summary>
    /// When true, FocusTrigger returns without changing focus.
    /// </summary>
    bool _forceNoTrigger = false;
    Dictionary<string, FTETrigger> _triggers = new Dictionary<string, FTETrigger>();

    public bool interruptUIEvent { get; set; }

    public override void Awake()
    {
        base.Awake();
        // Needs at least one entry in wgtWords, or the indexing throws.
        curWords = wgtWords[0];
        efButtonFlows = new GameObject[pfbEfButtonFlows.Length];
        texHollowMask.material.SetFloat("_RadiusScaleUToV", (float)Screen.width / (float)Screen.height);//设置圆的比例，使得他们的UV的比例与整个屏幕的比例相同(圆为正圆)
        texHollowMask.material.SetFloat("_RadiusPercent", hollowRaidusPercent);
        // The hollow stays hidden until SetHollowPos turns it on.
        texHollowMask.gameObject.SetActive(false);
        for (int i = 0; i < pfbEfButtonFlows.Length; i++)
        {
            // Flows are made children of this object, so their localPosition is in the same space
            // as ScreenPosition2Local, which SetButtonFlow relies on.
            efButtonFlows[i] = NGUITools.AddChild(gameObject, pfbEfButtonFlows[i]);
            efButtonFlows[i].SetActive(false);
        }
    }

    /// <summary>
    /// Snaps to the hidden state with no tween: top bar at +height, bottom bar at -height, both
    /// bars deactivated, every word widget at alpha 0, and both NPC roots inactive.
    /// </summary>
    public void ResetNPCMask()
    {
        float maxHeight = sprTopMask.height;
        GUIAnchor spriteTopAnchor = sprTopMask.gameObject.GetComponent<GUIAnchor>();
        spriteTopAnchor.Position = new Vector3(0, maxHeight, 0);
        spriteTopAnchor.gameObject.SetActive(false);
        GUIAnchor spriteBottomAnchor = sprBottomMask.gameObject.GetComponent<GUIAnchor>();
        spriteBottomAnchor.Position = new Vector3(0, -maxHeight, 0);
        spriteBottomAnchor.gameObject.SetActive(false);

        foreach (var item in wgtWords)
        {
            item.alpha = 0;
        }

        trSpineNpcLeft.gameObject.SetActive(false);
        trSpineNpcRight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Bars start off screen at plus and minus their height and slide to 0 together. Only the top
    /// tween posts NPCActionFinish, so a show yields one event.
    /// </summary>
    public void NPCMaskShow()
    {
        float maxHeight = sprTopMask.height;
        GUIAnchor spriteTopAnchor = sprTopMask.gameObject.GetComponent<GUIAnchor>();
        spriteTopAnchor.Position = new Vector3(0, maxHeight, 0);
        spriteTopAnchor.gameObject.SetActive(true);
        GUIAnchor spriteBottomAnchor = sprBottomMask.gameObject.GetComponent<GUIAnchor>();
        spriteBottomAnchor.Position = new Vector3(0, -maxHeight, 0);
        spriteBottomAnchor.gameObject.SetActive(true);


        Go.to(spriteTopAnchor, npcMaskTweenDuration,
            new GoTweenConfig().vector2Prop(
                "Position"
                , new Vector3(0, 0, 0)
            )).setOnCompleteHandler(
            delegate
            {

                App.EventMgr.Post(EventId.NPCActionFinish, null);
            }
            );

        Go.to(spriteBottomAnchor, npcMaskTweenDuration,
            new GoTweenConfig().vector2Prop(
                "Position"
                , new Vector3(0, 0, 0)
            )
        );
    }

    /// <summary>
    /// Bars slide from 0 back out to plus and minus their height and deactivate when done. Both
    /// tweens post NPCActionFinish, so one hide yields two events.
    /// </summary>
    public void NPCMaskHide()
    {
        float maxHeight = sprTopMask.height;
        GUIAnchor sprTopAnchor = sprTopMask.gameObject.GetComponent<GUIAnchor>();
        sprTopAnchor.Position = new Vector3(0, 0, 0);
        GUIAnchor sprBottomAnchor = sprBottomMask.gameObject.GetComponent<GUIAnchor>();
        sprBottomAnchor.Position = new Vector3(0, 0, 0);

        Go.to(sprTopAnchor, npcMaskTweenDuration,
            new GoTweenConfig().vector2Prop(
                "Position"
                , new Vector3(0, maxHeight, 0)
            )).setOnCompleteHandler(
            delegate
            {
                sprTopAnchor.gameObject.SetActive(false);
                App.EventMgr.Post(EventId.NPCActionFinish, null);
            }
            );

        Go.to(sprBottomAnchor, npcMaskTweenDuration,
            new GoTweenConfig().vector2Prop(
                "Position"
                , new Vector3(0, -maxHeight, 0)
            )
        ).setOnCompleteHandler(
            delegate
            {
                sprBottomAnchor.gameObject.SetActive(false);
                App.EventMgr.Post(EventId.NPCActionFinish, null);
            }
            );
    }

    /// <summary>
    /// Slides one NPC between off-screen x ±530 and on-screen x ±460 at the chosen y. Left
    /// positions use negative x. Hiding swaps start and destination: for example, Right show goes
    /// from (530,-26) to (460,-26), and LeftBottom hide goes from (-460,-176) to (-530,-176).
    /// </summary>
    void SetNPCShow(bool show, Position pos, string name)
    {
        const float x = 530f;
        const float dstX = 460f;

        float y = NpcNormalY;

        float dstAlpha = 0;
        Transform theNPC = null;
        Vector3 pos1;
        Vector3 dstPos;
        Transform anotherNPC = null;
        GUIAnchor npcAnchor;
        float delay = 0f;
        if (pos == Position.LeftBottom || pos == Position.RightBottom) y = NpcBottomY;

        if (pos == Position.Left || pos == Position.LeftBottom)
        {
            theNPC = trSpineNpcLeft;
            anotherNPC = trSpineNpcRight;
            pos1 = new Vector3(-x, y, 0);
            dstPos = new Vector3(-dstX, y, 0);
        }
        else
        {
            theNPC = trSpineNpcRight;
            anotherNPC = trSpineNpcLeft;

            pos1 = new Vector3(x, y, 0);
            dstPos = new Vector3(dstX, y, 0);
        }
        npcAnchor = theNPC.gameObject.GetComponent<GUIAnchor>();
        if (!show)
        {
            Vector3 tmpPos = pos1;
            pos1 = dstPos;
            dstPos = tmpPos;
        }
        npcAnchor.Position = pos1;

        if (show)
        {
            dstAlpha = 1;
            // Old spine children are destroyed and the previous resource released before attaching
            // the new one, named "npc_" plus the lowercased name.
            Utils.DestroyAllChildren(theNPC.gameObject);
            theNPC.gameObject.SetActive(true);

            string spineName = "npc_" + name.ToLower();
            UnLoadSpine();
            Utils.AttachSpine(this, theNPC, spineName, delegate(GameObject spine)
            {
                // A null spine means the attach failed. Nothing animates, and mCurNpcSpineName
                // stays empty.
                if (spine == null)
                    return;
                mCurNpcSpineName = spineName;
                // Alpha starts at 0 so NpcAnimation can fade the new spine in to 1.
                Utils.ModifySkeletonColor(spine, new Color(1, 1, 1, 0));
                NpcAnimation(theNPC, npcAnchor, dstPos, delay, dstAlpha, show);
            }, true, -5, true);
        }
        else
        {
            NpcAnimation(theNPC, npcAnchor, dstPos, delay, dstAlpha, show);
        }

        // On hide, text and next icon are cleared right away, while the widget alpha fades to 0
        // after half of npcShowDuration.
        if (!show && curWords.alpha != 0 && !isHidingWords)
        {
            curWords.GetComponentInChildren<UILabel>().text = string.Empty;
            curWords.transform.FindChild("nextIcon").gameObject.SetActive(false);
            isHidingWords = true;
            Go.to(curWords, npcShowDuration, new GoTweenConfig().floatProp("alpha", 0f).setDelay(npcShowDuration / 2))
                .setOnCompleteHandler(delegate
                {
                    isHidingWords = false;
                });

        }
        
        if (show)
        {
            // On show, the event is posted at the end of this call, not when the slide tween
            // finishes.
            App.EventMgr.Post(EventId.NPCActionFinish, null);
        }

    }

    /// <summary>
    /// The alpha and position tweens run in parallel over the same duration. Only the position
    /// tween's completion does the cleanup for a hide: it destroys the spine, deactivates the root,
    /// stops voice, and posts NPCActionFinish.
    /// </summary>
    void NpcAnimation(Transform theNPC, GUIAnchor npcAnchor, Vector3 dstPos, float delay, float dstAlpha, bool show)
    {
        Go.to(new SkeletonGoTweenHelper(theNPC), npcShowDuration, new GoTweenConfig().floatProp("alpha", dstAlpha).setDelay(delay));
        Go.to(npcAnchor, npcShowDuration, new GoTweenConfig().vector2Prop("Position", dstPos).setDelay(delay)).setOnCompleteHandler(delegate
        {
            if (!show)
            {
                Utils.DestroyAllChildren(theNPC.gameObject);
                theNPC.gameObject.SetActive(false);
                App.SoundMgr.StopVoice();
                App.EventMgr.Post(EventId.NPCActionFinish, null);
            }
        });
    }

    /// <summary>
    /// Does nothing when no spine is recorded, so repeated calls are harmless.
    /// </summary>
    void UnLoadSpine()
    {
        if (string.IsNullOrEmpty(mCurNpcSpineName))
            return;
        App.ResMgr.Unload(mCurNpcSpineName, typeof(GameObject));
        mCurNpcSpineName = string.Empty;
    }

    void OnDestroy()
    {
        UnLoadSpine();
    }

    public void NPCShow(Position pos, string name)
    {
        SetNPCShow(true, pos, name);
        App.SoundMgr.Play("se_squad_slide", null, -1f);
    }

    /// <summary>
    /// The name argument is only read when showing, so passing transform.name here has no effect.
    /// </summary>
    public void NPCHide(Position pos)
    {
        SetNPCShow(false, pos, transform.name);
    }

    /// <summary>
    /// index picks the word widget; an index outside wgtWords throws. The speaker is tinted white
    /// and moved to the new y. An active other NPC is tinted gray and set 20 lower: for RightBottom
    /// the speaker goes to -176 and the left NPC to -196.
    /// </summary>
    public void NPCSpeak(Position npcpos, string str, int index = 0)
    {
        curWords = wgtWords[index];
        if (curWords.alpha != 1)
            Go.to(curWords, npcShowDuration, new GoTweenConfig().floatProp("alpha", 1f).setDelay(npcShowDuration / 2));
        IsSpeaking = true;
        Transform theNPC = null;
        GUIAnchor theNPCAnchor = null;
        Transform sideNPC = null;
        GUIAnchor sideNPCAncor = null;
        if (npcpos == Position.Left || npcpos == Position.LeftBottom)
        {
            theNPC = trSpineNpcLeft;
            sideNPC = trSpineNpcRight;
        }
        else
        {
            theNPC = trSpineNpcRight;
            sideNPC = trSpineNpcLeft;
        }
        theNPCAnchor = theNPC.GetComponent<GUIAnchor>();
        sideNPCAncor = sideNPC.GetComponent<GUIAnchor>();
        float newY = (npcpos == Position.LeftBottom || npcpos == Position.RightBottom) ? NpcBottomY : NpcNormalY;
        Go.to(theNPCAnchor, npcSwitchDuration, new GoTweenConfig().vector2Prop("Position", new Vector2(theNPCAnchor.Position.x, newY)));
        if (sideNPC.gameObject.activeSelf)
        {
            Go.to(new SkeletonGoTweenHelper(sideNPC), npcSwitchDuration, new GoTweenConfig().colorProp("color", Color.gray));
            Go.to(sideNPCAncor, npcSwitchDuration, new GoTweenConfig().vector2Prop("Position", new Vector2(sideNPCAncor.Position.x, newY - 20)));
        }

        // Text is placed only after the white tint completes. ResetToBeginning then restarts the
        // TypewriterEffect so the line types from its first character.
        Go.to(new SkeletonGoTweenHelper(theNPC), npcSwitchDuration, new GoTweenConfig().colorProp("color", Color.white)).setOnCompleteHandler(
            delegate
            {
                curWords.GetComponentInChildren<UILabel>().text = str;
                curWords.transform.FindChild("nextIcon").gameObject.SetActive(false);
                typing = curWords.GetComponentInChildren<TypewriterEffect>();
                if (typing != null) typing.ResetToBeginning();
                IsSpeaking = false;
            }
            );


    }

    /// <summary>
    /// Shows the next icon on the widget at index and makes it the current widget.
    /// </summary>
    public void OnSpeakFinished(int index = 0)
    {
        curWords = wgtWords[index];
        curWords.transform.FindChild("nextIcon").gameObject.SetActive(true);
    }
    /// <summary>
    /// Also restores the panel alpha to 1 and stops the drag hand.
    /// </summary>
    public void HideAll()
    {
        ResetNPCMask();
        HideDragAnimation();
        GetComponent<UIPanel>().alpha = 1f;
    }

    /// <summary>
    /// Every method here writes the same static checker, so whichever ran last decides. This one
    /// answers false for every object.
    /// </summary>
    public void BlockAll()
    {
        UICamera.hdlGenericResponseChecker = delegate(GameObject go)
        {
            return false;
        };
    }

    /// <summary>
    /// While shown, only fteCollider passes the checker. Setting it to null removes the filter.
    /// </summary>
    public void SetMask(bool show)
    {
        fteCollider.SetActive(show);
        if (show)
        {
            UICamera.hdlGenericResponseChecker = delegate(GameObject go)
            {
                if (go == fteCollider)
                    return true;
                return false;
            };
        }
        else
        {
            UICamera.hdlGenericResponseChecker = null;
        }
    }

    /// <summary>
    /// Matches on GameObject.name, so every object sharing a listed name passes. The list is
    /// captured by reference, so later edits to it change the filter.
    /// </summary>
    public void SetResponsbleUIName(List<string> names)
    {
        UICamera.hdlGenericResponseChecker = delegate(GameObject go)
        {
            return names.Contains(go.name);
        };
    }

    public void SetResponsbleUIName(string name)
    {
        UICamera.hdlGenericResponseChecker = delegate(GameObject go)
        {
            return go.name == name;
        };
    }
    public void ClearUIResponsbleCheck()
    {
        UICamera.hdlGenericResponseChecker = null;
    }

    public void ShowMask(float maskDuration)
    {
        // Alpha is snapped to the start value first, so the fade always runs its full range.
        sprMask.alpha = 0f;
        Go.to(sprMask, maskDuration, new GoTweenConfig().floatProp("alpha", 1));
    }

    public void HideMask(float maskDuration)
    {
        sprMask.alpha = 1;
        Go.to(sprMask, maskDuration, new GoTweenConfig().floatProp("alpha", 0));
    }

    /// <summary>
    /// 避免对指代同一件事的Trigger重复挂载的问题
    /// </summary>
    public void AddTrigger(string triggerName, FTETrigger trigger)
    {
        if (!_triggers.ContainsKey(triggerName))
        {
            _triggers.Add(triggerName, trigger);
        }
        else
        {
            _triggers[triggerName] = trigger;
        }
    }

    public FTETrigger GetTrigger(string triggerName)
    {
        // Returns null for an unknown name.
        if (_triggers.ContainsKey(triggerName))
        {
            return _triggers[triggerName];
        }

        return null;
    }

    /// <summary>
    /// Which input fires a trigger: a click, or already the press (buttons that act on press).
    /// </summary>
    public enum TriggerCondition
    {
        OnClick,
        OnPress,
    }

    public static void AddTrigger(string triggerName, GameObject go, TriggerCondition condition)
    {
        // Registers with no flow effect (-1). The lookup below cannot miss, because the same
        // singleton just stored that name.
        AddTrigger(triggerName, go, -1);
        FTEMask fte = Get();
        if (fte)
        {
            fte.GetTrigger(triggerName).condition = condition;
        }
    }

    public static void AddTrigger(string triggerName, GameObject go, FTEHandler.TriggerTypes triggerType)
    {
        // Only OnPress maps to TriggerCondition.OnPress; every other trigger type becomes OnClick.
        AddTrigger(triggerName, go, triggerType == FTEHandler.TriggerTypes.OnPress ? TriggerCondition.OnPress : TriggerCondition.OnClick);
    }

    public static void AddTrigger(string triggerName, GameObject go
        , int efFlowIndex = -1
        , Vector3 ef_offset = default(Vector3)
        , Vector3 arrow_offset = default(Vector3)
    )
    {
        // Without a live FTEMask instance nothing is registered.
        FTEMask fte = Get();
        if (fte)
        {
            // An FTETrigger already on go is reused, so re-registering overwrites its name, effect
            // index and offsets.
            FTETrigger trigger = go.GetOrAddComponent<FTETrigger>();
            trigger.triggerName = triggerName;
            trigger.effectIndex = efFlowIndex;
            trigger.ef_offset = ef_offset;
            trigger.arrow_offset = arrow_offset;
            fte.AddTrigger(triggerName, trigger);
        }
    }

    void SetArrowPosition(Vector3 localPos, bool flip)
    {
        if (mStopResetPos)
        {
            return;
        }

        texArrow.SetActive(true);
        // The arrow sits 40 above the target, or 40 below when flipped. The flip also mirrors its
        // Y scale so it points back toward the target.
        localPos += new Vector3(0, flip ? -40 : 40, 0);
        // Compares the new target with the current position before assigning it. Since Update
        // calls this every frame, an unchanged target builds up dontMoveLast until the lock trips.
        if (texArrow.transform.localPosition == localPos)
        {
            dontMoveLast += Time.deltaTime;
            if (dontMoveLast > dontMoveConfirmTime)
            {
                mStopResetPos = true;
                dontMoveLast = 0;
                texArrow.GetComponent<ShakingObj>().StartShaking();
            }
        }

        texArrow.transform.localPosition = localPos;

        texArrow.transform.localScale = new Vector3(1, flip ? -1 : 1, 1);
        UIWidget[] widgets = texArrow.GetComponentsInChildren<UIWidget>();
        if (widgets != null && widgets.Length > 0)
        {
            foreach (var w in widgets)
            {
                if (w != null)
                {
                    // Widgets are marked changed so NGUI redraws them after the transform change.
                    w.MarkAsChanged();
                }
            }
        }
    }

    /// <summary>
    /// The centre is given as a fraction of the screen: (960,540) on a 1920x1080 screen becomes U
    /// 0.5, V 0.5.
    /// </summary>
    public void SetHollowPos(Vector2 scenePos, float radius = .15f)
    {
        texHollowMask.gameObject.SetActive(true);
        float uPos = scenePos.x / Screen.width;
        float vPos = scenePos.y / Screen.height;
        texHollowMask.gameObject.SetActive(true);
        texHollowMask.material.SetFloat("_CenterU", uPos);
        texHollowMask.material.SetFloat("_CenterV", vPos);
        texHollowMask.material.SetFloat("_RadiusPercent", radius);
        texHollowMask.MarkAsChanged();
    }

    public void HideHollow()
    {
        texHollowMask.gameObject.SetActive(false);
    }

    public void HideArrow()
    {
        texArrow.SetActive(false);
        
        mStopResetPos = false;
    }

    bool ShouldArrowFlip(Vector2 screenPos)
    {
        // Flips when the point is above 70% of screen height. On a 1080-high screen, y above 756
        // puts the arrow below the target.
        return screenPos.y > Screen.height * .7f;
    }

    public void SetArrowScreenPosition(Vector2 screenPos)
    {
        Vector3 worldPos = App.GUIMgr.currentCamera.cachedCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
        Vector3 localPos = transform.InverseTransformPoint(worldPos);
        SetArrowPosition(localPos,ShouldArrowFlip(screenPos));
        // Shaking starts right away here, without waiting for the stillness check.
        texArrow.GetComponent<ShakingObj>().StartShaking();
    }

    Vector3 ScreenPosition2Local(Vector2 screenPos)
    {
        // Converts through the current GUI camera with z 0, then into this object's local space.
        Vector3 worldPos = App.GUIMgr.currentCamera.cachedCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
        Vector3 localPos = transform.InverseTransformPoint(worldPos);
        return localPos;
    }

    void SetButtonFlow(FTETrigger trigger, Vector3 triggerLocalPos)
    {
        for (int i = 0; i < efButtonFlows.Length; i++)
        {
            GameObject flow = efButtonFlows[i];
            // Shows at most the one flow whose 1-based index matches effectIndex. For example,
            // effectIndex 2 shows efButtonFlows[1], and a null trigger hides them all.
            if (trigger != null && i == (trigger.effectIndex - 1))
            {
                flow.SetActive(true);
                flow.transform.localPosition = triggerLocalPos + trigger.ef_offset;
            }
            else
            {
                flow.SetActive(false);
            }
        }
    }

    void SetFocusAnim(FTETrigger trigger)
    {
        if (trigger != null)
        {
            // Both corners of the trigger's screen rect are converted to local space, and their
            // midpoint is where the arrow and flow are placed.
            Rect screenRect = trigger.GetScreenRect();
            Vector3 p1 = new Vector3(screenRect.x, screenRect.y);
            Vector3 p2 = new Vector3(screenRect.xMax, screenRect.yMax);
            Vector3 lp1 = ScreenPosition2Local(p1);
            Vector3 lp2 = ScreenPosition2Local(p2);
            Vector3 hollowPos = (lp1 + lp2) * .5f;
            float hollowRadius = Mathf.RoundToInt(lp2.y - lp1.y) + 5;

            // Flip is decided from the screen-space centre, not the local one.
            SetArrowPosition(hollowPos + trigger.arrow_offset, ShouldArrowFlip((p1 + p2) * .5f));
            SetButtonFlow(trigger, (lp1 + lp2) * .5f);
        }
        else
        {
            // A null trigger hides the arrow, unlocks it, and hides every flow.
            texArrow.SetActive(false);
            mStopResetPos = false;
            SetButtonFlow(null, Vector3.zero);
        }
    }

    public bool forceNoTrigger
    {
        get { return _forceNoTrigger; }
        set
        {
            _forceNoTrigger = value;
            // Any change also drops the current input filter.
            ClearUIResponsbleCheck();
        }
    }
    public void FocusTrigger(FTETrigger trigger, bool isBlock = true)
    {
        if (forceNoTrigger)
        {
            return;
        }
        // Focusing a different trigger unlocks and stops the arrow so it can track the new target.
        if (trigger != null && trigger != _curTrigger)
        {
            mStopResetPos = false;
            texArrow.GetComponent<ShakingObj>().EndShaking();
        }

        _curTrigger = trigger;
        SetFocusAnim(trigger);
        // With isBlock, only objects carrying an FTETrigger of this name respond. A null trigger
        // or isBlock false clears the filter.
        if (isBlock && trigger != null)
        {
            var triggers = new List<string>();
            triggers.Add(trigger.triggerName);
            SetResponsbleUITrigger(triggers);
        }
        else
        {
            ClearUIResponsbleCheck();
        }
    }

    void Update()
    {
        if (_curTrigger != null)
        {
            // Re-runs every frame so the arrow follows a trigger that moves or resizes.
            SetFocusAnim(_curTrigger);
        }
    }

    public void SetResponsbleUITrigger(List<string> triggerNames)
    {
        UICamera.hdlGenericResponseChecker = delegate(GameObject go)
        {
            // Objects without an FTETrigger component are rejected.
            FTETrigger trigger = go.GetComponent<FTETrigger>();
            if (trigger != null)
            {
                return triggerNames.Contains(trigger.triggerName);
            }
            return false;
        };
    }

    public void SetDragAnimation(FTETrigger src, FTETrigger dst)
    {
        Vector2 p1 = src.GetScreenRect().center;
        Vector2 p2 = dst.GetScreenRect().center;

        Vector3 lp1 = ScreenPosition2Local(p1);
        Vector3 lp2 = ScreenPosition2Local(p2);

        texDragHand.gameObject.SetActive(true);
        texDragHand.localPosition = lp1;
        // Moves the hand from the source centre to the destination centre over 2 seconds and
        // repeats without end (-1 iterations) until HideDragAnimation kills it.
        Go.to(texDragHand, 2f, new GoTweenConfig().localPosition(lp2).setIterations(-1));
    }

    public void HideDragAnimation()
    {
        Go.killAllTweensWithTarget(texDragHand);
        texDragHand.gameObject.SetActive(false);
    }

    public void OnFTEClick()
    {
        if (App.SoundMgr != null)
        {
            App.SoundMgr.Play("se_city_button", null, -1f);
        }
        // Posts the last touch position with the click, and ends any speaking state.
        App.EventMgr.Post(EventId.FTEClick, UICamera.lastTouchPosition);
        if (IsSpeaking)
        {
            IsSpeaking = false;
        }
    }

    /// <summary>
    /// Gives Go tweens alpha and color properties on a spine skeleton. It looks for
    /// SkeletonAnimation on the root, then in children including inactive ones. It binds only when
    /// exactly one is found; otherwise reads and writes go to stubColor, so tweens still have a
    /// property to change.
    /// </summary>
    class SkeletonGoTweenHelper
    {
        public Transform spineRoot;
        public SkeletonAnimation skeletonAnimation;
        Color stubColor = Color.white;

        public SkeletonGoTweenHelper(Transform root)
        {
            Utils.AssertNotNull(root);
            spineRoot = root;
            SkeletonAnimation[] animations = root.GetComponents<SkeletonAnimation>();
            if (animations.Length <= 0)
                animations = root.GetComponentsInChildren<SkeletonAnimation>(true);
            if (animations.Length == 1)
            {
                skeletonAnimation = animations[0];
            }
        }

        bool IsValid{
            get{
                return null != skeletonAnimation;
            }
        }

        public float alpha
        {
            get { return IsValid ? skeletonAnimation.skeleton.A : stubColor.a; }
            set
            {
                if (IsValid)
                {
                    skeletonAnimation.skeleton.A = value;
                }
                else
                {
                    stubColor.a = value;
                }
            }
        }

        public Color color
        {
            get
            {
                if (IsValid)
                {
                    Skeleton skeleton = skeletonAnimation.skeleton;
                    return new Color(skeleton.R, skeleton.G, skeleton.B, skeleton.A);
                }
                else
                    return stubColor;
            }
            set
            {
                if (IsValid)
                {
                    Skeleton skeleton = skeletonAnimation.skeleton;
                    // Channels are copied one by one because the skeleton exposes R, G, B and A
                    // separately.
                    skeleton.A = value.a;
                    skeleton.R = value.r;
                    skeleton.G = value.g;
                    skeleton.B = value.b;
                }
                else
                {
                    stubColor = value;
                }
            }
        }
    }
}
