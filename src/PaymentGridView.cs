/*
 * Fills a GridView with the products whose payment_type is 1 or 2, sorted so that type 2 comes
 * first and each type is ordered by ascending price_rmb. Init hides the template, installs the
 * grid callbacks and then loads and sorts the products, which ends in a reload. Rows come from a
 * pool of inactive PaymentGridItem objects. Buy clicks from any row are forwarded through
 * hdlBuyBtnClicked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PaymentGridView : MonoBehaviour
{
    public GridView gridView;
    public PaymentGridItem itemTemplate;

    public System.Action<string> hdlBuyBtnClicked;

    /// <summary>
    /// Inactive row objects returned by the grid, reused before any new clone is made.
    /// </summary>
    private Queue<GameObject> mItemPool = new Queue<GameObject>();
    /// <summary>
    /// Products shown, in display order. Row and column positions map into this list.
    /// </summary>
    private List<ProductInfo> productList = new List<ProductInfo>();

    public void Init()
    {
        // The template stays inactive so that it never shows in the grid itself. Each clone is
        // activated when the grid asks for it.
        itemTemplate.gameObject.SetActive(false);
        InitGridHandler();
        SetData();
    }

    private void InitGridHandler()
    {
        
        // grid handler
        gridView.getItemCountHandler = () =>
        {
            return productList.Count;
        };

        gridView.getItemHandler = (int row, int col) =>
        {
            GameObject go = null;
            if (mItemPool.Count > 0)
            {
                go = mItemPool.Dequeue();
            }
            else
            {
                // Init and the click wiring run only when an item is created. A pooled item keeps
                // both, so no handler is added twice.
                go = GameObject.Instantiate(itemTemplate.gameObject) as GameObject;
                PaymentGridItem item = go.GetComponent<PaymentGridItem>();
                item.Init();
                item.hdlBuyBtnClicked = this.OnBuyBtnClicked;
            }
            go.SetActive(true);
            
            return go.gameObject;
        };

        // Returned rows are hidden and queued. Their data is left as it is until the next SetData.
        gridView.returnItemHandler = (GameObject go, int row, int col) =>
        {
            go.SetActive(false);
            mItemPool.Enqueue(go);
        };


        gridView.updateItemDataHandler = (GameObject go, int row, int col) =>
        {
            // Turns the grid position into an index into productList, whose order comes from the
            // sort in SetData.
            int index = gridView.RowColToIndex(row, col);
            PaymentGridItem item = go.GetComponent<PaymentGridItem>();
            item.SetData(productList[index]);
        };
    }

    /// <summary>
    /// Adds to productList without clearing it first, and then sorts and reloads.
    /// </summary>
    private void SetData()
    {
        
        foreach(var p in App.ProxyMgr.PaymentProxy.Products)
        {
            // Only payment types 1 and 2 are listed. Any other type is left out of the grid.
            if (p.gds.payment_type == 2 || p.gds.payment_type == 1)
            {
                productList.Add(p);
            }
        }

        // Items of the same type are ordered by price_rmb. Otherwise type 2 comes first. For
        // example, (type 1, 30), (type 2, 30), (type 1, 6) sort to (type 2, 30), (type 1, 6),
        // (type 1, 30).
        productList.Sort((ProductInfo x, ProductInfo y) =>
        {

            if (x.gds.payment_type == y.gds.payment_type)
            {
                return x.gds.price_rmb.CompareTo(y.gds.price_rmb);
            }
            else
            {
                return x.gds.payment_type == 2 ? -1 : 1;
            }
            
        });

        Refresh();
        
    }

    /// <summary>
    /// Reloading binds every visible row again, so each item reads its lock state and purchase
    /// records again.
    /// </summary>
    public void Refresh()
    {
        gridView.ReloadData();
    }

    private void OnBuyBtnClicked(string commodityId)
    {
        if (hdlBuyBtnClicked != null)
        {
            hdlBuyBtnClicked(commodityId);
        }
    }

    
}
