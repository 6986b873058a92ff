using UnityEngine;
using System;
using proto_structs;
using common;
using GDSKit;

/// <summary>
/// Dialog where the player types a new name. The rename button stays disabled until a server check
/// of the current name reports OK.
/// </summary>
public class PlayerRenameDialog : GUIDialog
{
    public UIInput        inputPlayerName; //The input name field
    public UILabel		  lblPlayerName; //The player name text
    public UILabel 		  lblNoInput; //The no input tip text
    public UILabel 		  lblExplanation; //The tip text of name rules
    public UILabel 		  lblCheckResult; //The tip text of checking result of name
    
    public UISprite 	  sprCost; //Cost sprite of gold
    public UILabel 		  lblCost; //Cost text of gold

    public UISprite 	  sprNotMeet; //The sprite of don't meet the rules
    public UISprite 	  sprMeet; //The sprite of meet the rules
   
    public UIButton        btnRename; // The button for player to rename
    public UILabel         lblRename; // The text of renaming button
    public UILabel         lblReturn; // The text of returning button

    public Color           colCheckOk; // The color of OK
    public Color           colCheckWrong; // The color of wrong
    
    //The max character limit of name
    private int mCharacterLimit = 0;

    //Callback of rename button clicked
    public Action<string> hdlRenameBtnClicked;

    //Show the checking result
    public Action<string> hdlCheckName;

    //Callback of return button clicked
    public Action hdlReturnBtnClicked;

    public void Init()
    {
        Utils.SetActive(lblNoInput.gameObject, true);
        Utils.SetActive(lblCheckResult.gameObject, false);

        Utils.SetActive(lblExplanation.gameObject, true);

        btnRename.isEnabled = false;

        lblNoInput.text = DI18n.T("dialog.rename.inputtip");
        lblNoInput.color = new Color(255 / 255.0f, 248 / 255.0f, 202 / 255.0f, 255 / 255.0f);

        lblExplanation.text = DI18n.T("dialog.rename.rule");

        lblPlayerName.text = string.Empty;

        lblReturn.text = DI18n.T("button.cancel");
        lblRename.text = DI18n.T("button.confirm");

        // The gold cost is only shown when HasRename() is true, which is the same condition the
        // mediator uses to require gold.
        Utils.SetActive(sprCost.gameObject, App.ProxyMgr.PlayerProxy.HasRename());

        lblCost.text = PlayerInfoProxy.ReanmeCostGold.ToString();

        //The init of input
        mCharacterLimit = inputPlayerName.characterLimit;
        //Disable the input's own limit, the length is cut on commit
        inputPlayerName.characterLimit = 0;

        // Clicking the field hides the empty-input tip and any earlier check result, but only once
        // the input is selected.
        UIEventListener.Get(inputPlayerName.gameObject).onClick = OnNameEditClicked;
        inputPlayerName.activeTextColor = new Color(255/255.0f, 248/255.0f, 202/255.0f,255/255.0f);
        inputPlayerName.caretColor = new Color(255/255.0f, 248/255.0f, 202/255.0f, 255/255.0f);
    }

    //Set the checking result of name
    public void SetCheckResult(RpCheckPlayerName checkResult)
    {
        // Shown in reply to a server check. It replaces the rules text with the result and enables
        // renaming only when isOk is true.
        Utils.SetActive(lblCheckResult.gameObject, true);
        Utils.SetActive(lblExplanation.gameObject, false);

        //Result OK
        Utils.SetActive(sprNotMeet.gameObject, !checkResult.isOk);
        Utils.SetActive(sprMeet.gameObject, checkResult.isOk);

        if (checkResult.isOk)
        {
            lblCheckResult.text = DI18n.T("dialog.rename.ok");
            lblCheckResult.color = colCheckOk;

            //Allow to push the button
            btnRename.isEnabled = true;
        }
        else //Result wrong
        {
            // On failure the server's own error message is shown as it is, not a localized key.
            lblCheckResult.text = checkResult.errorMessage;
            lblCheckResult.color = colCheckWrong;

            //Don't allow to push the button
            btnRename.isEnabled = false;
        }
    }

    //Check the player name
    public void CheckPlayerName()
    {
        //Set the button
        btnRename.isEnabled = false;

        //First time
        if (string.IsNullOrEmpty(lblPlayerName.text))
        {
            Utils.SetActive(lblNoInput.gameObject, true);
            Utils.SetActive(lblExplanation.gameObject, true);
        }
        else if (lblPlayerName.text.Length < 3) // charcter count < 3)
        {
            Utils.SetActive(lblCheckResult.gameObject, true);
            Utils.SetActive(lblExplanation.gameObject, false);

            lblCheckResult.text = DI18n.T("dialog.rename.length");
            lblCheckResult.color = colCheckWrong;

            Utils.SetActive(sprNotMeet.gameObject, true);
            Utils.SetActive(sprMeet.gameObject, false);
        }
        else
        {
            Utils.SetActive(lblCheckResult.gameObject, false);
            Utils.SetActive(lblExplanation.gameObject, false);

            //SERVER Check
            if (hdlCheckName != null)
                hdlCheckName(lblPlayerName.text);
        }
    }

    //Callback of reanme button cclicked
    public void OnRenameBtnClicked()
    {
        // The label text is sent, not the input's value, so the name must already have been
        // committed into the label.
        if (hdlRenameBtnClicked != null)
            hdlRenameBtnClicked(lblPlayerName.text); //value
    }

    //Callback of return button clicked
    public void OnReturnBtnClicked()
    {
        if (hdlReturnBtnClicked != null)
            hdlReturnBtnClicked();
    }

    //Callbackd of new name input commit
    public void OnNewNameCommit()
    {
        //Stop input
        inputPlayerName.isSelected = false;

        //Get the final input text
        var finalInput = Utils.FormatInputFinalString(inputPlayerName.value);
        
        //Exclude the kanji by length limit
        finalInput = UIInput.InterceptionByLength(finalInput, mCharacterLimit);

        inputPlayerName.value = finalInput;

        // Every commit starts a new check, so an edit made after an OK result disables the button
        // again.
        CheckPlayerName();
    }

    //Callback of name edit, the tip text must be invisible
    public void OnNameEditClicked(GameObject obj)
    {
        if (inputPlayerName.isSelected)
        {
            Utils.SetActive(lblNoInput.gameObject, false);
            Utils.SetActive(lblCheckResult.gameObject, false);
            Utils.SetActive(lblExplanation.gameObject, true);
        }
    }
}
