/*
 * Unit AI that dispatches on pairs of squad types. Subclasses register one handler per pair of own
 * type and target type in a 3x3 table created by Init, so Init must run before any registration.
 * UpdateTick runs the common step and then the handler for the current target while that target is
 * valid. Setting a target increments the target's attacker count, and releasing a still-valid
 * target decrements it.
 */
namespace V2
{
    public class BaseUnitAI : AI
    {
        protected BaseUnit myUnit;
        protected BaseUnit myTarget;
        public delegate void AIProcedure(Context ctx);
        protected AIProcedure[] handlerCluster;

        public BaseUnitAI(BaseUnit self)
        {
            myUnit = self;
        }

        public BaseUnit MyTarget
        {
            get
            {
                return myTarget;
            }
        }

        public virtual void Init(Context ctx)
        {
            handlerCluster = new AIProcedure[3 * 3];
        }

        public virtual void Destroy()
        {
            handlerCluster = null;
        }

        /// <summary>
        /// Releases the claim on the target's attacker count but leaves myTarget set.
        /// </summary>
        public void CleanUp()
        {
            if (myTarget != null && myTarget.IsValid)
                myTarget.DecAttackerCount();
        }

        protected virtual void DoUpdateCommon(AIHost host, Context ctx)
        {
        }

        public void UpdateTick(AIHost host, Context ctx)
        {
            DoUpdateCommon(host, ctx);
            if (myTarget != null && myTarget.IsValid)
            {
                // A pair with no registered handler leaves its slot null, so Invoke throws a
                // NullReferenceException.
                GetHandler(myUnit.SquadRef.ST, myTarget.SquadRef.ST).Invoke(ctx);
            }
        }

        protected virtual void SetTargetUnit(BaseUnit target, Context ctx)
        {
            Utils.AssertNotNull(target);
            ClearTargetUnit();
            myTarget = target;
            myTarget.IncAttackerCount();
        }

        protected virtual void ClearTargetUnit()
        {
            if (myTarget != null && myTarget.IsValid)
                myTarget.DecAttackerCount();
            myTarget = null;
        }

        protected void RegisterHandler(SquadType myTp, SquadType targetTp, AIProcedure proc)
        {
            // The index is row-major: own type * 3 + target type, which requires type values from
            // 0 to 2. Types 1 and 2 give slot 5.
            var idx = ((int)myTp) * 3 + (int)targetTp;
            handlerCluster[idx] = proc;
        }

        protected AIProcedure GetHandler(SquadType myTp, SquadType targetTp)
        {
            var idx = ((int)myTp) * 3 + (int)targetTp;
            return handlerCluster[idx];
        }
    }
}
