/*
 * A view whose only member references an alliance list view.
 */
using UnityEngine;

public class AllianceBoardView : GUIView
{
    public AllianceListView allianceListView;

   
}
