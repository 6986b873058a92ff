/// <summary>
/// A mediator attached to a view object. GUIMgr and Game call OnRegister, then OnOpen with the open
/// parameter, OnOpened once the opening animation is over, and OnBeforeRemove then OnRemove on
/// close.
/// </summary>
public interface IMediator
{
    void OnRegister();
    void OnOpen(System.Object param);
    void OnOpened();
    void OnBeforeRemove();
    void OnRemove();
}

/// <summary>
/// A mediator whose view can be hidden and shown again without being rebuilt.
/// </summary>
public interface IShowHideMediator : IMediator
{
    void Show();
    void Hide();
}
