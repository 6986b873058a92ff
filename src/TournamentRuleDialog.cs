/*
 * Explains how tournament points are earned. SetData turns the rule list into two parallel lists,
 * one of localized descriptions and one of +score strings, then lets the ListView create and
 * destroy one row per line. GenerateList reads each rule's scoring values from a GDSKit table
 * chosen by the rule type, so one rule can add several lines. The header description is set from
 * the first rule only.
 */
using System.Collections.Generic;
using UnityEngine;

public class TournamentRuleDialog : GUIDialog
{
    public const string I18N_CONFIRM = "button.confirm";

    public UILabel lblDesc;
    public UILabel lblConfirm;
    public ListView lsvRules;
    public TournamentRuleListItem pfbListItem;

    /// <summary>
    /// The same index in both lists holds one row's description and score. GenerateList rebuilds
    /// both.
    /// </summary>
    private List<string> descList = new List<string>();
    private List<string> scoreList = new List<string>();

    public void SetData(List<proto_structs.TournamentRules> rules)
    {
        lblConfirm.text = DI18n.T(I18N_CONFIRM);
        GenerateList(rules);

        lsvRules.getItemCountHandler = () => descList.Count;
        // Every rule row is a fixed 53 units tall.
        lsvRules.getItemHeightHandler = (idx) => 53f;
        lsvRules.getItemHandler = (idx) =>
        {
            // Rows are instantiated fresh and destroyed immediately when returned, with no
            // pooling.
            var item = Object.Instantiate(pfbListItem);
            item.SetData(descList[idx], scoreList[idx]);
            return item.gameObject;
        };
        lsvRules.returnItemHandler = (obj, idx) =>
        {
            Object.DestroyImmediate(obj);
        };
        lsvRules.updateItemDataHandler = (obj, idx) =>
        {
        };
        lsvRules.ResetPosition();
        lsvRules.ReloadData();
    }

    private void GenerateList(List<proto_structs.TournamentRules> rules)
    {
        descList.Clear();
        scoreList.Clear();
        // Becomes true once lblDesc is set, so only the first rule in the list decides the header
        // text.
        var isFirst = false;
        foreach (var rule in rules)
        {
            // A gathering rule adds three lines, for food, wood and silver. Example: score_food 2
            // shows as +2.
            if (rule.type == proto_structs.TournamentRuleType.TOURNAMENT_RULE_TYPE_GATHERING)
            {
                var data = GDSKit.tournament_rule_gather.GetInstance(rule.id);
                descList.Add(DI18n.T("tournament_rule_gather.food.score"));
                scoreList.Add("+" + data.score_food);
                descList.Add(DI18n.T("tournament_rule_gather.wood.score"));
                scoreList.Add("+" + data.score_wood);
                descList.Add(DI18n.T("tournament_rule_gather.silver.score"));
                scoreList.Add("+" + data.score_silver);
                if (false == isFirst)
                {
                    lblDesc.text = DI18n.T("tournament_rule.gather.desc");
                    isFirst = true;
                }
            }
            else if (rule.type == proto_structs.TournamentRuleType.TOURNAMENT_RULE_TYPE_GENERAL_EXP)
            {
                // A general experience rule adds one line with its score factor.
                var data = GDSKit.tournament_rule_general_exp.GetInstance(rule.id);
                descList.Add(DI18n.T("tournament_rule_general_exp.exp.score"));
                scoreList.Add("+" + data.score_factor);
                if (false == isFirst)
                {
                    lblDesc.text = DI18n.T("tournament_rule.general_exp.desc");
                    isFirst = true;
                }
            }
            else if (rule.type == proto_structs.TournamentRuleType.TOURNAMENT_RULE_TYPE_GENERAL_ENHANCE)
            {
                // A general enhance rule adds one line with its score factor.
                var data = GDSKit.tournament_rule_general_enhance.GetInstance(rule.id);
                descList.Add(DI18n.T("tournament_rule_general_enhance.enhance.score"));
                scoreList.Add("+" + data.score_factor);
                if (false == isFirst)
                {
                    lblDesc.text = DI18n.T("tournament_rule.general_enhance.desc");
                    isFirst = true;
                }
            }
            else if (rule.type == proto_structs.TournamentRuleType.TOURNAMENT_RULE_TYPE_PLACED_FLAG)
            {
                // A flag placing rule adds two lines, using the domestic and then the foreign
                // score factor.
                var data = GDSKit.tournament_rule_flagplacing.GetInstance(rule.id);
                descList.Add(DI18n.T("tournament_rule.alliance_flag_placing.score.1"));
                scoreList.Add("+" + data.domestic_score_factor);
                descList.Add(DI18n.T("tournament_rule.alliance_flag_placing.score.2"));
                scoreList.Add("+" + data.foreign_score_factor);
                if (false == isFirst)
                {
                    lblDesc.text = DI18n.T("tournament_rule.alliance_flag_placing.desc");
                    isFirst = true;
                }
            }
            else
            {
                // Any other rule type throws here. SetData then stops before the ListView handlers
                // are set, and the lists keep whatever lines were already added.
                throw new System.NotImplementedException();
            }
        }
    }
}
