/*
 * Top-left icon for the camp war feature, which fades in and out by panel alpha and is deactivated
 * after closing. Its hint marker shows while the mediator has set the flag and the feature's UI is
 * not marked as opened. Clicking opens the camp war dialog with that flag.
 */
using UnityEngine;

public class CampWarMenu : ChromeIconsMenu, ITopLeftIconMenu
{
  public UILabel nameLb;
  public GameObject menuRoot;
  public GUIAnchor anchor;
  public bool hasOpenedUI = false;
  public UpgradeHintFlag updateHintHandle;

  private bool showFlag = false;
  
  public bool isShown
  {
    get
    {
      return gameObject.activeSelf;
    }
  }

  public GameObject go
  {
    get
    {
      return gameObject;
    }
  }

  public override void InitMenu(Chrome chrome)
  {
    base.InitMenu( chrome );
    UIPanel panel = GetComponent<UIPanel>();
    // Starts fully transparent so the first opening fades up from 0.
    panel.alpha = 0;
    openingAnim = new FloatPropertyUpdateAnimation( panel, 0f, 1f, "alpha", openDuration );
    openingAnim.easeType = GoEaseType.Linear;    
    closingAnim = new FloatPropertyUpdateAnimation( panel, 1f, 0, "alpha", closeDuration );
    closingAnim.easeType = GoEaseType.Linear;
    nameLb.text = DI18n.T("button.campwar");
    this.updateHintHandle.hdlActive = () =>
    {
      return this.showFlag && !this.hasOpenedUI;
    };
  }

  public void OnClickCapmWarMenu()
  {
    App.GUIMgr.OpenDialog( GUIDialogId.CampWar, showFlag );
  }

  protected override void OpenAnimComplete()
  {
    base.OpenAnimComplete();
    gameObject.SetActive( true );
  }

  protected override void CloseAnimComplete()
  {
    base.CloseAnimComplete();
    // Deactivating here makes isShown false once the menu has closed.
    gameObject.SetActive( false );
  }
  
  /// <summary>
  /// Relays the call to the main chrome, which lays out all the top-left icon menus again.
  /// </summary>
  public void UpdatePos( bool showAllianceMenu )
  {
    App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
  }

  public void SetFlag( bool isShow )
  {
    this.showFlag = isShow;
  }

}
