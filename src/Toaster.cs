/*
 * Base MonoBehaviour for pop-ups. Init stores the info and listens for HideToaster. Show posts
 * ToasterShown, runs StartAnim until _displaying is cleared, then runs the caller's hide and
 * destroy coroutines in order, stops listening and posts ToasterHided. Clicks either interrupt the
 * subclass's registered animations or end the display.
 */
using System.Collections;
using System.Collections.Generic;
using EventKit;
using UnityEngine;

public class Toaster : MonoBehaviour,IEventListener
{
    public enum ToasterType
    {
        Text,               //只包含文本
        QuestReward,        //任务奖励
        GainGeneral,        //获得武将
        MailAttachment,     //邮件附件
        NetworkDisconnected //network lost; gives way to the next toaster
    }

    public abstract class ToasterInfo
    {
        public ToasterType toasterType;
        public bool blocked;

        protected ToasterInfo()
        {
        }
    }

    #region Static
    //静态方法
    public static string GetPrefabNameByType(ToasterType type)
    {
        // NetworkDisconnected falls to the default and gets no prefab name.
        switch (type)
        {
            case ToasterType.QuestReward:
                return "QuestRewardToaster";
            case ToasterType.MailAttachment:
                return "MailAttachmentToaster";
            case ToasterType.Text:
                return "TextToaster";
            case ToasterType.GainGeneral:
                return "GainGeneralToaster";
            default:
                return null;
        }
    }
    #endregion

    protected ToasterInfo _toasterInfo;
    public IEnumerator hideHandler;
    protected bool _isAnimating;

    //动画写成虚方法
    //动画列表
    protected List<BaseAnimation> animationList = new List<BaseAnimation>();

    /// <summary>
    /// The base StartAnim loops while this is true. EndAnim, or a subclass's own logic, clears it.
    /// </summary>
    protected bool _displaying = true;

    public virtual void Init(ToasterInfo toasterInfo)
    {
        _toasterInfo = toasterInfo;
        this._displaying = true;

        App.EventMgr.Register(EventId.HideToaster,this);
    }


    public virtual IEnumerator Show(IEnumerator hideHdl, IEnumerator destroyHdl)
    {
        App.EventMgr.Post(EventId.ToasterShown, null);

        hideHandler = hideHdl;

        yield return this.StartAnim();

        // The public hideHandler field is read only after StartAnim finishes, so it can be swapped
        // while the toaster is displayed.
        yield return hideHandler;

        yield return destroyHdl;

        App.EventMgr.Remove(EventId.HideToaster, this);

        App.EventMgr.Post(EventId.ToasterHided, null);
    }

    public virtual IEnumerator StartAnim()
    {
        while (_displaying)
        {
            yield return null;
        }
    }

    public virtual void EndAnim()
    {
        this._displaying = false;
    }


    /// <summary>
    /// Reaches only animations a subclass has put in animationList.
    /// </summary>
    public virtual void InterruptAnim()
    {
        foreach (var animation in animationList)
        {
            animation.Interrupt();
        }
    }

    /// <summary>
    /// While _isAnimating is set, a click only jumps the running animations to their end. Otherwise
    /// it ends the pop-up, and Show runs the hide handler.
    /// </summary>
    public virtual void OnToaskerClick()
    {
        if (this._isAnimating)
        {
            InterruptAnim();
        }
        else
        {
            this.EndAnim();
        }
    }

    #region EventKit.IEventListener

    public virtual void OnEvent(EventId eventId, object param)
    {
        // param carries the ToasterType to hide as an int. Only a toaster whose own type matches
        // ends.
        ToasterType type = (ToasterType)((int) param);
        if (type == _toasterInfo.toasterType)
        {
            EndAnim();  
        }
    }

    #endregion
}
