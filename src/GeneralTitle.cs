/*
 * Sets the title label to the localized generals text when the object starts.
 */
using UnityEngine;

public class GeneralTitle : MonoBehaviour
{
    public UILabel lblGeneral;
    public UISprite sprBg;
	public void Start(){
		lblGeneral.text = DI18n.T("common.generals");
	}
}
