/*
 * Maps a general's quality level, starting at 1, to its display color.
 */
using UnityEngine;

public class GeneralColor : MonoBehaviour {
    [SerializeField]
    public Color[] colors;
	public Color GetGeneralColor(int quality){
		return colors [quality - 1];
	}
}
