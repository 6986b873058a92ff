/*
 * Holds references to a resource sprite and a count label.
 */
using UnityEngine;

public class BattleReportHijackInfo : MonoBehaviour
{
    public UISprite sprResource;
    public UILabel lblCount;
}
