/*
 * Component that holds one daily-activity quest config record.
 */
using UnityEngine;

public class DailyActivityBase : MonoBehaviour
{
    public GDSKit.dailyactivity_quest gdsData { get; set; }

}
