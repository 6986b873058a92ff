/*
 * Non-blocking text pop-up. StartAnim fades displayRegion in over tweenDur with a two-iteration
 * ping-pong tween. It holds at full alpha for showDur by pausing the tween and scheduling
 * RestartTween, then fades back out. At the end it clears _displaying so the base StartAnim
 * returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextToaster : Toaster
{
    public class TextToasterInfo : ToasterInfo
    {
        public string desc = string.Empty;
        /// <summary>
        /// A non-positive value keeps the default 1 second hold.
        /// </summary>
        public float showDur = -1;

        public TextToasterInfo()
        {
            this.toasterType = ToasterType.Text;
            this.blocked = false;
        }
    }

    public UIWidget displayRegion;
    public UILabel lblDesc;

    private AbstractGoTween goTween;

    private float showDur = 1f;
    private float tweenDur = 0.5f;

    public override void Init(ToasterInfo toasterInfo)
    {
        base.Init(toasterInfo);

        var info = _toasterInfo as TextToasterInfo;
        this.lblDesc.text = info.desc;

        if (info.showDur > 0)
        {
            this.showDur = info.showDur;
        }
    }
    
    IEnumerator RestartTween() {
        goTween.play();
        yield break;
    }
    
    public override IEnumerator StartAnim()
    {
        displayRegion.alpha = 0;

        GoTweenConfig conf = new GoTweenConfig()
				.floatProp("alpha", 1f)
                .onIterationEnd((g) =>{
                    // When g.isLoopingBackOnPingPong is set, the fade-out has finished, so the
                    // tween is dropped and display ends. Otherwise the tween pauses and resumes
                    // after showDur through a DelayTask.
                    if (g.isLoopingBackOnPingPong) {
                        this.goTween = null;
                        this._displaying = false;
                    } else {
                        goTween.pause();
                        App.TaskMgr.Exec(new DelayTask(RestartTween(), this.showDur));
                    }
                });
				
        conf.loopType = GoLoopType.PingPong;
        conf.iterations = 2;
        
        this.goTween = Go.to(this.displayRegion, tweenDur, conf);
        
        App.SoundMgr.Play("se_other_texttoast");
        // Waits here until the iteration handler clears _displaying.
        yield return base.StartAnim();
    }

}
