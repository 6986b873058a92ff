/*
 * Renders one troop unit as a sprite actor and keeps its position, facing, flip, tilt and animator
 * state in step with the unit's battle signals. OnBattleEvent either applies Move, Rotate,
 * StateChange and Timeout at once, or, while the battle view is detached, only records them in a
 * signal keeper. FlushBatching later replays those records through the aspect smoother and then
 * syncs position and animation from elapsed time. Facing comes from a fixed, smoothed or raw angle
 * and is bucketed into eight orientations that pick an animation suffix. Mirrored orientations
 * reuse a suffix by flipping the role's x scale. The hit, death and optional cavalry dust agents
 * receive every signal in both modes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace V2 {

    public class TroopActorV2 : MonoBehaviour, IBattleSignalHandler {

        public int actorId;
        public Animator animator;
        public string animatorName;
        public SyntheticAnimator syntheticAnimator;
        public SpriteRenderer[] bodyRenders;

        /// <summary>
        /// Holds π/8, half of one 45° sector. Sector bounds therefore fall on odd multiples of it
        /// and sector centres on even multiples.
        /// </summary>
        private const float QUARTER_PI = Mathf.PI * 0.125f;
        private const int ANIM_LAYER_IDX = 0;
        /// <summary>
        /// Sets both the smoother's ring-buffer length and the cap on moves queued while batching.
        /// </summary>
        private const int SMOOTH_WINDOW_SIZE = 20;
        
        private bool isFlip;
        private Orientation orient;
        private float aspect2d;
        private float rotateZ;
        private Vector3 standardRotate;
        /// <summary>
        /// Collects what batched signals imply: the last Rotate's time and position, the last
        /// StateChange time, and recent positions. A zero timestamp means no such signal has
        /// arrived since the last Clear.
        /// </summary>
        private class TroopActorSignalKeeper {
            public ulong lastRotateTimestamp;
            public SpaceInfo lastRotatePositionSnapshot;
            public ulong lastStateTimestamp;
            /// <summary>
            /// Holds absolute positions packed into Offset values, not deltas; AddTrackPos turns
            /// them into deltas when they are replayed.
            /// </summary>
            public Queue<SpaceInfo.Offset> movementStack = new Queue<SpaceInfo.Offset>();

            public void Clear() {
                movementStack.Clear();
                lastRotateTimestamp = 0;
                lastRotatePositionSnapshot = null;
                lastStateTimestamp = 0;
            }
        }
        private TroopActorSignalKeeper signalKeeper = new TroopActorSignalKeeper();

        public delegate Vector3 PositionTransform(float x, float y, float z);
        public delegate float AspectTranform(float x, float y, float angle);
        public PositionTransform positionTransform;
        public AspectTranform aspectTransform;

        /// <summary>
        /// Derives a heading from the sum of the last SMOOTH_WINDOW_SIZE position deltas, so a
        /// single jittery step barely turns the troop. The sum is kept incrementally: each new
        /// delta is added, and the delta it overwrites in the ring buffer is subtracted.
        /// </summary>
        private class AspectSmoother {
            private float lastX;
            private float lastY;
            private SpaceInfo averageTrend = new SpaceInfo(0f, 0f);
            private SpaceInfo.Offset[] offsets = new SpaceInfo.Offset[SMOOTH_WINDOW_SIZE];
            private int curIndex = -1;
            public AspectSmoother(SpaceInfo initialPos) {
                Reset(initialPos);
            }
            /// <summary>
            /// Zeroes the window and the running sum and adopts the given position and angle. The
            /// next delta is then measured from si, and the heading stays si.angle until a move
            /// arrives.
            /// </summary>
            public void Reset(SpaceInfo si) {
                curIndex = -1;
                for (int i = 0; i < offsets.Length; ++i) {
                    offsets[i].x = 0f;
                    offsets[i].y = 0f;
                }
                lastX = si.x;
                lastY = si.y;
                averageTrend.Reset();
                averageTrend.angle = si.angle;
            }

            /// <summary>
            /// With a window of 20, the 21st call wraps to slot 0 and removes the first delta from
            /// the sum. After moves of (1,0) and then (0,1) from a fresh Reset, the sum is (1,1),
            /// and the angle is taken from that summed displacement.
            /// </summary>
            public void AddTrackPos(float x, float y) {
                SpaceInfo.Offset newOffset = new SpaceInfo.Offset(x - lastX, y - lastY);

                curIndex = (curIndex + 1) % SMOOTH_WINDOW_SIZE;

                float xToOutbound = (curIndex >= 0 ? offsets[curIndex].x : 0);
                float yToOutbound = (curIndex >= 0 ? offsets[curIndex].y : 0);
                offsets[curIndex] = newOffset;
                lastX = x;
                lastY = y;

                averageTrend.x -= xToOutbound;
                averageTrend.y -= yToOutbound;
                averageTrend.x += newOffset.x;
                averageTrend.y += newOffset.y;
                averageTrend.angle = SpaceInfo.AngleFromOffset(averageTrend.x, averageTrend.y);
            }

            public float GetCurrentAngle() {
                return averageTrend.angle;
            }
        }
        private AspectSmoother aspectSmoother;

        public enum Orientation {
            NORTH = 0/* Vector2.up */,
            NORTHWEST,
            WEST,
            SOUTHWEST,
            SOUTH/* Vector2.down */,
            SOUTHEAST,
            EAST/* Vector2.right */,
            NORTHEAST,
        }
        /// <summary>
        /// Indexed by Orientation. The entries after SOUTH repeat the suffixes of their west-side
        /// counterparts, because NeedFlip mirrors those orientations instead of giving them their
        /// own clips.
        /// </summary>
        private static string[] animSuffixes = new string[] {
            "d"/* NORTH */,
            "ld"/* NORTHWEST */,
            "l"/* WEST */,
            "lt"/* SOUTHWEST */,
            "t"/* SOUTH */,
            "lt"/* SOUTHEAST */,
            "l"/* EAST */,
            "ld"/* NORTHEAST */,
        };

        public GameObject effectRoot;

        private float alpha = 1f;

        private GameObject role;
        
        /// <summary>
        /// Indexed by TroopUnit.State, each entry holds the animation category, the base speed, and
        /// whether a fresh start picks a random normalized time.
        /// </summary>
        private static Tupple<string, float, bool>[] animStateCfgs = new Tupple<string, float, bool>[] {
            new Tupple<string, float, bool>("casual", 1.0f, true) /* TroopUnit.State.Ready */,
            new Tupple<string, float, bool>("dead", 1.0f, false) /* TroopUnit.State.Dead */,
            new Tupple<string, float, bool>("running", 1.0f, true) /* TroopUnit.State.Moving */,
            new Tupple<string, float, bool>("running", 1.4f, true) /* TroopUnit.State.Speedup */,
            new Tupple<string, float, bool>("casual", 1.0f, true) /* TroopUnit.State.Victory */,
            new Tupple<string, float, bool>("attack", 1.0f, false) /* TroopUnit.State.Performing */,
            new Tupple<string, float, bool>("cheer", 1.0f, false) /* TroopUnit.State.Cheering */
        };//State的数量需和TroopUnit.State的定义相同

        /// <summary>
        /// Lazily filled cache of "category_suffix" names per state and orientation, so each string
        /// is built only once per pair. It is static and shared by every actor.
        /// </summary>
        private static string[,] animNameLookupMap = new string[7,8];//State的数量需和TroopUnit.State的定义相同,Orientation定义相同

        /// <summary>
        /// While BattleView.Current is detached, signals are only recorded and are applied later by
        /// FlushBatching.
        /// </summary>
        public bool IsBatching {
            get { return BattleView.Current.IsDetached; }
        }

        public void OnBattleEvent(string signalCode, object param1, object param2) {
            if (IsBatching) {
                OnBattleEventBatching(signalCode, param1, param2);
            }
            else {
                OnBattleEventOneShot(signalCode, param1, param2);
                }
        }
        #region 事件处理（立即模式）
        /// <summary>
        /// Applies the signal immediately, then forwards it to each effect agent that exists; the
        /// dust agent exists only for cavalry prefabs.
        /// </summary>
        private void OnBattleEventOneShot(string signalCode, object param1, object param2) {
            TroopUnit u = param1 as TroopUnit;
            if ("Move" == signalCode) {
                OnMove(u);
            } else if ("Rotate" == signalCode) {
                OnRotate(u);
            } else if ("StateChange" == signalCode) {
                OnStateChanged(u);
            } else if ("Timeout" == signalCode) {
                OnTimeout();
            }
            if (null != onHitAgent) {
                onHitAgent.OnBattleEvent(signalCode, param1, param2);
            }
            if (null != dieAgent) {
                dieAgent.OnBattleEvent(signalCode, param1, param2);
            }
            if (null != dustAgent) {
                dustAgent.OnBattleEvent(signalCode, param1, param2);
            }
        }
                #endregion
                #region 事件处理（缓冲模式）
        /// <summary>
        /// Records signals without touching the transform or the animator. A Rotate discards queued
        /// moves, because FlushBatching resets the smoother to the rotate snapshot anyway. Only the
        /// latest Rotate and StateChange times are kept.
        /// </summary>
        private void OnBattleEventBatching(string signalCode, object param1, object param2) {
            TroopUnit u = param1 as TroopUnit;
            Utils.AssertNotNull(u);
            if ("Move" == signalCode) {
                SpaceInfo.Offset offset = new SpaceInfo.Offset(u.position.x, u.position.y);
                signalKeeper.movementStack.Enqueue(offset);
                // At most 20 positions are kept, which is exactly what the smoother window can
                // hold.
                while (signalKeeper.movementStack.Count > SMOOTH_WINDOW_SIZE) {//如果更新过慢，不需要缓存那么多
                    signalKeeper.movementStack.Dequeue();
                }
            } else if ("Rotate" == signalCode) {
                signalKeeper.lastRotateTimestamp = BattleView.Current.CurrentEngineTimeMS;
                signalKeeper.lastRotatePositionSnapshot = u.position.Clone();
                signalKeeper.movementStack.Clear();
            } else if ("StateChange" == signalCode) {
                signalKeeper.lastStateTimestamp = BattleView.Current.CurrentEngineTimeMS;
            } 

            if (null != onHitAgent) {
                onHitAgent.OnBattleEvent(signalCode, param1, param2);
            }
            if (null != dieAgent) {
                dieAgent.OnBattleEvent(signalCode, param1, param2);
            }
            if (null != dustAgent) {
                dustAgent.OnBattleEvent(signalCode, param1, param2);
            }
        }
        /// <summary>
        /// Replays one detached interval in a fixed order: rotate reset, queued moves, position and
        /// orientation sync, animation with elapsed time, then the keeper is cleared. Resetting
        /// after the moves would discard them, and clearing before SyncAnimBatching would lose the
        /// state timestamp.
        /// </summary>
        public void FlushBatching() {
            ulong currentTimestamp = BattleView.Current.LastUpdateServerTimeMS;
            // The unit is held only weakly. If it has been collected, nothing is replayed and the
            // keeper keeps its records.
            TroopUnit u = troopUnitRef.Target as TroopUnit;

            if (null == u) {
                return; 
            }

            //直接设置状态为旋转后的状态，并强行清空平滑轨迹记录的偏移
            if (signalKeeper.lastRotateTimestamp > 0) {
                aspectSmoother.Reset(signalKeeper.lastRotatePositionSnapshot);
            }

            //模拟存储的轨迹
            if (signalKeeper.movementStack.Count > 0) {
                while (signalKeeper.movementStack.Count > 0) {
                    SpaceInfo.Offset off = signalKeeper.movementStack.Dequeue();
                    aspectSmoother.AddTrackPos(off.x, off.y);
                }
            }

            //更新到最新的状态
            SyncSpaceInfo(u);

            //更新动画
            //此时的视角应该是最新动画的起始点往后的偏移（比如走了2秒的路，和走了0.05秒的路，在动画上是不一样的）
            ulong elapsedTime = 0;
            if (signalKeeper.lastStateTimestamp > 0) {
                elapsedTime = currentTimestamp - signalKeeper.lastStateTimestamp;
            }
            else {
                // Without a StateChange in this interval, 10,000 ms is used as the offset into the
                // current clip.
                elapsedTime = 10 * 1000;
            }
            SyncAnimBatching(u, elapsedTime);

            signalKeeper.Clear();

            //需要尽快执行，防止当帧立即显示
            if (u.IsDead) {
                gameObject.SetActive(false);
            }

            if (null != onHitAgent) {
                onHitAgent.FlushBatching();
            }
            if (null != dieAgent) {
                dieAgent.FlushBatching();
            }
            if (null != dustAgent) {
                dustAgent.FlushBatching();
            }
        }
        #endregion
        public float Aspect2d { get { return aspect2d; } }

        public GameObject Role {
            get { return role; }
            set { role = value; }
        }
        
        /// <summary>
        /// Builds the container from its prefab, adds this component, and mounts a fresh role
        /// instance under role_root. The role's TroopActorRoleInfo is only a carrier for the
        /// animator and body renderers, and it is destroyed once they are copied. The container
        /// takes the prefab's name, which drops Unity's "(Clone)" suffix.
        /// </summary>
        public static TroopActorV2 CreateTroopActor(GameObject containerPrefab, GameObject rolePrefab) {
            TroopActorV2 container = Instantiate<GameObject>(containerPrefab).AddComponent<TroopActorV2>();
            GameObject roleRoot = Utils.FindChild(container.gameObject, "role_root");
            container.effectRoot = Utils.FindChild(container.gameObject, "effect_root");
            GameObject role = Instantiate<GameObject>(rolePrefab);
            TroopActorRoleInfo info = role.GetComponent<TroopActorRoleInfo>();
            container.role = role;
            container.animator = info.animator;
            container.animatorName = info.animator.name;
            container.bodyRenders = info.bodyRenders;
            Object.Destroy(info);
            Utils.AddChildAndReset(roleRoot, container.role);

            container.name = containerPrefab.name;
            return container;
        }

        /// <summary>
        /// Multiplies each body renderer's existing alpha by the new value rather than assigning
        /// it, so every write fades further from the renderer's current alpha. Once the value drops
        /// below 0.1, one DestroySelf is scheduled; willBeDestroyed stops later writes and later
        /// renderers from scheduling another.
        /// </summary>
        public float Alpha {
            get {
                return alpha;
            }
            set {
                alpha = value;
                foreach (SpriteRenderer rdr in bodyRenders) {
                    Color c = rdr.color;
                    c.a *= alpha;
                    rdr.color = c;
                    if (!willBeDestroyed && alpha < 0.1f) {
                        willBeDestroyed = true;
                        App.TaskMgr.Exec(DestroySelf());
                    }
                }
            }
        }

        private bool willBeDestroyed = false;
        /// <summary>
        /// Yields once, then asks the current battle view's actor manager to destroy this actor. It
        /// does nothing if no battle view remains.
        /// </summary>
        private IEnumerator DestroySelf() {
            yield return 1;
            if (null != BattleView.Current) {
                BattleView.Current.ActorMgr.DestroyBattleActor(this);
            }
        }

        //---------------------------------------------------------
        // 现实actor的基础接口
        //---------------------------------------------------------

        System.WeakReference troopUnitRef;
        GameObject root;
        TroopOnHitEffectAgent onHitAgent;
        TroopDieEffectAgent dieAgent;
        CavalryEffectAgent dustAgent;
        /// <summary>
        /// Must run after CreateTroopActor has set role and effectRoot. It reads the role's base
        /// rotation, seeds the smoother from the unit's position, and places and animates the actor
        /// once. Every direct child of the role is expected to carry a SpriteRenderer.
        /// </summary>
        public void Init(TroopUnit u, BattleView bv, float HUE) {
            troopUnitRef = new System.WeakReference(u);

            actorId = u.Id;

            root = bv.BattleActorRoot;

            positionTransform = bv.LogicPos2ActorPos;
            aspectTransform = bv.LogicAspect2ActorAspectOptimized;
            // Captured before any tilt is applied; SyncSpaceInfo adds rotateZ to this z on every
            // update.
            standardRotate = role.transform.localEulerAngles;
            aspectSmoother = new AspectSmoother(u.position);
            SyncSpaceInfo(u);
            SyncAnim(u);

            int childNum = role.transform.childCount;
            for (int i = 0; i < childNum; ++i) {
                GameObject child = role.transform.GetChild(i).gameObject;
                SpriteRenderer r = child.GetComponent<SpriteRenderer>();
                // HUE goes into the green channel, while red and blue are fixed.
                r.color = new Color(0xF2/255f, HUE/255f, 0.8988235f);//正常样式
                if (!u.BaseData.is_commander && child.name.StartsWith("cloak")) {//披风仅将领攻击时才显示
                    child.layer = 0;
                }

            }

            onHitAgent = new TroopOnHitEffectAgent();
            onHitAgent.Init(effectRoot);
            GameObject ghost = Utils.FindChild(effectRoot, "on_hit");
            // Aligns the on_hit effect with the battle's actor rotation stub.
            ghost.transform.rotation = bv.BattleActorRotateStub.transform.rotation;
            dieAgent = new TroopDieEffectAgent();
            dieAgent.Init(effectRoot);
            if (u.BaseData.prefab_name.StartsWith("cavalry")) {
                dustAgent = new CavalryEffectAgent(this);
                dustAgent.Init(effectRoot);
            }
        }

        /// <summary>
        /// After this, no signal or sync may reach the actor, since those paths dereference the
        /// fields cleared here.
        /// </summary>
        public  void CleanUp() {
            aspectSmoother = null;
                onHitAgent = null;
                dieAgent = null;
                dustAgent = null;
                positionTransform = null;
                aspectTransform = null;
        }

        //---------------------------------------------------------
        // 响应TroopUnit的Attr更新
        //---------------------------------------------------------
        bool NeedFlip(SpaceInfo si) {
            // Flips SOUTHEAST, EAST and NORTHEAST, the values above SOUTH, and ignores si. These
            // orientations reuse the west-side suffixes in animSuffixes.
            return orient > Orientation.SOUTH;
        }

        /// <summary>
        /// Orientation must be computed first, because both the flip decision and rotateZ come from
        /// it. The z returned by positionTransform is replaced by a fixed local depth of -0.01.
        /// </summary>
        void SyncSpaceInfo(TroopUnit u) {
            SyncOrientation(u);

            Transform t = gameObject.transform;
            Vector3 rolePosition = positionTransform(u.position.x, u.position.y, 0);
            rolePosition.z = -0.01f;
            t.localPosition = rolePosition;

            // The flip is applied only when it changes. ApplyFlip and ResetFlip set just the sign
            // of x through Abs, so the scale magnitude is kept.
            if (isFlip && false == NeedFlip(u.position)) {
                isFlip = false;
                ResetFlip(role);
            }
            if (false == isFlip && NeedFlip(u.position)) {
                isFlip = true;
                ApplyFlip(role);
            }

            // Both terms are Euler degrees. The rotation is rewritten, keeping the base x and y,
            // only when z differs by more than 0.0001.
            float targetZRadian = standardRotate.z + rotateZ;
            float znow = role.transform.localRotation.eulerAngles.z;
            if (Math.Abs(targetZRadian - znow) > 0.0001f) {
                role.transform.localRotation = Quaternion.Euler(standardRotate.x, standardRotate.y, standardRotate.z + rotateZ);
            }
        
        }

        /// <summary>
        /// Chooses the angle source using two BattleUtil switches. A unit's fixed representation
        /// angle wins if that switch is on and the unit has one; next comes the smoothed heading,
        /// and otherwise the raw position angle. aspectTransform then maps the chosen angle to a
        /// screen angle.
        /// </summary>
        void SyncOrientation(TroopUnit u) {
            SpaceInfo si = u.position;

            if (BattleUtil.trigger_UseFixedTroopUnitAngle &&(u.FixedAngleOfRepresentation(out aspect2d)/*如果有*/)) {
                aspect2d = aspectTransform(si.x, si.y, aspect2d);
            }
            else if (BattleUtil.trigger_UseAspectSmoother) {
                aspect2d = aspectTransform(si.x, si.y, aspectSmoother.GetCurrentAngle());
            }
            else {
                aspect2d = aspectTransform(si.x, si.y, si.angle);
            }

            float newRotateNew;
            // Each branch covers a π/4 sector centred on an even multiple of π/8 and keeps only
            // the residual from that centre as tilt. For aspect2d = 0.5 the first branch matches
            // (0.393 to 1.178), giving 0.5 − 0.785 = −0.285 rad, about −16.4°, with NORTHEAST. A
            // value exactly on a boundary goes to the earlier branch.
            if (aspect2d >= QUARTER_PI && aspect2d <= 3.0f * QUARTER_PI) {
                newRotateNew = aspect2d - 2.0f * QUARTER_PI;
                orient = Orientation.NORTHEAST;
            }
            else if (aspect2d >= 3.0f * QUARTER_PI && aspect2d <= 5.0f * QUARTER_PI) {
                newRotateNew = aspect2d - 4.0f * QUARTER_PI;
                orient = Orientation.NORTH/* Vector2.up */;
            }
            else if (aspect2d >= 5.0f * QUARTER_PI && aspect2d <= 7.0f * QUARTER_PI) {
                newRotateNew = aspect2d - 6.0f * QUARTER_PI;
                orient = Orientation.NORTHWEST;
            }
            else if (aspect2d >= 7.0f * QUARTER_PI && aspect2d <= 9.0f * QUARTER_PI) {
                newRotateNew = aspect2d - 8.0f * QUARTER_PI;
                orient = Orientation.WEST;
            }
            else if (aspect2d >= 9.0f * QUARTER_PI && aspect2d <= 11.0f * QUARTER_PI) {
                newRotateNew = aspect2d - 10.0f * QUARTER_PI;
                orient = Orientation.SOUTHWEST;
            }
            else if (aspect2d >= 11.0f * QUARTER_PI && aspect2d <= 13.0f * QUARTER_PI) {
                newRotateNew = aspect2d - 12.0f * QUARTER_PI;
                orient = Orientation.SOUTH/* Vector2.down */;
            }
            else if (aspect2d >= 13.0f * QUARTER_PI && aspect2d <= 15.0f * QUARTER_PI) {
                newRotateNew = aspect2d - 14.0f * QUARTER_PI;
                orient = Orientation.SOUTHEAST;
            }
            else {
                // Angles below π/8, angles above 15π/8, and any value no branch matched become
                // EAST, and the whole angle is used as tilt.
                newRotateNew = aspect2d;
                orient = Orientation.EAST;
            }
            rotateZ = newRotateNew * Mathf.Rad2Deg;
        }

        void ApplyFlip(GameObject go) {
            Vector3 scale = go.transform.localScale;
            scale.x = -1f * Mathf.Abs(scale.x);
            go.transform.localScale = scale;
        }

        void ResetFlip(GameObject go) {
            Vector3 scale = go.transform.localScale;
            scale.x = Mathf.Abs(scale.x);
            go.transform.localScale = scale;
        }

        /// <summary>
        /// Returns the cached name for the unit's state and the current orientation, building
        /// "category_suffix" on first use. For example, Moving while facing WEST gives "running_l",
        /// and facing EAST also gives "running_l", with the flip doing the mirroring.
        /// </summary>
        string AnimName(TroopUnit u, string categoryName) {
            int orientInt = (int)orient;
            string name = animNameLookupMap[(int)u._State, orientInt];
            if (string.IsNullOrEmpty(name)) {
                name =  categoryName + "_" + animSuffixes[orientInt];
                animNameLookupMap[(int)u._State, orientInt] = name;
            }
            return name;
        }
        
        /// <summary>
        /// Does nothing if the target state is already playing. A switch within the same category,
        /// which means only the facing changed, keeps the current normalized time. A random-start
        /// category begins at a random phase, and any other starts at 0. Running speed scales by
        /// SpeedPercent, and attack speed by the inverse of atk_speed: atk_speed 2 gives 0.5.
        /// </summary>
        public void SyncAnim(TroopUnit u) {
            int stateInt = (int)u._State;
            Tupple<string, float, bool> data = animStateCfgs[stateInt];
            string category = data.Item1;
            string name = AnimName(u, category);
            if (string.IsNullOrEmpty(name)) {
                name = category + "_" + animSuffixes[(int)orient];
                animNameLookupMap[stateInt, (int)orient] = name;
            }
            float speed = data.Item2;

            if (!IsCurrentAnimation(name)) {

                if (IsSameCategoryWithCurrentState(category)) {
                    PlayAnimation(name, ANIM_LAYER_IDX, normalizedTime);
                }
                else if (data.Item3) {
                    float randTime = UnityEngine.Random.Range(0f, 1f);
                    PlayAnimation(name, ANIM_LAYER_IDX, randTime);
                }
                else {
                    PlayAnimation(name, ANIM_LAYER_IDX, 0);
                }

                if ("running" == category) {
                    animSpeed = speed * u.SpeedPercent;
                }
                else if ("attack" == category) {
                    animSpeed = speed * 1.0f / u.attr.atk_speed;
                }
                else {
                    animSpeed = speed;
                }
                
                return;
            }
        }

        /// <summary>
        /// Makes the same choice as SyncAnim, but moves the start point forward by the elapsed
        /// milliseconds, so a clip resumed after a detached interval is where it would have been.
        /// The clip length is looked up under the prefab-prefixed clip name and converted to ms.
        /// </summary>
        public void SyncAnimBatching(TroopUnit u, ulong elapsedTime) {
            Tupple<string, float, bool> stateData = animStateCfgs[(int)u._State];
            string category = stateData.Item1;
            string name = AnimName(u, category);

            float speed = stateData.Item2;

            string clipName = u.BaseData.prefab_name + "_" + name;
            ulong clipLength = (ulong)(AnimDuration(clipName) * 1000);

            if (!IsCurrentAnimation(name)) {

                if (IsSameCategoryWithCurrentState(category)) {
                    // For example, normalized 0.5 of a 1000 ms clip plus 1200 ms elapsed gives
                    // (500 + 1200) % 1000 / 1000 = 0.7.
                    double normalized = (ulong)(normalizedTime * clipLength + elapsedTime) % clipLength / (double)clipLength;
                    PlayAnimation(name, ANIM_LAYER_IDX, (float)normalized);
                }
                else if (stateData.Item3) {
                    float randTime = UnityEngine.Random.Range(0f, 1f);
                    PlayAnimation(name, ANIM_LAYER_IDX, randTime);
                }
                else {
                    // The elapsed time wraps modulo the clip length: 2500 ms on a 1000 ms clip
                    // gives 0.5.
                    double normalized = (ulong)elapsedTime % clipLength / (double)clipLength;
                    PlayAnimation(name, ANIM_LAYER_IDX, (float)normalized);
                }

                if ("running" == category) {
                    animSpeed = speed * u.SpeedPercent;
                }
                else if ("attack" == category) {
                    animSpeed = speed * 1.0f / u.attr.atk_speed;
                }
                else {
                    animSpeed = speed;
                }

                return;
            }
        }

        //-----------------------------------
        // 动画播放细节
        //-----------------------------------

        bool IsSameCategoryWithCurrentState(string categoryName) {
            // True when the playing state is this category with any of the direction suffixes.
            foreach (string sfx in animSuffixes) {
                string name = categoryName + "_" + sfx;
                AnimatorStateInfo curstate = animator.GetCurrentAnimatorStateInfo(ANIM_LAYER_IDX);
                if (curstate.IsName(name)) {
                    return true;
                }
            }
            return false;
        }

        bool IsCurrentAnimation(string animName) {
            return animator.GetCurrentAnimatorStateInfo(ANIM_LAYER_IDX).IsName(animName);
        }

        /// <summary>
        /// Unity's normalizedTime for the playing state; its integer part counts completed loops.
        /// </summary>
        float normalizedTime {
            get {
                return animator.GetCurrentAnimatorStateInfo(ANIM_LAYER_IDX).normalizedTime;
            }
        }

        void PlayAnimation(string animName, int layerIndex, float normalizedTime) {
            animator.Play(animName, layerIndex, normalizedTime);
        }

        /// <summary>
        /// Animator.speed applies to the whole Animator, so it affects every layer, not only
        /// ANIM_LAYER_IDX.
        /// </summary>
        float animSpeed {
            get {
                return animator.speed;
            }
            set {
                animator.speed = value;
            }
        }

        /// <summary>
        /// Returns the clip length in seconds, which callers multiply by 1000.
        /// </summary>
        float AnimDuration(string clipName) {
            AnimationClip clip = Utils.GetAnimationClip(animator, clipName);
            return clip.length;
        }

        void OnMove(TroopUnit u) {
            // The smoother is fed before syncing, so the new heading already includes this step.
            aspectSmoother.AddTrackPos(u.position.x, u.position.y);
            SyncSpaceInfo(u);
            SyncAnim(u);
        }

        void OnRotate(TroopUnit u) {
            // The smoother restarts from the unit's current angle, so an explicit rotation shows
            // at once instead of being averaged with earlier moves.
            aspectSmoother.Reset(u.position);
            SyncSpaceInfo(u);
            SyncAnim(u);
        }

        /// <summary>
        /// On death, this starts the corpse fade and sets a random orientation and a tilt within
        /// ±π/8 (±22.5°); the next SyncSpaceInfo overwrites them. On Performing, a melee unit whose
        /// valid target is a wall makes the wall actor play its melee hit at ai.Melee. SyncAnim
        /// runs last, so it uses the new orientation.
        /// </summary>
        void OnStateChanged(TroopUnit u) {
            if (TroopUnit.State.Dead == u._State) {
                FadeoutCorpse();

                orient = (Orientation)UnityEngine.Random.Range(0, 7);
                rotateZ = UnityEngine.Random.Range(-QUARTER_PI, QUARTER_PI) * Mathf.Rad2Deg;
            } 
            else if(TroopUnit.State.Performing == u._State) {
                if (TroopUnit.IsMelee(u)) {
                    TroopUnitAI ai = u.AI as TroopUnitAI;
                    if (ai.MyTarget != null && ai.MyTarget.IsValid) {
                        if (ai.MyTarget is WallUnit) {
                            WallActorV2 w = BattleView.Current.ActorMgr.wallActor;
                            Utils.AssertNotNull(w);
                            w.OnMeleeHit((WallUnit)ai.MyTarget, ai.Melee);
                        }
                    }
                }
            }
            SyncAnim(u);
        }

        void OnTimeout() {
            // Fades Alpha linearly to 0 with duration 80; the Alpha setter schedules destruction
            // once Alpha drops below 0.1.
            GoTween tween = Go.to(this, 80f, new GoTweenConfig().floatProp("Alpha", 0f).setEaseType(GoEaseType.Linear));
            tween.play();
        }
        private void FadeoutCorpse() {
            // Hides the effects at once, then fades Alpha with a duration of 400, five times
            // OnTimeout's.
            effectRoot.SetActive(false);
            GoTween tween = Go.to(
                this, 400f,
                new GoTweenConfig().floatProp("Alpha", 0f).setEaseType(GoEaseType.Linear));
            tween.play();
        }
    }
}
