using System.Collections.Generic;

/// <summary>
/// Decides when the short tutorials start. Each runs once per player (the trigger record), never
/// during the first-time tutorial or while another one runs. Some start on the level-up that
/// unlocks their function; the others start when their screen opens.
/// </summary>
public static class FTETriggerCondition
{
    /// <summary>
    /// Set by the level-up toaster; the next CheckForLevelUnlockFTE clears it.
    /// </summary>
    public static bool isLevelUp = false;

    // Tutorials started on the level-up that unlocks the function_unlock entry.
    public static readonly Dictionary<TriggerFTE, string> LevelUnlockFTEs = new Dictionary<TriggerFTE, string>
    {
        { TriggerFTE.GeneralEnhancement, "general_enhance" },
        { TriggerFTE.GeneralSkill, "general_skill" },
        { TriggerFTE.MiddleArea, "move_to_middle_area" },
        { TriggerFTE.OuterCityCreate, "secondary_city1" },
        { TriggerFTE.Nobility, "player_nobility" },
    };

    private static bool _running = false;

    public static void CheckForLevelUnlockFTE()
    {
        if (!isLevelUp)
        {
            return;
        }
        isLevelUp = false;

        int level = (int)App.ProxyMgr.PlayerProxy.player.level;
        foreach (var pair in LevelUnlockFTEs)
        {
            var unlock = GDSKit.function_unlock.GetInstance(pair.Value);
            if (unlock != null && level >= unlock.player_level && CanTrigger(pair.Key))
            {
                Start(pair.Key);
                return;
            }
        }
    }

    /// <summary>
    /// Called when the screen of a tutorial opens.
    /// </summary>
    public static void CheckForTriggerFTE(TriggerFTE name)
    {
        if (CanTrigger(name))
        {
            Start(name);
        }
    }

    /// <summary>
    /// Starts a tutorial whose screen was prepared by its caller; one with a level unlock waits
    /// for that level.
    /// </summary>
    public static void StartPreparedFTE(TriggerFTE name)
    {
        string unlockName;
        if (LevelUnlockFTEs.TryGetValue(name, out unlockName))
        {
            var unlock = GDSKit.function_unlock.GetInstance(unlockName);
            if (unlock != null && App.ProxyMgr.PlayerProxy.player.level < unlock.player_level)
            {
                return;
            }
        }
        CheckForTriggerFTE(name);
    }

    public static bool CanTrigger(TriggerFTE name)
    {
        return !_running && !AppEnv.IsFTE &&
            !App.ProxyMgr.ApplicationProxy.CheckTriggerFTERecord(name.ToString());
    }

    private static void Start(TriggerFTE name)
    {
        App.ProxyMgr.ApplicationProxy.SaveTriggerFTE(name.ToString());
        _running = true;
        FTEUtils.TriggerFTEStart(name);
        App.TaskMgr.Exec(WaitEnd());
    }

    // The tutorial task destroys the mask when it ends.
    private static System.Collections.IEnumerator WaitEnd()
    {
        yield return null;
        while (SingleInstanceComponent<FTEMask>.Get() != null)
        {
            yield return null;
        }
        _running = false;
    }
}
