/*
 * Builds localized quest names and descriptions from quest data. The quest_type picks a key rule,
 * the key becomes 'quest.<key>.name' or 'quest.<key>.desc' for DI18n, and parameter placeholders
 * in the result are filled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// QuestHelper is to construct and output quest info, got from GDS
/// </summary>
public class QuestHelper
{
	private delegate string QuestNameRule(GDSKit.quest quest );
	
	/// <summary>
	/// Type_Target appends quest_target, Type_P1 appends quest_target_param1, and Type uses the
	/// type alone.
	/// </summary>
	private static Dictionary<string, QuestNameRule> _questNameRules = new Dictionary<string, QuestNameRule>()
	{
		{"build", QuestNameRule_Type_Target},
		{"build_count", QuestNameRule_Type_Target},
		{"train", QuestNameRule_Type_Target},
		{"player_level", QuestNameRule_Type},
		{"general_level", QuestNameRule_Type},
		{"pve_level", QuestNameRule_Type},
		{"general_level_count", QuestNameRule_Type},
		{"general_skill_level", QuestNameRule_Type},
		{"gather", QuestNameRule_Type_Target},
		{"move_city", QuestNameRule_Type_P1},		
		{"luckydraw", QuestNameRule_Type},
		{"general_enhance_level", QuestNameRule_Type},
		{"research", QuestNameRule_Type_Target},
	};
	
	
	/// <summary>
	/// Gets the quest name.
	/// </summary>
	/// <returns>
	/// The quest name.
	/// </returns>
	/// <param name='quest'>
	/// Quest.
	/// </param>
	public static string GetQuestName(GDSKit.quest quest)
	{
		return GetQuestInfo(quest,"name");
	}
	
	/// <summary>
	/// Gets the quest description.
	/// </summary>
	/// <returns>
	/// The quest description.
	/// </returns>
	/// <param name='quest'>
	/// Quest.
	/// </param>
	public static string GetQuestDescription(GDSKit.quest quest)
	{
		return GetQuestInfo(quest,"desc");
	}
	
	/// <summary>
	/// A build quest targeting farm reads 'quest.build_farm.name', and a move_city quest with
	/// param1 3 reads 'quest.move_city_3.name'. A quest_type with no rule returns a fixed error
	/// text instead of a key.
	/// </summary>
	private static string GetQuestInfo(GDSKit.quest quest,  string tail)
	{
		QuestNameRule rule = null;
		_questNameRules.TryGetValue(quest.quest_type, out rule);
		if(rule != null)
		{
			return QuestNameReplaceDefault(DI18n.T("quest." + rule(quest) + "." + tail), quest);
		}
		return "Wrong quest name rule";
	}
	
	/// <summary>
	/// Replaces every %{quest_target_param1} and %{quest_target_param2} with the parameters'
	/// ToString values.
	/// </summary>
	private static string QuestNameReplaceDefault(string questName, GDSKit.quest quest)
	{
		return questName.Replace("%{quest_target_param1}", quest.quest_target_param1.ToString()).Replace("%{quest_target_param2}", quest.quest_target_param2.ToString());
	}
	
	private static string QuestNameRule_Type_Target(GDSKit.quest quest)
	{
		return quest.quest_type + "_" + quest.quest_target;
	}
	
	private static string QuestNameRule_Type(GDSKit.quest quest)
	{
		return quest.quest_type;
	}
	
	private static string QuestNameRule_Type_P1(GDSKit.quest quest)
	{
		return quest.quest_type + "_" + quest.quest_target_param1;
	}
}
