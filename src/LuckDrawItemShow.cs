/*
 * Shows one drop item in a draw result, either placed at once or popping in with a two-stage scale
 * tween. Init must run first: it creates the DropItem from the template if none is assigned and
 * prepares both TweenScale components disabled. ShowWithAnim plays startScale to midScale over
 * scaleDuration1, and then OnStartAnimFinish plays midScale to endScale over scaleDuration2. With
 * the defaults, the item grows from 1 to 1.2 in 0.2 seconds and settles back to 1 in 0.08 seconds.
 */
using UnityEngine;

public class LuckDrawItemShow : MonoBehaviour
{

    public DropItem mDropItem;
    public TweenScale tweenScale;
    public TweenScale tweenScaleSecond;
    public float scaleDuration1 = 0.2f;
    public float scaleDuration2 = 0.08f;
    public Vector3 startScale = new Vector3(1f, 1f, 1f);
    public Vector3 midScale = new Vector3(1.2f, 1.2f, 1.2f);
    public Vector3 endScale = new Vector3(1f, 1f, 1f);

    private GameObject mGameObj;
    private Transform mTran;

    public void Init(GameObject dropTemp)
    {
        this.mGameObj = this.gameObject;
        this.mTran = this.transform;

        // An item already assigned in the editor is kept; only a missing one is created from the
        // template.
        if (null == this.mDropItem)
        {
            GameObject drop = (GameObject)GameObject.Instantiate(dropTemp);
            this.mDropItem = drop.GetComponent<DropItem>();
            GameObject d = mDropItem.gameObject;
            Utils.AddChildAndReset(this.mGameObj, drop, false, true);
        }

        if (null == this.tweenScale)
        {
            // Begin starts a tween at once, so it is disabled straight away and nothing plays
            // until ShowWithAnim configures it.
            this.tweenScale = TweenScale.Begin(this.mGameObj, this.scaleDuration1, this.endScale);
            this.tweenScale.enabled = false;
        }

        if (null == this.tweenScaleSecond)
        {
            // The second stage gets its own TweenScale component so it has its own settings,
            // separate from the first.
            this.tweenScaleSecond = this.mGameObj.AddComponent<TweenScale>();
            this.tweenScaleSecond.enabled = false;
        }
    }

    public void ShowNormal(DropItemVO vo, Transform parentTran, Vector3 pos)
    {
        if (null != this.mDropItem)
        {
            this.mDropItem.SetData(vo);
        }

        this.mTran.parent = parentTran;
        this.mTran.localScale = this.endScale;
        this.mTran.localPosition = pos;

        // Turning the item off and on again makes its enable handlers run once more after the new
        // data is set.
        this.mDropItem.gameObject.SetActive(false);
        this.mDropItem.gameObject.SetActive(true);
    }

    public void ShowWithAnim(DropItemVO vo, Transform parentTran, Vector3 pos)
    {
        if (null != this.mDropItem)
        {
            this.mDropItem.SetData(vo);
        }

        this.mTran.parent = parentTran;
        this.mTran.localScale = this.startScale;
        this.mTran.localPosition = pos;

        if (null != this.tweenScale)
        {
            this.tweenScale.enabled = true;
            this.tweenScale.from = this.startScale;
            this.tweenScale.to = this.midScale;
            this.tweenScale.delay = 0f;
            this.tweenScale.duration = this.scaleDuration1;
            this.tweenScale.style = UITweener.Style.Once;

            // ResetToBeginning lets a reused tween start again from startScale, and SetOnFinished
            // chains the second stage to the end of the first.
            this.tweenScale.ResetToBeginning();
            this.tweenScale.SetOnFinished(OnStartAnimFinish);
            this.tweenScale.PlayForward();
        }
    }
    
    void OnStartAnimFinish()
    {
        if (null != this.tweenScaleSecond)
        {
            this.tweenScaleSecond.enabled = true;
            this.tweenScaleSecond.from = this.midScale;
            this.tweenScaleSecond.to = this.endScale;
            this.tweenScaleSecond.delay = 0f;
            this.tweenScaleSecond.duration = this.scaleDuration2;
            this.tweenScaleSecond.style = UITweener.Style.Once;

            this.tweenScaleSecond.ResetToBeginning();
            this.tweenScaleSecond.PlayForward();
        }
    }

}
