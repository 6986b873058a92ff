/*
 * Base class for gestures that read touches through a shared InputWrapper; subclasses override the
 * empty Update and call HasActiveTouch to decide whether to react.
 */
using UnityEngine;

namespace InputKit
{
    /// <summary>
    /// 手势
    /// </summary>
    public class BaseGesture
    {
        /// <summary>
        /// 拖动手势 的 最小滑动距离
        /// </summary>
        protected const float MinDragDis = 15;

        protected InputWrapper _input;
        public BaseGesture(InputWrapper input)
        {
            this._input = input;
        }

        /// <summary>
        /// 是否可交互
        /// </summary>
        protected bool HasActiveTouch()
        {
            // Gives true only when at least one touch exists, UICamera.lastHit has no collider,
            // and App.GUIMgr is either null or has MouseEnabled set.
            if (_input.GetTouchCount() > 0)
            {
                //如果当前有手指点击到 UI上
                if (UICamera.lastHit.collider != null)
                {
                    return false;
                }

                //没有活动GUI
                bool b1 = App.GUIMgr != null && !App.GUIMgr.MouseEnabled;
                // A null App.GUIMgr makes b1 false, so touches still count as active when there is
                // no GUI manager.
                if (b1){
                    return false;
                }
                
                return true;
            }
            return false;
        }

        public virtual void Update() {
        }
    }
}
