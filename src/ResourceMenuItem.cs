/*
 * Shows one resource as a number and a fill bar whose color moves from its original tint toward
 * red as the ratio of amount to capacity nears 1. Without animation, both are set at once. With
 * animation, a tween scrolls the number from the value currently shown to the target while a jump
 * sprite fades and bounces. mNumScrollTween holds the running tween, so a new value can replace it
 * and a repeated value can leave it running.
 */
using UnityEngine;
using GoEase;

public class ResourceMenuItem : MonoBehaviour
{
    public UISprite sprSource;
    public UILabel lblSource;
    public UIProgressBar pgbSource;
    
    public UISprite sprJump;
    
    public float valueScrollTime;//数字滚动动画时间
    public float beginTime;//数值动画的开始延迟

    public float jumpOffsetYDec;//跳跃数值位移Y轴
    public float jumpOffsetYInc;//跳跃数值位移Y轴
    public float jumpTimes;//跳跃动画次数
    public float jumpAlphaDec;//跳跃数值透明度
    public float jumpAlphaInc;//跳跃数值透明度
    public float jumpReturnPercent;//跳动数值返回动画比例
    public bool isPlayJumpDec;//减少的时候是否播放跳跃动画
    private Color mOriPgbColor=Color.white;
    private Vector3 mOriJumpPos;    
    private GoTween mNumScrollTween;
    private ulong mCurTargetValue;
    private ulong mCurCapacityValue;
    void Start()
    {
        // Saves the original bar color and jump sprite position, which both update paths use as
        // their base.
        mOriPgbColor = pgbSource.foregroundWidget.color;
        mOriJumpPos = sprJump.transform.localPosition;
    }
    /// <summary>
    /// 设置数值数据
    /// </summary>
    /// <param name="realValue"></param>
    /// <param name="capacityValue"></param>
    /// <param name="isNeedAni"></param>
    public void SetData(ulong realValue, ulong capacityValue, bool isNeedAni)
    {
        if (!isNeedAni)
        {
            if (mNumScrollTween != null)
            {
                Go.removeTween(mNumScrollTween);
                mNumScrollTween = null;
            }
            pgbSource.value=(float)realValue / (float)capacityValue;
            pgbSource.foregroundWidget.color = Color.Lerp(mOriPgbColor,Color.red,pgbSource.value);
            this.lblSource.text = realValue.ToString();
            return;
        }
        // The animation starts from the number currently shown, even in the middle of a tween, so
        // the label must hold plain digits.
        ulong curValue = ulong.Parse(lblSource.text);
        if (mNumScrollTween != null)
        {
            // A running tween that already heads to the same amount and capacity is left alone;
            // any other running tween is replaced.
            if (this.mCurTargetValue == realValue && this.mCurCapacityValue == capacityValue)
            {
                return;
            }
            if (mNumScrollTween != null)
            {
                Go.removeTween(mNumScrollTween);
                mNumScrollTween = null;
            }
        }
        else
        {
            if (curValue == realValue && this.mCurCapacityValue == capacityValue)
            {
                return;
            }
        }
        mCurTargetValue = realValue;
        mCurCapacityValue = capacityValue;
        sprJump.gameObject.SetActive(true);
        bool isIncrease = curValue < realValue;
        GoTweenConfig config = new GoTweenConfig();
        // percent runs from 0 to 1; for example, from 100 to 200 at percent 0.25 shows 125.
        FloatCallbackTweenProterty floatTween = new FloatCallbackTweenProterty(0, 1f, (percent) =>
        {
            float curFloatValue = NGUIMath.Lerp((float)curValue, (float)realValue, percent);
            ulong iValue = (ulong)curFloatValue;
            lblSource.text = iValue.ToString();
            pgbSource.value = curFloatValue / (float)capacityValue;
            pgbSource.foregroundWidget.color = Color.Lerp(mOriPgbColor, Color.red, pgbSource.value);
            if (isIncrease || (!isIncrease && isPlayJumpDec))
            {
                // The fractional part repeats the jump cycle jumpTimes times; for example, with
                // jumpTimes 3, percent 0.5 gives 1.5, which becomes 0.5.
                float jumpPercent = percent * jumpTimes;
                jumpPercent = jumpPercent - (int)jumpPercent;
                sprJump.alpha = NGUIMath.Lerp(1, isIncrease ? jumpAlphaInc : jumpAlphaDec, jumpPercent);
                if (isIncrease)
                {
                    // For an increase, values of 1 or more are mirrored as 2 minus the value, so
                    // the sprite rises and comes back down; for example, 0.5 × 3 = 1.5 becomes
                    // 0.5.
                    jumpPercent *= jumpReturnPercent;
                    if (jumpPercent >= 1f)
                    {
                        jumpPercent = 2f - jumpPercent;
                    }
                }
                Vector3 jumpPos = Vector3.Lerp(mOriJumpPos,mOriJumpPos+ new Vector3(0,isIncrease ? jumpOffsetYInc : jumpOffsetYDec,0), isIncrease ? 1f - jumpPercent : jumpPercent);
                sprJump.transform.localPosition = jumpPos;
            }
            // Hides the jump sprite once the whole-number value reaches the target.
            if (iValue == realValue)
            {
                sprJump.gameObject.SetActive(false);
            }
        }, false);

        config.onCompleteHandler = (obj) =>
        {
            mNumScrollTween = null;
            // Sets the exact target, because the float-to-ulong cast during the tween can
            // truncate.
            this.lblSource.text = realValue.ToString();
        };
        

        config.addTweenProperty(floatTween);
        config.setDelay(beginTime);
        // The tween lasts valueScrollTime and starts after beginTime.
        mNumScrollTween = Go.to(this.transform, valueScrollTime, config);
    }
}
