/*
 * Shows one tournament as a selectable card with its name, stage and a live countdown. Init clears
 * the click handler and subscribes to heartbeat events, so hdlClick has to be set after Init;
 * Clear drops the handler and unsubscribes. SetData picks the state text, colors, a time prefix
 * and a target timestamp from the stage. Each heartbeat then redraws the countdown through
 * RefreshTimeStr while the timestamp is non-zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class TournamentSlogan : MonoBehaviour, EventKit.IEventListener
{
    private const string I18N_TIME_REMAIN = "common.time_left";
    private const string I18N_TIME_COUNTDOWN = "common.count_down";
    private const string I18N_RUNNING = "dialog.tournament.on";
    private const string I18N_NOT_START = "dialog.tournament.fore";
    private const string I18N_CLOSED = "dialog.tournament.off";

    public System.Action<int> hdlClick;

    public UISprite sprBorder;

    public LoadTexture texIcon;
    public UIButton btnSelf;

    public UILabel lblTitle;
    public UILabel lblState;
    public UILabel lblCooldown;

    public Color timePrefixColor;
    public Color timeColor;

    /// <summary>
    /// Card position passed back through hdlClick; it stays -1 until SetData runs.
    /// </summary>
    private int index = -1;

    /// <summary>
    /// Server-time target of the countdown; zero means no countdown, and OnEvent checks for it to
    /// skip refreshing.
    /// </summary>
    private ulong timestamp;
    private string prefix = string.Empty;

    /// <summary>
    /// Reused across refreshes and emptied after each use, so the next refresh starts blank.
    /// </summary>
    private StringBuilder sb = new StringBuilder();

    public Color colorTexGrey = new Color(151f / 255f, 151f / 255f, 151f / 255f);
    public Color colorSprSelected = new Color(0f, 228f / 255f, 1f);
    public Color colorSprClosed = new Color(147f / 255f, 103f / 255f, 81f / 255f);
    public Color colorSprOpen = new Color(230f / 255f, 184f / 255f, 87f / 255f);

    public Color colorLblRunning = new Color(21f / 255f, 215f / 255f, 64f / 255f);
    public Color colorLblClosed = new Color(250f / 255f, 187f / 255f, 48f / 255f);
    public Color colorLblNotStart = new Color(250f / 255f, 120f / 255f, 0f / 255f);

    public void Init()
    {
        this.hdlClick = null;
        App.EventMgr.Register(EventId.HeartBeat, this);
    }

    public void SetData(proto_structs.TournamentInfo ti, bool selected, int index)
    {
        this.prefix = string.Empty;
        this.index = index;
        this.lblTitle.text = DI18n.T("tournament." + ti.templateId + ".name");

        TournamentStage stage = ti.GetStage();
        switch (stage)
        {
            case TournamentStage.NOT_START:
                this.lblState.text = DI18n.T(I18N_NOT_START);
                this.lblState.color = this.colorLblNotStart;
                this.prefix = Utils.DI18N_NGUIStringWithColors(I18N_TIME_COUNTDOWN, this.timePrefixColor);
                // Before opening, the countdown runs to openAt; while running, it runs to closeAt.
                this.timestamp = (ulong)ti.openAt;
                this.RefreshTimeStr();
                this.texIcon.color = Color.white;
                break;
            case TournamentStage.RUNNING:
                this.lblState.text = DI18n.T(I18N_RUNNING);
                this.lblState.color = this.colorLblRunning;
                this.prefix = Utils.DI18N_NGUIStringWithColors(I18N_TIME_REMAIN, this.timePrefixColor);
                this.timestamp = (ulong)ti.closeAt;
                this.RefreshTimeStr();
                this.texIcon.color = Color.white;
                break;
            case TournamentStage.CLOSED:
                this.lblState.text = DI18n.T(I18N_CLOSED);
                this.lblState.color = this.colorLblClosed;
                // A zero timestamp stops heartbeat refreshes from writing a countdown for a closed
                // tournament.
                this.timestamp = 0;
                this.lblCooldown.text = string.Empty;
                this.texIcon.color = this.colorTexGrey;
                break;
        }
        this.texIcon.spriteName = ti.bg_image;
        // Selection takes priority over stage, so a selected closed card gets the selected border.
        if (selected)
        {
            this.sprBorder.color = this.colorSprSelected;
        }
        else if (stage == TournamentStage.CLOSED)
        {
            this.sprBorder.color = this.colorSprClosed;
        }
        else
        {
            this.sprBorder.color = this.colorSprOpen;
        }
    }


    public void Clear()
    {
        this.hdlClick = null;
        this.timestamp = 0;
        App.EventMgr.Remove(EventId.HeartBeat, this);
    }

    public void OnEvent(EventId eventId, object param)
    {
        // Skips closed or cleared cards.
        if (this.timestamp == 0)
        {
            return;
        }
        this.RefreshTimeStr();
    }

    private void RefreshTimeStr()
    {
        ulong nowTimestamp = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
        // Once the target has passed, the label is blanked; equal times still show a zero
        // countdown.
        if (nowTimestamp > this.timestamp)
        {
            this.lblCooldown.text = string.Empty;
            return;
        }
        // For example, now 1000 and target 4600 give an interval of 3600, which FormatH2M2S2Trim
        // formats; values above int.MaxValue make Convert.ToInt32 throw.
        ulong interval = this.timestamp - nowTimestamp;
        this.sb.Append(this.prefix);
        this.sb.Append(" ");
        this.sb.Append(Utils.Color2NGUIPrefix(this.timeColor));
        this.sb.Append(TimeFormatter.FormatH2M2S2Trim(Convert.ToInt32(interval), 2));
        // NGUI closing tag that ends the color started by Color2NGUIPrefix.
        this.sb.Append("[-]");

        this.lblCooldown.text = this.sb.ToString();
        this.sb.Length = 0;
    }

    public void OnSelfClicked()
    {
        // Clicks before a handler is set are ignored.
        if (this.hdlClick != null)
        {
            this.hdlClick(this.index);
        }
    }
}
