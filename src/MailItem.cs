/*
 * Shows one row of the mail list for a MailVo, and in edit mode slides its content sideways to
 * reveal a select toggle.
 */
using UnityEngine;

public class MailItem : MonoBehaviour {

	public UILabel lblTitle, lblSummary, lblTime;

	public UISprite sprType;
	public UIToggle tglFavorite;

	public Transform movable;
	public UIToggle tglSelect;

	public Color SummaryReadColor;
	public Color SummaryUnReadColor;
	
	private MailVo mVO;
	public void SetData(MailVo vo) {
		mVO = vo;
		Refresh();
	}

	public void Refresh() {
		lblTitle.text = mVO.senderInfo.playerName;
		lblSummary.text = mVO.subject;
		lblTime.text = TimeFormatter.FormatForMailDisplay(App.ProxyMgr.ApplicationProxy.SecondsSince(mVO.createdAt));

		sprType.spriteName = mVO.HasAttachment() ? "mail_gift" : "console_mail";
		lblSummary.color = mVO.HasRead() ? SummaryReadColor : SummaryUnReadColor ;
		// The type icon turns SummaryReadColor once nothing is pending: a claimed attachment, or a
		// read mail without one. An unclaimed attachment stays white even after reading.
		sprType.color = (mVO.HasAttachment() && mVO.HasClaimed()) || (!mVO.HasAttachment() && mVO.HasRead()) ?
			SummaryReadColor : Color.white;

	}

	public MailVo VO {
		get { return mVO;}
	}

	public void ChangeToEdit()
	{
		movable.localPositionTo(0.2f,
		                   new Vector3(100,0,0));
		// The select toggle's collider is enabled only in edit mode, so it takes no clicks
		// otherwise; Reset turns it off and clears the selection.
		tglSelect.GetComponent<BoxCollider>().enabled = true;
	}

	public void ChangeToEditImmediately()
	{
		movable.localPosition = new Vector3(100,0,0);
		tglSelect.GetComponent<BoxCollider>().enabled = true;
	}

	public void Reset()
	{
		movable.localPosition = Vector3.zero;
		tglSelect.GetComponent<BoxCollider>().enabled = false;
		tglSelect.value = false;
	}
}
