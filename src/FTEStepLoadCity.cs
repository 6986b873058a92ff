using System;
using System.Collections;

/// <summary>
/// Switches to the city scene (keeping the battle objects when needDeposit is set), waits until
/// the city view is up and runs onLoaded.
/// </summary>
public class FTEStepLoadCity : FTEStepBase
{
    bool needDeposit;
    Action onLoaded;

    public FTEStepLoadCity(bool needDeposit, Action onLoaded = null)
    {
        this.needDeposit = needDeposit;
        this.onLoaded = onLoaded;
    }

    public override IEnumerator Exec()
    {
        if (!App.SceneMgr.IsInCityScene)
        {
            IEnumerator underCover = needDeposit ? new DepositBattleGoTask().Exec() : null;
            GameUtils.SwitchToCityScene(null, null, underCover);
        }

        while (!App.SceneMgr.IsInCityScene || CityView.Current == null)
        {
            yield return null;
        }

        if (onLoaded != null)
        {
            onLoaded();
        }
    }
}
