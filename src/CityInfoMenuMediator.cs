/// <summary>
/// Closes the city info menu when the scene changes, so a menu of the old scene never stays open.
/// </summary>
public class CityInfoMenuMediator : Mediator<CityInfoMenu>
{
    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.SceneSwitched, OnSceneSwitched);
    }

    void OnSceneSwitched(object param)
    {
        App.GUIMgr.MainChrome.CloseCityInfoView();
    }
}
