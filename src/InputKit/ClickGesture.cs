/*
 * Turns one-finger touches into click callbacks. Update must run every frame; it reads touch 0
 * through the InputWrapper and keeps _tracking and _beginPos across frames, so a click is reported
 * only when the touch ends without ever having been farther than MinDragDis from where it began.
 */
using UnityEngine;

namespace InputKit
{
    /// <summary>
    /// A single touch that began off the UI and ends within MinDragDis of where it began.
    /// </summary>
    public class ClickGesture : BaseGesture
    {
        public delegate void OnClick(Vector2 screenPos);
        public OnClick ClickHandler;

        /// <summary>
        /// Set from HasActiveTouch() on Began and cleared when the touch ends, strays too far or
        /// gains a second finger; while false, the rest of that touch is ignored.
        /// </summary>
        private bool _tracking;
        private Vector2 _beginPos;

        public ClickGesture(InputWrapper input)
            : base(input)
        {
        }

        public override void Update()
        {
            if (_input.GetTouchCount() != 1)
            {
                // A second finger turns the touch into something else.
                _tracking = false;
                return;
            }

            InputWrapper.Touch touch = _input.GetTouch(0);
            switch (touch.phase)
            {
                case InputWrapper.TouchPhase.Began:
                    _tracking = HasActiveTouch();
                    _beginPos = touch.position;
                    break;
                case InputWrapper.TouchPhase.Moved:
                case InputWrapper.TouchPhase.Stationary:
                    // Once past MinDragDis the touch is dropped for good, even if it comes back.
                    // With MinDragDis 20, a touch that begins at (0,0), moves to (50,0), returns
                    // to (5,0) and ends gives no click.
                    if (_tracking && (touch.position - _beginPos).magnitude > MinDragDis)
                        _tracking = false;
                    break;
                case InputWrapper.TouchPhase.Ended:
                    // The distance is checked again here because the final position may differ
                    // from the last Moved frame.
                    if (_tracking && (touch.position - _beginPos).magnitude <= MinDragDis && ClickHandler != null)
                        ClickHandler(touch.position);
                    _tracking = false;
                    break;
            }
        }
    }
}
