/*
 * Hides the event icon during the first-time experience and shows it again when that finishes.
 * Opening while AppEnv.IsFTE is set hides it at once, as does an FTEInited event carrying false.
 */
using UnityEngine;
using EventKit;

public class LoginRewardMenuMediator : Mediator <LoginRewardMenu>
{
    public override void OnRegister()
    {
        base.OnRegister();

        AddListener(EventId.FTEInited, OnFTEBegin);
        AddListener(EventId.FTEFinish, OnFTEFinish);
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        if (AppEnv.IsFTE)
            OnFTEBegin(false);
    }
    
    void OnFTEBegin(object param)
    {
        bool v = (bool)param;
        if (!v)
            Utils.SetActive(gameObject, false);
    }
    
    void OnFTEFinish(object param)
    {
        Utils.SetActive(gameObject, true);
    }
}
