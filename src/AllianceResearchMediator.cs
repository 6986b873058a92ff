/// <summary>
/// Show/hide mediator for the alliance research view, with no behaviour of its own.
/// </summary>
public class AllianceResearchMediator : ShowHideMediator<AllianceResearchView>
{
    public AllianceResearchMediator() { }
}
