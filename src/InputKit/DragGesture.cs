/*
 * Turns a one-finger touch into touch-down, drag-begin, drag and drag-end callbacks, stepped by
 * Update once per frame. A Began that passes HasActiveTouch sets _tracking and records _orgPos.
 * Later Moved or Stationary frames start the drag once the touch is more than MinDragDis from
 * _orgPos, then forward each Moved delta. EndDrag is the one place that closes a drag, reached
 * from Ended or from a second finger arriving, so DragEndHandler runs at most once per drag.
 */
using UnityEngine;

namespace InputKit
{
    /// <summary>
    /// A single touch that began off the UI and has moved more than MinDragDis. TouchDownHandler
    /// runs when such a touch begins; the drag handlers run once it moves far enough.
    /// </summary>
    public class DragGesture : BaseGesture
    {
        public delegate void OnDragBegin(Vector2 orgPos);
        public delegate void OnDrag(Vector2 curPos, Vector2 deltaPos);
        public delegate void OnDragEnd(Vector2 curPos, Vector2 deltaPos);

        public OnDragBegin DragBeginHandler;
        public OnDrag DragHandler;
        public OnDragEnd DragEndHandler;
        public System.Action TouchDownHandler;

        private bool _tracking;
        private bool _dragging;
        private Vector2 _orgPos;
        /// <summary>
        /// Holds the delta of the latest Moved frame during a drag, and is what DragEndHandler
        /// receives; the delta of the Ended touch itself is never used.
        /// </summary>
        private Vector2 _lastDelta;
        private Vector2 _lastPos;

        public DragGesture(InputWrapper input)
            : base(input)
        {
        }

        public override void Update()
        {
            int count = _input.GetTouchCount();
            if (count != 1)
            {
                // No touch, or a pinch took over: a running drag ends where it was.
                if (count > 1)
                    EndDrag(_lastPos);
                _tracking = false;
                return;
            }

            InputWrapper.Touch touch = _input.GetTouch(0);
            switch (touch.phase)
            {
                case InputWrapper.TouchPhase.Began:
                    _tracking = HasActiveTouch();
                    _dragging = false;
                    _orgPos = touch.position;
                    _lastPos = touch.position;
                    _lastDelta = Vector2.zero;
                    if (_tracking && TouchDownHandler != null)
                        TouchDownHandler();
                    break;
                case InputWrapper.TouchPhase.Moved:
                case InputWrapper.TouchPhase.Stationary:
                    if (!_tracking)
                        break;
                    _lastPos = touch.position;
                    // The drag begins on the first frame the touch is past MinDragDis, and
                    // DragBeginHandler gets the original touch point, not the current one.
                    if (!_dragging && (touch.position - _orgPos).magnitude > MinDragDis)
                    {
                        _dragging = true;
                        if (DragBeginHandler != null)
                            DragBeginHandler(_orgPos);
                    }
                    // Stationary frames can begin a drag but never call DragHandler, so a finger
                    // held still sends no zero-delta drag calls.
                    if (_dragging && touch.phase == InputWrapper.TouchPhase.Moved)
                    {
                        _lastDelta = touch.deltaPosition;
                        if (DragHandler != null)
                            DragHandler(touch.position, touch.deltaPosition);
                    }
                    break;
                case InputWrapper.TouchPhase.Ended:
                    if (_tracking)
                        EndDrag(touch.position);
                    _tracking = false;
                    break;
            }
        }

        /// <summary>
        /// Has no effect unless a drag is running, so a plain tap or a second call in a row reaches
        /// no handler.
        /// </summary>
        void EndDrag(Vector2 curPos)
        {
            if (!_dragging)
                return;
            _dragging = false;
            if (DragEndHandler != null)
                DragEndHandler(curPos, _lastDelta);
        }
    }
}
