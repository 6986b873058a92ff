using UnityEngine;

namespace InputKit
{
    /// <summary>
    /// Two touches off the UI; PinchHandler gets both positions and their moves each frame either
    /// finger moves.
    /// </summary>
    public class PinchGesture : BaseGesture
    {
        public delegate void OnPinch(Vector2 pos0, Vector2 delta0, Vector2 pos1, Vector2 delta1);
        public OnPinch PinchHandler;

        public PinchGesture(InputWrapper input)
            : base(input)
        {
        }

        public override void Update()
        {
            if (_input.GetTouchCount() != 2 || !HasActiveTouch())
                return;

            InputWrapper.Touch t0 = _input.GetTouch(0);
            InputWrapper.Touch t1 = _input.GetTouch(1);
            bool moved = t0.phase == InputWrapper.TouchPhase.Moved || t1.phase == InputWrapper.TouchPhase.Moved;
            if (moved && PinchHandler != null)
                PinchHandler(t0.position, t0.deltaPosition, t1.position, t1.deltaPosition);
        }
    }
}
