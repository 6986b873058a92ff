/*
 * Whenever this object is enabled, sets the UILabel on the same GameObject to the translation of
 * Str.
 */
using UnityEngine;

public class LocalizeDI18n : MonoBehaviour
{	
	public string Str = string.Empty;

	void OnEnable()
	{
		UILabel uiLabel = gameObject.GetComponent<UILabel>();
		uiLabel.text = DI18n.T(Str);
	}
}
