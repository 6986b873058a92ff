/*
 * Displays one fragment cell. Awake clips the portrait with a shared polygon, SetData binds a
 * FragmentVO to the icon, quantity label and quality frame, and a click reports the fragment name
 * to hdlClick. SetNumber and OnFragmentClick need a bound VO.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GDSKit;

public class FragmentGridItem : MonoBehaviour
{
	public PolygonSprite sprGeneral;
	public UISprite sprQualityFrame;
	public UISprite sprSelectedFrame;
	public UILabel lblNumber;
	public GeneralColor generalColor;
	public GameObject upgradeHintFlag;

	public class FragmentVO
	{
		public general_fragment_state fragmentGDS;
		public int fragmentNumber;
		public general_stats generalGDS;
	}

	private bool _needUpgradeFlag;

	private static List<Vector2> polys = new List<Vector2>()
	{
		new Vector2(1, 0),
		new Vector2(0.292f, 0),
		new Vector2(0, 0.292f),
		new Vector2(0, 1),
		new Vector2(0.708f, 1),
		new Vector2(1, 0.708f)
	};

	public Action<string> hdlClick;
	public FragmentVO vo;

	/// <summary>
	/// Setting this does not refresh the hint; the new value takes effect on the next SetData or
	/// SetNumber.
	/// </summary>
	public bool needUpgradeFlag
	{
		get { return _needUpgradeFlag; }
		set { _needUpgradeFlag = value; }
	}

	void Awake()
	{
		sprGeneral.ClearAndAddPolygon(polys);
	}

	public void SetData(FragmentVO vo)
	{
		this.vo = vo;
		sprGeneral.spriteName = "gnr_icon_" + vo.generalGDS.general_name.ToLower();
		lblNumber.text = "x" + vo.fragmentNumber;
		sprQualityFrame.color = generalColor.colors[vo.generalGDS.general_quality - 1];
		UpdateUpgradeFlag();
	}

	public void SetNumber(int number)
	{
		Utils.AssertNotNull(vo);
		vo.fragmentNumber = number;
		lblNumber.text = "x" + vo.fragmentNumber;
		UpdateUpgradeFlag();
	}

	private void UpdateUpgradeFlag()
	{
		if (upgradeHintFlag != null)
		{
			// The hint shows only when the item has a hint object, a bound VO and needUpgradeFlag
			// set, and the composability check for its fragment name returns true.
			if (vo != null && needUpgradeFlag)
			{
				upgradeHintFlag.SetActive(UpgradeHintFunc.IsFragmentComposable(vo.fragmentGDS.general_fragment_name));
			}
			else
			{
				upgradeHintFlag.SetActive(false);
			}
		}
	}

	public void OnFragmentClick()
	{
		if (null != hdlClick)
		{
			hdlClick(vo.fragmentGDS.general_fragment_name);
		}
	}

	public void SetSelected(bool selected)
	{
		Utils.SetActive(sprSelectedFrame.gameObject, selected);
	}
}
