/*
 * Shows one general and its troops in a reinforcement group slot, or a placeholder when the slot
 * is empty. SetData switches which parts are visible. On first use it builds the general and troop
 * widgets from their templates and keeps them for later calls. It then pushes the general's data,
 * troop type, level and quantity into them.
 */
using UnityEngine;

public class ReinforceUnitGroupItem : MonoBehaviour {
    private proto_structs.General mGeneral;
    private GeneralItem mGeneralItem;
    private TroopItem mTroopItem;

    #region inspector
    public GameObject generalItemAnchor;
    public GameObject troopItemAnchor;
    public Color troopBgColor;
    public UILabel lblCount;
    public GameObject objNoGeneral;
    public GameObject generalItemTemplate;
    public GameObject troopItemTemplate;
    #endregion

    public void SetData(proto_structs.General general) {
        mGeneral = general;
        // A null general shows only the no-general object and returns before any widget is created
        // or updated.
        if(null == mGeneral) {
            Utils.SetActive(lblCount.gameObject, false);
            Utils.SetActive(objNoGeneral.gameObject, true);
            Utils.SetActive(generalItemAnchor.gameObject, false);
            Utils.SetActive(troopItemAnchor.gameObject, false);
            return;
        }
        Utils.SetActive(lblCount.gameObject, true);
        Utils.SetActive(objNoGeneral.gameObject, false);
        Utils.SetActive(generalItemAnchor.gameObject, true);
        Utils.SetActive(troopItemAnchor.gameObject, true);

        if(null == mGeneralItem) {
            GameObject generalItem = (GameObject)Instantiate(generalItemTemplate);
            Utils.AddChildAndReset(generalItemAnchor, generalItem, true, true);
            generalItem.transform.localScale = new Vector3(1f, 1f, 1f);
            mGeneralItem = generalItem.GetComponent<GeneralItem>();
            // The handler reads mGeneral at click time, so after a later SetData the dialog opens
            // with the newest general rather than the one present when the widget was built.
            UIEventListener.Get(generalItem).onClick = delegate(GameObject go) {
                App.GUIMgr.OpenDialog(GUIDialogId.GeneralDetail, mGeneral);
            };
        }
        if(null == mTroopItem) {
            mTroopItem = ((GameObject)Instantiate(troopItemTemplate)).GetComponent<TroopItem>();
            Utils.AddChildAndReset(troopItemAnchor, mTroopItem.gameObject, true, true);
        }
        mGeneralItem.SetData(general, true);
        mTroopItem.SetData(general.unitType, general.unitLevel);
        mTroopItem.SetBgColor(troopBgColor);
        lblCount.text = general.unitQty.ToString();
        lblCount.GetComponent<GUIAnchor>().SetDirty();
    }

    public void SetNullData() {
        
    }
}
