/// <summary>
/// Show/hide mediator for the alliance store view, with no behaviour of its own.
/// </summary>
public class AllianceStoreMediator : ShowHideMediator<AllianceStoreView>
{
    public AllianceStoreMediator() { }
}
