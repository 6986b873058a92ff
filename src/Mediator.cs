/*
 * Mediator binds a Module to a view component of type T on the same GameObject and gives
 * subclasses empty lifecycle hooks. ShowHideMediator adds Show and Hide, which toggle the
 * GameObject and fire OnShow or OnHide only on a real change of state.
 */
using UnityEngine;

public class Mediator<T> : Module, IMediator where T : Component {
    T _view;

    public Mediator() {

    }

    public T View { get { return _view; } }

    public override void OnRegister() {
        // View stays null until OnRegister runs, and is null if the GameObject has no T.
        _view = gameObject.GetComponent<T>();
    }

    public virtual void OnOpen(System.Object param) {
        // do nothing here
    }

    public virtual void OnOpened() {
        // do nothing here
    }

    public virtual void OnBeforeRemove()
    {
        // do nothing here
    }
}

public class ShowHideMediator<T> : Mediator<T>, IMediator, IShowHideMediator where T : Component {

    public ShowHideMediator()
        : base()
    {

    }

    public void Show() {
        if (gameObject.activeSelf)
            return;

        Utils.SetActive(gameObject, true);
        OnShow();
    }

    public void Hide() {
        if (!gameObject.activeSelf)
            return;

        Utils.SetActive(gameObject, false);
        OnHide();
    }

    public virtual void OnShow() {
        // do nothing here
    }

    public virtual void OnHide() {
        // do nothing here
    }
}
