/*
 * Runs the standalone first-pay dialog by adding the first-pay view as a subview at the origin
 * when it opens. It removes every subview again before the dialog's mediator is removed.
 */
using UnityEngine;

public class ActivityFirstPayDlgMediator : Mediator<ActivityFirstPayDialog>
{
	private GUIView mView;
	
	public override void OnOpened()
	{
		base.OnOpened();

        App.GUIMgr.AddSubview(View, View.gameObject, GUIViewId.ActivityFirstPayView,
                              new Vector3(0, 0, 0), obj =>
        {
            mView = obj;
        });
	}
	
	public override void OnBeforeRemove()
	{
        base.OnBeforeRemove();
        App.GUIMgr.RmvAllSubviews(View);
    }
}
