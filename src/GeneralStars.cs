/*
 * Shows a row of star icons for a quality value. SetData stores the count, and RefreshUI places
 * that many stars from a pool of instances in _starsList, creating more when needed and hiding any
 * surplus. OnAddStar animates the last visible star. The animators are turned off when the object
 * is disabled, so stars stay still until the next OnAddStar.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralStars : MonoBehaviour {
    public GameObject content;//放starTemplate的游戏物体
    public GameObject starTemplate;
    /// <summary>
    /// Number of stars to show; SetData must run before OnAddStar uses it.
    /// </summary>
    int _stars;
    List<GameObject> _starsList = new List<GameObject>();
    public int starInterval = 10;
    
    // 设置星星数量
    public void SetData(int quality)
    {
        _stars = quality;


        RefreshUI(); // 更新星星样式
    }
 
    public void OnAddStar(){
      // Animates the last visible star, not the hidden pooled ones left by a downgrade.
      int starCount =  _stars-1;
      PlayStarAnim(starCount); 
    }

    void RefreshUI()
    {
        int xoffset = 0;
        GUIAnchor starAcr = starTemplate.GetComponent<GUIAnchor>();

        for(int i=0; i < _stars; i++)
        {
            AddStar(_stars <= 0,  xoffset, i);
            // Stars are spaced by the template's anchor width plus starInterval, e.g. width 30 and
            // interval 10 put them at x 0, 40 and 80.
            xoffset += (int)(starAcr.Width + starInterval);

        }//end for
        // Stars left over from an earlier, higher count are hidden but kept for reuse.
        for (int i = _stars; i < _starsList.Count;i++ )
        {
            _starsList[i].SetActive(false);
        }
        
        //删除多余的 (降级时_starsList数量会比_stars多)
    }

    void AddStar(bool empty, int xoffset, int idx)
    {
        GameObject star = null;
        if (idx < _starsList.Count)
        {
            star = _starsList[idx];
        }
        else
        {
            star = GameObject.Instantiate( starTemplate) as GameObject;
            _starsList.Add(star);
        }
        // Pooled stars are reparented and reset as well. The offset is then set on both the anchor
        // and the local position, keeping the template's y and z.
        Utils.AddChildAndReset(content, star.gameObject);
        GUIAnchor acr = star.GetComponent<GUIAnchor>();
        acr.Position = new Vector2(xoffset, 0); // LT
        Vector3 posTpl = starTemplate.transform.localPosition;
		star.transform.localPosition = new Vector3(xoffset, posTpl.y, posTpl.z); ;
        star.SetActive(true);
    }

    private void PlayStarAnim(int startIdx) {
       
        // Guards against an empty list or a negative index when no star is shown.
        if (startIdx >= 0 && startIdx<_starsList.Count && _starsList.Count>0)
        {
            GameObject star = _starsList[startIdx];
            Animator animTemplate = star.GetComponent<Animator>();
            if (animTemplate != null)
            {
                // The animator is enabled and the star toggled off and on so its animation starts
                // over.
                animTemplate.enabled = true;
                star.SetActive(false);
                star.SetActive(true);
            }
            
        }
    }

    void ResetStar(GameObject star)
    {
        Animator animTemplate =star.GetComponent<Animator>();
        if (animTemplate != null)
            animTemplate.enabled = false;
    }

    private void OnDisable()
    {
        for (int i = 0; i < _starsList.Count;i++)
        {
            ResetStar(_starsList[i]);
        }
    }
    void OnDestroy()
    {
        // Only the references are dropped; the star objects are not destroyed here.
        _starsList.Clear();
    }
}
