/*
 * Locks one product during a purchase. Idle moves to WaitPayResult on RequestPay, to WaitServer on
 * PayFinish, and back to Idle on ServerResult or PayCancelOrFail, each step asserting the expected
 * prior state. Update returns a waiting machine to Idle once its timeout passes. IsLocked and
 * IsInvalid both key on Idle, so an idle machine is unlocked and removable.
 */
using UnityEngine;

public class PaymentStateMachine {

    string mProductId;
    ulong mTime;
    PaymentState mState;

    public enum PaymentState
    {
        Idle,
        WaitPayResult,
        WaitServer,
    }

    /// <summary>
    /// Timeouts in milliseconds; these defaults hold until InitParam replaces them.
    /// </summary>
    static ulong WaitPayResultTimeOut = 5 * 1000;
    static ulong WaitServerTimeOut = 10 * 1000;
    

    /// <summary>
    /// Each assignment stamps mTime with server time in milliseconds, which Update measures from,
    /// and posts PaymentLockState.
    /// </summary>
    PaymentState State {
        get
        {
            return mState;
        }
        set
        {
            mState = value;
            mTime = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;
            App.EventMgr.Post(EventId.PaymentLockState, null);
        }
    }

    public PaymentStateMachine(string productId)
    {
        mProductId = productId;
    }

    public void Reset()
    {
        // Writes the fields directly, so no timestamp is taken and no event is posted.
        mState = PaymentState.Idle;
        mTime = 0;
    }
    public static void InitParam()
    {      
        // The parameters are in seconds and are scaled to milliseconds; a failed TryParse stores
        // 0, which gives a 0 ms timeout.
        ulong.TryParse(GDSKit.parameter.GetInstance("PaymentHJTimeOut").parameter_value, out WaitPayResultTimeOut);
        ulong.TryParse(GDSKit.parameter.GetInstance("PaymentServerTimeOut").parameter_value, out WaitServerTimeOut);
        WaitPayResultTimeOut *= 1000;
        WaitServerTimeOut *= 1000;
    }
    public void RequestPay()
    {
        Utils.Assert(State == PaymentState.Idle, "PaymentStateMachine requestPay when " + State.ToString());
        State = PaymentState.WaitPayResult;
    }

    public void PayFinish()
    {
        Utils.Assert(State == PaymentState.WaitPayResult, "PaymentStateMachine pay finish when " + State.ToString());
        State = PaymentState.WaitServer;
    }

    public void PayCancelOrFail()
    {
        Utils.Assert(State == PaymentState.WaitPayResult, "PaymentStateMachine pay cancel when " + State.ToString());
        State = PaymentState.Idle;
    }

    public void ServerResult()
    {
        Utils.Assert(State == PaymentState.WaitServer, "PaymentStateMachine server result when " + State.ToString());
        State = PaymentState.Idle;
    }

    public void Update()
    {
        // Example: WaitServer entered at 1,000,000 ms with a 10,000 ms timeout returns to Idle on
        // the first Update after 1,010,000 ms.
        float timeElapsed = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS- mTime;
        switch (State)
        {
            case PaymentState.WaitPayResult:
                if (timeElapsed > WaitPayResultTimeOut)
                {
                    State = PaymentState.Idle;
                }
                break;
            case PaymentState.WaitServer:
                if (timeElapsed > WaitServerTimeOut)
                {
                    State = PaymentState.Idle;
                }
                break;
            default:
                break;
        }
    }

    public bool IsLocked()
    {
        return State != PaymentState.Idle;
    }

    public bool IsInvalid()
    {
        return State == PaymentState.Idle;
    }

}
