/*
 * Dialog for five operations: buying, using, alliance buying, mystery buying, and sending the
 * player to the payment shop. SetData stores the request and shows the sections that fit its type.
 * For every type except visit shop, RefreshItemDesc computes the count limit _maxCount from the
 * player's resources or owned amount and fills the icon and texts. _count is kept in step across
 * the slider, count label, plus and minus buttons and text input, and each change recomputes the
 * price. The action buttons pass the type, item and count to operationHandler. _valueChangedInCode
 * stops the slider's own change events from overwriting _count while code moves the slider.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class ItemOperationDialog : GUIDialog
{
    /// <summary>
    /// Built from itemTemplate on first use and reused for later requests.
    /// </summary>
    private DropItem mDropItem;
    public GameObject countSelector;
    public GameObject itemDesc;
    public GameObject visitShopHint;
    public GameObject btnBuy;
    public GameObject btnUse;
    public GameObject btnVisitShop;
    public GameObject btnAdd;
    public GameObject btnSubstract;
    public GameObject itemTarget;

    public UILabel lblVisitShopHint;
    public UILabel lblItemName;
    public UILabel lblItemDesc;
    public UILabel lblCount;
    public UILabel lblOwned;
    public UILabel lblBtnBuy;
    public UILabel lblBtnUse;
    public UILabel lblBtnVisitShop;
    public UILabel lblPrice;
    public UISlider sldItemCount;
    public UIInput inputItemCount;
    public UISprite sprGold;
    public UISprite sprCont;
    public UISprite sprGrowthPoint;

    public DropItem itemTemplate;

    public ItemOperationHandler operationHandler;

    /// <summary>
    /// True only while RefreshItemCount moves the slider. OnSliderValueChanged then ignores the
    /// event instead of turning the slider position back into a count.
    /// </summary>
    private bool _valueChangedInCode = false;
    /// <summary>
    /// The chosen quantity. The plus and minus buttons and the input checks keep it between 1 and
    /// _maxCount.
    /// </summary>
    private uint _count = 0;
    /// <summary>
    /// Upper limit, set by RefreshItemDesc from the request type.
    /// </summary>
    private uint _maxCount = 0;
    private ItemVO _item;
    private ItemOperationRequest _request;

    public void OnBtnUseClick()
    {
        // The Use request sends the item itself together with the chosen count.
        operationHandler(ItemOperationType.Use, _item.item, _count);

        return;
    }

    public void OnBtnBuyClick()
    {

        // Alliance and mystery purchases send a null item. Alliance passes its shop entry, and
        // mystery passes its position as mystery_id.
        if(_request.opType == ItemOperationType.AllianceBuy)
        {
            operationHandler(ItemOperationType.AllianceBuy, null, _count, _request.allianceItem);
            return;
        }
        else if(_request.opType == ItemOperationType.MysteryBuy)
        {
            operationHandler(ItemOperationType.MysteryBuy, null, _count, null, _request.mysteryItemVO.position);
            return;
        }
        // Any other request is treated as a plain shop purchase of _item.
        operationHandler(ItemOperationType.Buy, _item.item, _count);

        return;
    }

    public void OnBtnVisitClick()
    {
        // Visiting the shop needs no item or quantity.
        operationHandler(ItemOperationType.VisitShop, null, 0);

        return;
    }

    public void OnSubstractClick()
    {
        // The count never drops below 1.
        if (_count > 1)
        {
            _count--;
            RefreshItemCount();
        }
    }

    public void OnAddClick()
    {
        // The count never exceeds _maxCount.
        if (_count < _maxCount)
        {
            _count++;
            RefreshItemCount();
        }
    }

    public void OnSliderValueChanged()
    {
        // Only slider moves made by the user recompute the count.
        if (!_valueChangedInCode)
        {
            UpdateItemCount();
        }
    }

    /// <summary>
    /// Checks the text as it would read after the character is inserted. With _maxCount 20 and text
    /// "2", typing '5' gives 25, which is rejected by returning '\0'. Typing '0' gives 20, which is
    /// accepted and sets _count. Text that is not a number, or is too large for a uint, parses as 0
    /// and is rejected.
    /// </summary>
    public char OnInputValidate(string text, int charIndex, char addedChar)
    {
        StringBuilder verifyInput = new StringBuilder(text);
        verifyInput.Insert(charIndex, addedChar);
        uint value;
        try
        {
            // This parses the count while still typing, before the input is committed.
            value = Convert.ToUInt32(verifyInput.ToString());
        }
        catch (Exception)
        {
            value = 0;
        }

        if (value < 1 || value > _maxCount)
        {
            return '\0';
        }

        _count = value;
        RefreshItemCount();
        return addedChar;
    }

    public void OnInputCountChanged()
    {
        try
        {
            // Parses the count label, and text that fails to parse becomes 0.
            _count = Convert.ToUInt32(lblCount.text);
        }
        catch (Exception)
        {
            _count = 0;
        }

        // Clamps into [1, _maxCount]: 0 becomes 1, and 30 with a limit of 20 becomes 20.
        if (_count < 1)
        {
            _count = 1;
        }
        else if (_count > _maxCount)
        {
            _count = _maxCount;
        }

        // The clamped value is written back so that the input never shows an out-of-range number.
        inputItemCount.value = _count.ToString();

        RefreshItemCount();
    }

    public void UpdateItemCount()
    {
        // Maps the slider's 0..1 value onto 1.._maxCount. With _maxCount 10: 0 gives 1, 1 gives
        // 10, and 0.5 gives 1 + 9 * 0.5 = 5.5, which the cast truncates to 5.
        _count = (uint)(1 + (_maxCount - 1) * sldItemCount.value);

        RefreshUIDependOnItemCount();
    }

    /// <summary>
    /// The count label and the price both follow _count.
    /// </summary>
    public void RefreshUIDependOnItemCount()
    {
        lblCount.text = _count.ToString();
        RefreshItemPrice();
    }

    /// <summary>
    /// Places the slider at _count / _maxCount, for example 5/10 = 0.5. The flag is set around the
    /// write so that the slider's change event is ignored.
    /// </summary>
    public void RefreshItemCount()
    {
        _valueChangedInCode = true;
        sldItemCount.value = (float)_count / (float)_maxCount;
        _valueChangedInCode = false;

        RefreshUIDependOnItemCount();
    }

    /// <summary>
    /// Fills the fixed localized texts once.
    /// </summary>
    void Start()
    {
        lblVisitShopHint.text = DI18n.T("popup.gold_not_enough");
        lblBtnBuy.text = DI18n.T("button.buy");
        lblBtnUse.text = DI18n.T("button.use");
        lblBtnVisitShop.text = DI18n.T("button.payment");
    }

    /// <summary>
    /// Visit shop shows only the hint and the payment button. Use shows the use button. The three
    /// buy types show the buy button. Every type except visit shop shows the count selector and the
    /// description.
    /// </summary>
    public void SetData(ItemOperationRequest request)
    {
        _request = request;

        countSelector.SetActive(request.opType != ItemOperationType.VisitShop);
        itemDesc.SetActive(request.opType == ItemOperationType.Buy
                        || request.opType == ItemOperationType.Use
                        || request.opType == ItemOperationType.AllianceBuy
                        || request.opType == ItemOperationType.MysteryBuy);
        visitShopHint.SetActive(request.opType == ItemOperationType.VisitShop);
        btnBuy.SetActive(request.opType == ItemOperationType.Buy || request.opType == ItemOperationType.MysteryBuy || request.opType == ItemOperationType.AllianceBuy);
        btnUse.SetActive(request.opType == ItemOperationType.Use);
        btnVisitShop.SetActive(request.opType == ItemOperationType.VisitShop);

        // Buy types refresh the description first, because it sets _item, _count and _maxCount,
        // and then the price. Use has no price. Visit shop changes neither the counts nor the
        // texts.
        switch (request.opType)
        {
            case ItemOperationType.Buy:
                RefreshItemDesc(request);
                RefreshItemPrice();
                break;
            case ItemOperationType.AllianceBuy:
                RefreshItemDesc(request);
                RefreshItemPrice();
                break;
            case ItemOperationType.MysteryBuy:
                RefreshItemDesc(request);
                RefreshItemPrice();
                break;
            case ItemOperationType.Use:
                RefreshItemDesc(request);
                break;
            case ItemOperationType.VisitShop:
                break;
        }
    }

    /// <summary>
    /// Alliance and mystery totals are the unit price from the request times _count. For example, a
    /// ware_price of 50 and a count of 3 show 150.
    /// </summary>
    private void RefreshItemPrice()
    {
        if ((_request != null) && (_request.opType == ItemOperationType.AllianceBuy))
        {
            var totalPoint = _request.allianceItem.ware_price * _count;
            lblPrice.text = "[ffffff]" + UILabel.FormateNumberText(totalPoint.ToString(), UILabel.NumShowType.Full);
            return;
        }
        else if((_request != null) && (_request.opType == ItemOperationType.MysteryBuy))
        {
            var totalPrice = _request.mysteryItemVO.price * _count;
            lblPrice.text = "[ffffff]" + UILabel.FormateNumberText(totalPrice.ToString(), UILabel.NumShowType.Full);
            return;
        }

        // With no shop data on _item, the price label keeps its current text.
        if (_item == null || _item.shop == null)
        {
            return;
        }

        // Discounted: for a default of 100, an off price of 80 and a count of 2, the label shows
        // the struck-through total 200 followed by 160.
        if (_item.shop.default_price != _item.shop.off_price)
        {
            lblPrice.text = "[s][f6af36]" + UILabel.FormateNumberText((_item.shop.default_price * _count).ToString(), UILabel.NumShowType.Full) + "[/s]" + " [ffffff]" + UILabel.FormateNumberText((_item.shop.off_price * _count).ToString(), UILabel.NumShowType.Full);
        }
        else
        {
            lblPrice.text = "[ffffff]" + UILabel.FormateNumberText((_item.shop.default_price * _count).ToString(), UILabel.NumShowType.Full);
        }
    }

    /// <summary>
    /// Sets the currency icon, the limits and the starting count, the item icon, and the name, own
    /// and description texts, then syncs the count controls.
    /// </summary>
    private void RefreshItemDesc(ItemOperationRequest request = null)
    {
        if (request != null)
        {
            // Exactly one currency sprite shows: sprGold for Buy and Use, sprCont for alliance
            // purchases, and sprGrowthPoint for mystery purchases.
            sprGold.gameObject.SetActive((request.opType != ItemOperationType.AllianceBuy) && (request.opType != ItemOperationType.MysteryBuy));
            sprCont.gameObject.SetActive(request.opType == ItemOperationType.AllianceBuy);
            sprGrowthPoint.gameObject.SetActive(request.opType == ItemOperationType.MysteryBuy);
            if(request.opType == ItemOperationType.MysteryBuy)
            {
                int priceType = request.mysteryItemVO.itemShopGDS.coin_price_type;
                // The mystery sprite follows the same price type that picks the currency below:
                // type 2 uses the gold icon, and any other type uses the growth value icon.
                if (priceType == 2)
                {
                    sprGrowthPoint.spriteName = "icon_gold";
                }
                else
                {
                    sprGrowthPoint.spriteName = "com_growthvalue";
                }
            }
            
            _item = request.item;
            if (request.opType == ItemOperationType.Buy)
            {
                // Integer division: 1000 gold at an off price of 300 allows 3.
                _maxCount = (uint)(App.ProxyMgr.PlayerProxy.player.gold / (ulong)request.item.shop.off_price);
                _count = 1;
            }
            else if (request.opType == ItemOperationType.Use)
            {
                // Use starts at the full owned amount, while every purchase starts at 1.
                _maxCount = (uint)request.item.ownCnt;
                _count = (uint)request.item.ownCnt;
            }
            else if(request.opType == ItemOperationType.AllianceBuy)
            {
                // Limited by both the contribution points and the alliance purchase limit. For
                // example, 500 points at a price of 120 gives 4, and a limit of 2 makes the
                // maximum 2.
                uint canBuyNumUint = (uint)(App.ProxyMgr.PlayerProxy.player.playerContributePoints / (ulong)request.allianceItem.ware_price);
                uint limitNumUint = (uint)request.maxAllianceBuyNum;
                _maxCount = System.Math.Min(canBuyNumUint, limitNumUint);
                _count = 1;
            }
            else if(request.opType == ItemOperationType.MysteryBuy)
            {
                ulong totalCoin = 0;
                // 金币
                if (request.mysteryItemVO.itemShopGDS.coin_price_type == 2)
                {
                    totalCoin = App.ProxyMgr.PlayerProxy.player.gold;
                }
                // 成长值
                else
                {
                    totalCoin = (ulong)App.ProxyMgr.PlayerProxy.player.growthPoint;
                }

                // 根据限购数量和拥有金币数量计算最多可买数量
                uint limitNumUint = (uint)request.mysteryItemVO.canBuyCount;
                // The smaller of the remaining purchase limit and the number of units the chosen
                // currency can pay for.
                uint canBuyNumUint = (uint)(totalCoin / request.mysteryItemVO.price);
                _maxCount = System.Math.Min(limitNumUint, canBuyNumUint);
                _count = 1;
            }
        }

        // The icon is created and attached under itemTarget only once and reused later.
        if (mDropItem == null)
        {
            mDropItem = Instantiate<GameObject>(itemTemplate.gameObject).GetComponent<DropItem>();
            Utils.AddChildAndReset(itemTarget, mDropItem.gameObject, true, true);
        }
        // Alliance and mystery purchases bring their own icon data. Other types build the icon
        // from the item name.
        if (request.opType == ItemOperationType.AllianceBuy)
        {
            mDropItem.SetData(request.allianceItemVO);
        }
        else if(request.opType == ItemOperationType.MysteryBuy)
        {
            mDropItem.SetData(request.mysteryItemVO.dropVo);
        }
        else
        {
            mDropItem.SetData(DropItemVO.GetItemIconDropItemVO(request.item.item.item_name));
        }

        // Alliance texts depend on the drop type. Fragments show the fragment count, and a general
        // shows 1 if owned and 0 if not. Items show their inventory count, and resources show the
        // city stock or the player's gold. Only fragments and items set a description.
        if (request.opType == ItemOperationType.AllianceBuy)
        {
            lblItemName.text = string.Empty;
            string content = string.Empty;
            string desc = string.Empty;
            ulong currentOwned = 0;
            if (request.allianceItemVO.mDropType == DropItemVO.DropType.FRAGMENT)
            {
                content = DI18n.T("general_fragment." + request.allianceItem.ware_content.ware_name + ".name");
                currentOwned = (ulong)App.ProxyMgr.GeneralFragmentProxy.GetFragmentNumber(request.allianceItem.ware_content.ware_name);
                var param = new Dictionary<string, object>();
                param.Add("piece_number", currentOwned);
                param.Add("general_name", content);
                desc = DI18n.T("general.piece.desc", param);
            }
            else if (request.allianceItemVO.mDropType == DropItemVO.DropType.GENERAL)
            {
                content = DI18n.T("general." + request.allianceItem.ware_content.ware_name + ".name");
                currentOwned = (ulong)((App.ProxyMgr.GeneralProxy.GeneralList.generalList.Exists((proto_structs.General g) => { return (g.name == request.allianceItem.ware_content.ware_name); })) ? 1 : 0);
            }
            else if (request.allianceItemVO.mDropType == DropItemVO.DropType.ITEM)
            {
                content = DI18n.T("item." + request.allianceItem.ware_content.ware_name + ".name");
                currentOwned = (ulong)App.ProxyMgr.PlayerItemProxy.GetItemCount(request.allianceItem.ware_content.ware_name);
                desc = DI18n.T("item." + request.allianceItemVO.mItemInfo.itemName + ".desc");
            }
            else if (request.allianceItemVO.mDropType == DropItemVO.DropType.RESOURCE)
            {
                // ware_type 4, 5, 6 and 7 select food, wood, silver and gold. Any other value
                // leaves the name empty and the owned count at 0.
                switch (request.allianceItem.ware_content.ware_type)
                {
                    case 4:
                        content = DI18n.T("common.food");
                        currentOwned = App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.FOOD);
                        break;

                    case 5:
                        content = DI18n.T("common.wood");
                        currentOwned = App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.WOOD);
                        break;

                    case 6:
                        content = DI18n.T("common.silver");
                        currentOwned = App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.SILVER);
                        break;

                    case 7:
                        content = DI18n.T("common.gold");
                        currentOwned = App.ProxyMgr.PlayerProxy.player.gold;
                        break;
                }
            }

            lblItemDesc.text = desc;
            lblItemName.text = content;
            lblOwned.text = currentOwned.ToString();
        }
        else if(request.opType == ItemOperationType.MysteryBuy)
        {
            // Mystery texts come from the shop entry attached to the request.
            lblItemName.text = _request.mysteryItemVO.shopVo.itemName;
            lblOwned.text = DI18n.T("common.own") + ": " + _request.mysteryItemVO.shopVo.itemCnt;
            lblItemDesc.text = _request.mysteryItemVO.desc;
        }
        else
        {
            lblItemName.text = _item.name;
            lblItemDesc.text = _item.desc;
            lblOwned.text = DI18n.T("common.own") + ": " + _item.ownCnt;
        }

        lblCount.text = _maxCount.ToString();
        // Moves the slider and count label to the starting _count and recomputes the price.
        RefreshItemCount();
    }

    /// <summary>
    /// The last two parameters are filled only by alliance and mystery purchases, and other calls
    /// leave their defaults.
    /// </summary>
    public delegate void ItemOperationHandler(ItemOperationType opType, GDSKit.item item, uint count, GDSKit.alliance_shop allianceItem = null, int mystery_id = 0);
}
