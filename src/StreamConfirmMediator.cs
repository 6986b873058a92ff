/*
 * Opens the stream confirmation view, makes a click on the mask act as confirm, and picks the
 * SetData overload from the parameter's runtime type.
 */
using UnityEngine;

public class StreamConfirmMediator : Mediator<StreamConfirmView>
{
	public override void OnOpen(object param)
	{
		UIEventListener.Get(View.sprMask).onClick = (GameObject go) => {
				View.OnConfirmClick();
		};
		RefreshInfo(param);
	}

	public void RefreshInfo(object param)
	{
		if(param is Tupple<string, System.Action>)
		{
			var item = param as Tupple<string, System.Action>;
			View.SetData(item.Item1, item.Item2);
		}
		else if (param is Tupple<string, string, System.Action>)
		{
			var item = param as Tupple<string, string, System.Action>;
			View.SetData(item.Item1, item.Item2, item.Item3);
		} 
		else
		{
			// Any other parameter is cast to string, so a non-string value arrives as null.
			var str = param as string;
			View.SetData(str);
		}
	}
}
