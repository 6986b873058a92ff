/*
 * Shows a map coordinate as a label such as "(12, 34)". When either the label or the extra widget
 * is clicked, it passes the stored coordinate to onClickHandler.
 */
using UnityEngine;
using System;

public class BattleReportCoord : MonoBehaviour
{

    Coord _coord;
    public UILabel lblCoord;
    public UIWidget colWidget;

    void Start()
    {
        UIEventListener.Get(lblCoord.gameObject).onClick = OnCoordClick;
        UIEventListener.Get(colWidget.gameObject).onClick = OnCoordClick;
    }

    public Action<Coord> onClickHandler;

    public void SetData(Coord coord, Color col)
    {
        SetData(coord);
        lblCoord.color = col;
    }

    public void SetData(Coord coord)
    {
        _coord = coord;
        lblCoord.text = "(" + coord.x + ", " + coord.y + ")";
    }

    public void SetFontSize(bool isBig)
    {
        lblCoord.fontSize = isBig ? 36 : 30;
    }

    /// <summary>
    /// Sends the coordinate from the latest SetData call, and does nothing when no handler is
    /// assigned.
    /// </summary>
    void OnCoordClick(GameObject obj)
    {
        if (onClickHandler != null)
        {
            onClickHandler(_coord);
        }
    }

}
