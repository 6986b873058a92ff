/*
 * Keeps a troop's sprite in step with its TroopUnit. Init places the sprite and subscribes
 * OnBattleEvent to the unit's signals, and each "Move" signal then repositions it through
 * BattleLayout. It mirrors the sprite horizontally whenever the unit's heading crosses into or out
 * of the right-facing half. isFaceRight records the current side so localScale changes only on a
 * change of side. StopAll kills the transform's GoKit tweens the first time it is called and marks
 * the actor finalized. OnDie also starts tweens that turn the sprite edge-on and fade it out over
 * 0.8 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace V2
{
    public class BattleActorV2_legacy : MonoBehaviour
    {
        const double HALF_PI = 0.5 * Math.PI;

        bool isFinalized = false;
        /// <summary>
        /// Starts true, so a unit whose first heading points left triggers exactly one flip in
        /// SyncSpaceInfo.
        /// </summary>
        bool isFaceRight = true;

        private static Dictionary<string, int> apf = null;

        /// <summary>
        /// Position and facing are synced before subscribing, so the sprite is placed before any
        /// signal arrives.
        /// </summary>
        public void Init(TroopUnit u)
        {
            SyncSpaceInfo(u);
            u.SetSignalHandler(OnBattleEvent);
        }

        public void StopAll()
        {
            if (isFinalized)
            {
                return;
            }
            Go.killAllTweensWithTarget(gameObject.transform);
            isFinalized = true;
        }

        void SyncSpaceInfo(TroopUnit u)
        {
            Vector3 localPosition = BattleLayout.GetActorPos(u.position);
            gameObject.transform.localPosition = localPosition;

            bool faceRight = false;
            // Angles in [-HALF_PI, HALF_PI], both bounds included, count as facing right. For
            // example, angle 1.0 faces right and 2.0 faces left.
            if (u.position.angle <= HALF_PI && u.position.angle >= -HALF_PI)
            {
                faceRight = true;
            }

            // Flips only when the side changes, so repeated moves in the same direction leave
            // localScale untouched.
            if (isFaceRight && !faceRight)
            {
                ApplyFlip(gameObject);
                isFaceRight = false;
            }
            else if (!isFaceRight && faceRight)
            {
                ResetFlip(gameObject);
                isFaceRight = true;
            }
        }

        void ApplyFlip(GameObject go)
        {
            Vector3 v = go.transform.localScale;
            // Using the absolute value keeps the scale's magnitude and makes repeated flips
            // harmless: 1.2 and -1.2 both become -1.2.
            v.x = -1f * Mathf.Abs(v.x);
            go.transform.localScale = v;
        }

        void ResetFlip(GameObject go)
        {
            Vector3 v = go.transform.localScale;
            v.x = Mathf.Abs(v.x);
            go.transform.localScale = v;
        }

        public void OnBattleEvent(string code, object param1, object param2)
        {
            TroopUnit u = param1 as TroopUnit;
            // param1 must be a TroopUnit. Any other type turns into null through the 'as' cast and
            // fails this assertion.
            Utils.AssertNotNull(new object[] { u });
            switch (code)
            {
                case "Move":
                    {
                        OnMove(u);
                        break;
                    }
                case "StateChange":
                    {
                        break;
                    }
                // Any code other than "Move" or "StateChange" throws, so this handler accepts only
                // those two signals.
                default:
                    throw new Exception();
            }
        }

        private void OnMove(TroopUnit u)
        {
            SyncSpaceInfo(u);
        }

        private void OnCasting(TroopUnit u)
        {
            Go.killAllTweensWithTarget(gameObject.transform);
        }

        private void OnPerforming(TroopUnit u)
        {
            Go.killAllTweensWithTarget(gameObject.transform);
        }

        private void OnInterrupted(TroopUnit u)
        {
            Go.killAllTweensWithTarget(gameObject.transform);
        }

        private void OnDie(TroopUnit u)
        {
            StopAll();
            // Rotates to 90 or -90 degrees about Y, depending on the facing. The true flag makes
            // the angles relative to the current rotation.
            GoTween tween = Go.to(this.gameObject.transform, 0.8f, new GoTweenConfig().eulerAngles(new Vector3(0, isFaceRight? 90: -90, 0), true));
            tween.play();
            SpriteRenderer renderer = gameObject.GetComponent<SpriteRenderer>();
            if (null != renderer)
            {
                // Fades only the alpha to 0 through the material's _Color property, with RGB set
                // to white.
                GoTween gradienTween = Go.to(renderer.material, 0.8f, new GoTweenConfig().materialColor(new Color(1, 1, 1, 0), "_Color"));
                gradienTween.play();
            }
        }
    }
}
