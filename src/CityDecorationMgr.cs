/*
 * Turns three decoration layers on cumulatively from the scene detail setting, once on Awake and
 * again on later calls through the static Current reference.
 */
using UnityEngine;
using proto_structs;

public class CityDecorationMgr : MonoBehaviour {

    public static CityDecorationMgr Current = null;

    public GameObject low;
    public GameObject middle;
    public GameObject high;

    // Use this for initialization
    void Awake() {
        Current = this;
        UpdateDetialLevel();
    }

    public void UpdateDetialLevel() {
        if (!Application.isPlaying) {
            return;
        }
        if (!App.SceneMgr.IsInCityScene) {
            return;
        }
        // Detail 3 shows all layers, 2 hides only high, and 1 shows only low; any other value
        // leaves the layers as they were.
        if (App.GameSettingMgr.SceneDetailLevel == 3) {
            low.SetActive(true);
            middle.SetActive(true);
            high.SetActive(true);
        } else if (App.GameSettingMgr.SceneDetailLevel == 2) {
            low.SetActive(true);
            middle.SetActive(true);
            high.SetActive(false);
        } else if (App.GameSettingMgr.SceneDetailLevel == 1) {
            low.SetActive(true);
            middle.SetActive(false);
            high.SetActive(false);
        }
    }
}
