/*
 * Relays the battle's defence wall events to PVPView. A damage event passes its float array
 * through unchanged. A collapse event carries a bool that decides whether the collapse effect and
 * its sound play.
 */
using System.Net.Security;
using proto_structs;


using UnityEngine;

public class PVPMediator : Mediator<PVPView>
{

    #region ctor
    public PVPMediator() { }
    #endregion

    #region accessor
    #endregion

    #region methods

    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.DefenceWallDamaged, OnDefenceWallDamaged);
        AddListener(EventId.DefenceWallCollapsed, OnDefenceWallCollapsed);
    }

    private void OnDefenceWallDamaged(object par)
    {
        // If the payload is not a float array, the as cast gives null, and the view receives null.
        float[] info = par as float[];
        View.SetWallDamage(info);        
    }

    private void OnDefenceWallCollapsed(object par)
    {
        //0. don't play damage effect. 1.set wall collapsed. 2.play effect

        bool playEffect = (bool)par;
        // The payload is unboxed with a direct cast, so it must be a boxed bool. The wall is
        // always marked collapsed, and only the effect and the sound depend on the flag.
        View.SetWallCollapsed(true, playEffect);

        if (playEffect)
        {
            App.SoundMgr.Play("se_battle_wallcollapsed");
        }
    }
    #endregion
}
