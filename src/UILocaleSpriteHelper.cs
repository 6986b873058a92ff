/*
 * On start, builds a name from spriteNamePrefix plus the lowercased application locale. It assigns
 * that name as a sprite name and also loads a prefab by the same name, placing an instance under
 * parentAnchor.
 */
using System;
using UnityEngine;

public class UILocaleSpriteHelper : MonoBehaviour
{
	public string spriteNamePrefix;
	public LoadTexture spriteTobeChanged;
	public GameObject parentAnchor;

	private void Start()
	{
		// An empty prefix skips both steps.
		if (!string.IsNullOrEmpty(spriteNamePrefix))
		{
			var spriteName = spriteNamePrefix + App.ProxyMgr.ApplicationProxy.ApplicationLocale.ToString().ToLower();
			if (spriteTobeChanged != null)
			{
				spriteTobeChanged.spriteName = spriteName;
				spriteTobeChanged.MakePixelPerfect();
			}

			if (parentAnchor != null)
			{
				App.ResMgr.LoadAsync<GameObject>(this, spriteName,
				                                 (GameObject obj) =>
				{
					var instance = Instantiate(obj) as GameObject;
					Utils.AddChildAndReset(parentAnchor, instance);
				},
				                                 (string error) =>
				{
					DebugLogger.LogError(error);
				});
			}
		}
	}

	private void Update()
	{
	}
}
