/*
 * Shows one general's fragment-composition entry. SetData fills the portrait, quality frame,
 * button state and an owned/required fragment count from a CompositeVO. The two click methods
 * forward that same VO to handlers assigned by the owner, and clicks are ignored until SetData has
 * stored a VO.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GDSKit;

public class FragmentComposite : MonoBehaviour {
    public UIButton btnComposite;
    public PolygonSprite sprGeneral;
    public UISprite sprQuality;
    public UISprite sprCompose;
    public UILabel lblFragmentNumber;
    public GeneralColor generalColor;
    
    public class CompositeVO {
        public bool canComposite; // 是否能合成
        public bool enoughFragmentNumber; // 拥有武将的碎片数是否足够
        public bool generalAlreadyExist; // 是否已拥有此武将
        public general_fragment_state fragmentGDS;
        public general_stats generalGDS;
        public int currentNumber;
        public int demandNumber;
    }
    private CompositeVO _vo;
    
	public Action<CompositeVO> hdlCompositeClick;	
	public Action<CompositeVO> hdlFragmentClick;	
	
	static Color disabledColor = new Color(0.6392157f, 0.6745098f, 0.7333334f, 1);
	static Color enabledColor = new Color(0.09411765f, 0.772549f, 0, 1);

	public void SetData(CompositeVO vo) {
        _vo = vo;
        
        btnComposite.isEnabled = _vo.canComposite;
        
        sprCompose.spriteName =  _vo.canComposite ? "com_frame_activation" : "com_frame_normal";
        // Qualities are 1-based, so quality 1 picks colors[0].
        sprQuality.color = generalColor.colors[_vo.generalGDS.general_quality - 1];
        
        
        string icon = "gnr_icon_" + _vo.generalGDS.general_name.ToLower();	
        
        sprGeneral.spriteName = icon;
	    
        // Six normalized vertices outline the unit square with its bottom-left and top-right
        // corners cut off, which clips the portrait to that shape.
        List<Vector2> polys = new List<Vector2>();
        polys.Add(new Vector2(1, 0));
        polys.Add(new Vector2(0.292f, 0));
        polys.Add(new Vector2(0, 0.292f));
        polys.Add(new Vector2(0, 1));
        polys.Add(new Vector2(0.708f, 1));
        polys.Add(new Vector2(1, 0.708f));
        sprGeneral.ClearAndAddPolygon(polys);
        
        if (_vo.enoughFragmentNumber) {
            lblFragmentNumber.text = _vo.currentNumber + "/" + _vo.demandNumber;
            lblFragmentNumber.color = enabledColor;
        }
        else {
            // When fragments are short, the count is colored through inline label tags. The
            // label's base color is reset to white so those tags are not tinted by the enabled
            // color set in the other branch.
            string foo = "[c4b596]" + _vo.currentNumber.ToString() + "[-]";
            string foo2 = "[f0c067]" + "/" + _vo.demandNumber.ToString() + "[-]";
            lblFragmentNumber.color = Color.white;
            lblFragmentNumber.text = foo + foo2;
        }
	}
    
	public void OnCompositeClick() 
	{
		if (null != hdlCompositeClick && null != _vo) 
		{
			hdlCompositeClick(_vo);
		}
	}
	
	public void OnFragmentClick()
	{
		if (null != hdlFragmentClick && null != _vo)
		{
			hdlFragmentClick(_vo);
		}
	}
}
