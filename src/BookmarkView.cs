/*
 * Holds the bookmark panel's UI references. On a search click it turns the two coordinate labels
 * into a Coord and passes it to hdlGoto. It does nothing if no handler is set.
 */
using UnityEngine;
using System.Collections.Generic;
using proto_structs;

public class BookmarkView : GUIView
{
    //UI
    public UILabel lblCoordX;
    public UILabel lblCoordY;
    public BookmarkCategory bookmarkCategoryTemp;

    //container for table frame and table data
    public UnityEngine.GameObject content;

    //handler for coordinate clicked
    public delegate void EvtGoto(Coord dst);

    public EvtGoto hdlGoto;

    //data management
    public Dictionary<BookmarkCategory, List<Bookmark>> _bookmarkCategorys = new Dictionary<BookmarkCategory, List<Bookmark>>();

    //action
    public void OnSearchClick()
    {
        if (hdlGoto != null)
        {
            var coord = new Coord();
            // When the bool result is false, the handler is skipped.
            bool b = Utils.GetCoord(lblCoordX.text, lblCoordY.text, ref coord);
            if (!b)
            {
                return;
            }
            hdlGoto(coord);
        }
    }
}
