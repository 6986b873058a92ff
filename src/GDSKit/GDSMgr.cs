/*
 * Loads the game's tabular data from CSV files and exposes one typed lookup per table. InitGDSData
 * reads each CSV named in gdsFiles through App.FileMirror, parses it, passes the rows to that
 * table type's static Initialize, and then lets GDSClassPostProcessor link any type listed in
 * GDSLiveInDB to an SQLite store of JSON rows keyed "TypeName^key". StartInit must run first: it
 * compares a token built from CSV MD5s with the one saved in that store and rebuilds the store
 * when they differ. FinishInit must run last to write the new token. GetGDSFromDB, the reader
 * handed to stored types, serves rows through a small cache.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace GDSKit
{
    public class GDSMgr
    {
        /// <summary>
        /// Shared name for the SQLite table and the dump directory under persistentDataPath. The
        /// SQL text in CheckDBValidity and TryGetGDSStrFromDB spells gdsdump literally, so renaming
        /// this constant alone leaves those queries on the old table name.
        /// </summary>
        private const string dbTableName = "gdsdump";
        private const string dbName = "gdsdump.sqdb";
        /// <summary>
        /// CSV names read by InitGDSData by fixed index: block N of that method reads gdsFiles[N]
        /// and initializes the matching type. There are 93 entries, indices 0 to 92. Inserting a
        /// name in the middle without moving the blocks would feed every later CSV to the wrong
        /// type.
        /// </summary>
        private string[] gdsFiles = new string[]{"alliance.csv","alliance_contribute.csv","alliance_shop.csv","border_fortress_reward.csv","border_fortress_rule.csv","border_fortress_score.csv","buff_table.csv","building_archercamp.csv","building_cavalrycamp.csv","building_farm.csv","building_fortress.csv","building_hallofwar.csv","building_home.csv","building_infantrycamp.csv","building_loggingcamp.csv","building_market.csv","building_officerquarter.csv","building_pikemancamp.csv","building_rallypoint.csv","building_relatetroop.csv","building_researchcenter.csv","building_secondary_archergeneralstatue.csv","building_secondary_cavalrygeneralstatue.csv","building_secondary_farm.csv","building_secondary_home.csv","building_secondary_infantrygeneralstatue.csv","building_secondary_loggingcamp.csv","building_secondary_marchcenter.csv","building_secondary_pikemangeneralstatue.csv","building_secondary_productionstatue.csv","building_secondary_robcenter.csv","building_secondary_storeroom.csv","building_secondary_trainingpitch.csv","building_secondary_transportfield.csv","building_secondary_turret.csv","building_sentry.csv","building_storehouse.csv","building_wall.csv","buy_stamina_times.csv","camp_reward.csv","city_block.csv","city_building.csv","citywar_buff_tile.csv","citywar_tile.csv","daily_quest_pond.csv","daily_quest_quality.csv","daily_quest_stars.csv","dailyactivity_quest.csv","dailyactivity_reward.csv","first_recharge.csv","function_unlock.csv","general_combo.csv","general_evolve.csv","general_fragment_state.csv","general_growth.csv","general_illustrations.csv","general_level.csv","general_reborn.csv","general_skill.csv","general_skill_buy.csv","general_skill_effect.csv","general_skill_levelup.csv","general_stats.csv","growth_fund.csv","item.csv","item_droplist.csv","language_settings.csv","lucky_draw.csv","march_team_buff.csv","monster_stats.csv","multiplier.csv","mystery_shop.csv","mystery_shop_refresh.csv","parameter.csv","payment.csv","payment_ui.csv","player_level.csv","player_nobility.csv","pve_configuration.csv","pve_drop_limit.csv","pve_unitformation.csv","quest.csv","research.csv","resource_tile.csv","secondary_city.csv","sevendays_login.csv","shop.csv","tournament_rule_flagplacing.csv","tournament_rule_gather.csv","tournament_rule_general_enhance.csv","tournament_rule_general_exp.csv","troop_stats.csv","vip.csv"};
        /// <summary>
        /// Per-instance cache of deserialized rows keyed "TypeName^key", used only by GetGDSFromDB.
        /// Its size argument is CACHE_SIZE (100), declared further down; that works because a const
        /// is resolved at compile time.
        /// </summary>
        private Utils.LatestifyCache<String, System.Object> cache = new Utils.LatestifyCache<String, System.Object>(CACHE_SIZE);

        /// <summary>
        /// Does no work. All loading happens in StartInit, InitGDSData and FinishInit, so a new
        /// instance reports IsInited false until FinishInit runs.
        /// </summary>
        public GDSMgr()
        {

        }

        /// <summary>
        /// Types whose rows go into the SQLite dump. The set is static, so every GDSMgr instance
        /// shares it. When it is empty, CheckDBValidity marks the store valid and skips all file
        /// and database work, and GDSClassPostProcessor does nothing for any type.
        /// </summary>
        static HashSet<Type> GDSLiveInDB = new HashSet<Type>();

        /// <summary>
        /// Relative form of the dump directory, the same text as dbTableName. This relative path is
        /// what gets passed to App.FileMgr; SQLite itself gets dbFileFullPath below.
        /// </summary>
        static string dbDirPath = dbTableName;
        /// <summary>
        /// Relative database file path: the dump directory joined with the prefixed file name. The
        /// App.FileMgr existence check and delete use this form.
        /// </summary>
        static string dbFilePath = Path.Combine(dbDirPath, "v011_" + dbTableName + ".sqdb");
        /// <summary>
        /// Absolute form of the same file, rooted at Application.persistentDataPath and read once
        /// when the static fields are first initialized. SqliteConnection.CreateFile and
        /// DbAccess.GetInstance use this form.
        /// </summary>
        static string dbFileFullPath = Path.Combine(Application.persistentDataPath, dbFilePath);
        /// <summary>
        /// True only after FinishInit has run. StartInit clears it again, so it reads false for the
        /// whole span of a reload.
        /// </summary>
        public bool IsInited
        {
            get { return isInited; }
        }

        /// <summary>
        /// True from StartInit until FinishInit. InitGDSData does not change it, so it stays true
        /// if FinishInit is not run after a failed load.
        /// </summary>
        public bool IsIniting
        {
            get { return isIniting; }
        }

        /// <summary>
        /// Set by InitGDSData when any table throws while it is being read, parsed, initialized or
        /// post-processed. StartInit and FinishInit leave it unchanged.
        /// </summary>
        public bool IsDataCorrupted
        {
            get { return isDataCorrupted; }
        }

        /// <summary>
        /// Returns the mirrored file's text, or an empty string when App.FileMirror reports no such
        /// file. InitGDSData treats empty the same as missing, so an absent or zero-length CSV is
        /// skipped without being marked corrupted.
        /// </summary>
        string GetGDSFileData(string filename)
        {
            if (!App.FileMirror.IsMirrorFileExist(filename))
            {
                return string.Empty;
            }

            return App.FileMirror.ReadMirrorFileAsText(filename);
        }

        /// <summary>
        /// Progress flags behind the three read-only properties above; only StartInit, FinishInit
        /// and InitGDSData write them.
        /// </summary>
        bool isInited = false;
        bool isIniting = false;
        bool isDataCorrupted = false;

        /// <summary>
        /// First of the three load steps, run before InitGDSData. It raises IsIniting and calls
        /// CheckDBValidity, which sets DBValidity and gdsDBToken; GDSClassPostProcessor and
        /// FinishInitDB later read both. The body holds only yield break, so it runs entirely on
        /// the first MoveNext and nothing happens before the enumerator is started.
        /// </summary>
        public System.Collections.IEnumerator StartInit()
        {
            isInited = false;
            isIniting = true;
            CheckDBValidity();
            yield break;
        }

        /// <summary>
        /// Last load step, after InitGDSData. FinishInitDB writes the token for a store rebuilt in
        /// this load, the flags switch to initialized, and a full garbage collection is forced once
        /// all tables have been processed.
        /// </summary>
        public System.Collections.IEnumerator FinishInit()
        {
            FinishInitDB();
            isInited = true;
            isIniting = false;
            System.GC.Collect();
            yield break;
        }

        /// <summary>
        /// Routes plain messages to DebugLogger.LogError, so every message sent through here is
        /// reported at error level.
        /// </summary>
        void Log(string str)
        {
            DebugLogger.LogError(str);
        }

        /// <summary>
        /// Used by each catch in InitGDSData, before that catch sets the corrupted flag and ends
        /// the load.
        /// </summary>
        void LogException(Exception e)
        {
            DebugLogger.LogException(e);
        }

        /// <summary>
        /// 初始化用于MapEditor的数据、只加载MapEditor需要的pve_configuration
        /// </summary>
        public void InitGDSForMapEditor()
        {
            // Reads the raw GDS folder with File.ReadAllText instead of going through
            // GetGDSFileData, so a missing file throws rather than being skipped. There is no try
            // block, so the exception reaches the caller.
            string absolutePath = Utils.CombinePath(App.FileMirror.RawPath(FileMirrorDef.FileCategory.GDS), "pve_configuration.csv");
            string gdsString = System.IO.File.ReadAllText(absolutePath);
            // Only Initialize runs here. GDSClassPostProcessor is not called, so pve_configuration
            // is not linked to the SQLite store, and DBValidity, the token and the load flags stay
            // as they were.
            pve_configuration.Initialize(CSVParser.Parse(gdsString, CSVParser.OrientationMode.MirroringHorizontal).data);
        }

        /// <summary>
        /// 清除cache
        /// </summary>
        public static void ClearCaChe() {
            // Per-version directory named by the first 8 characters of Utils.MD5 applied to the
            // mirror root path. Substring throws if that result is shorter than 8 characters.
            string verDirPath = Path.Combine(Application.persistentDataPath, Utils.MD5(App.FileMirror.PathResolver.RootPath).Substring(0, 8));
            // Same directory that dbDirPath names relative to persistentDataPath; it holds the
            // SQLite dump.
            string gdsDumpDirPath = Path.Combine(Application.persistentDataPath, dbTableName);
            string localeDirPath = Path.Combine(Application.persistentDataPath, "locales");

            // Each directory is checked first because Directory.Delete throws
            // DirectoryNotFoundException for a missing path.
            if (Directory.Exists(verDirPath))
            {
                // Recursive delete: every file and subfolder of the per-version directory goes
                // with it.
                Directory.Delete(verDirPath, true);
            }

            if (Directory.Exists(gdsDumpDirPath))
            {
                // Unlike the other two folders, this one is emptied rather than deleted. Only the
                // files directly inside are removed, so the folder and any subfolders remain.
                var gdsDumpDirInfo = new DirectoryInfo(gdsDumpDirPath);
                //删除缓存的数据库文件
                var gdsDumpFilesInfoArr = gdsDumpDirInfo.GetFiles();
                foreach (var item in gdsDumpFilesInfoArr)
                {

                    // With the database file gone, the next CheckDBValidity for a non-empty
                    // GDSLiveInDB finds no file, leaves DBValidity false and builds an empty
                    // store.
                    item.Delete();
                }
            }

            //在换包只换版本号的时候，发现明明本地的CSV已经更新了，但是FB数据没有更新，原因是这里多语言的问题。它会优先读取我们本地的缓存，
            //因此我们需要在这里清理一下其多语言的本地缓存
            if (Directory.Exists(localeDirPath))
            {
                // Recursive delete, matching the per-version directory above.
                Directory.Delete(localeDirPath, true);
            }
        }

        /// <summary>
        /// Writes the md5Token row only when the store was rebuilt in this load, after every table
        /// has been dumped. Because the token is written last, a load that stops partway leaves the
        /// store without a token. The next CheckDBValidity then reads an empty string, which never
        /// equals a non-empty token such as "h1#", and rebuilds.
        /// </summary>
        void FinishInitDB()
        {
            if (!DBValidity)
            {

                                string[] gdsInsertKeys = new string[]{"gdskey", "gdscontent"};
                string[] gdsInsertContent = new string[]{"md5Token", gdsDBToken};
                // DBValidity false means CheckDBValidity took the non-empty branch, so gdsDBToken
                // holds the token for this load.
                DBInstance.InsertIntoSpecific(dbTableName, gdsInsertKeys, gdsInsertContent);
                DBInstance.CloseSqlConnection();
            }
            // Marks the store as current, so a second FinishInit on the same instance, without a
            // StartInit in between, does not insert another md5Token row.
            DBValidity = true;
        }

        /// <summary>
        /// Writer handed to stored types by GDSClassPostProcessor. keys[i] pairs with values[i];
        /// each row gets the key "TypeName^key" and the value as JSON, and all rows go out in one
        /// InsertBulk call. The loop runs keys.Count times, so values needs at least that many
        /// entries or indexing throws, and extra values are ignored. Example: type item with keys
        /// ["a","b"] gives rows item^a and item^b.
        /// </summary>
        void DumpGDSToDB(Type t, List<string> keys, List<object> values)
        {
            int dataLen = keys.Count;
            string[] insertFields = new string[] {"gdskey", "gdscontent"};
            List<string[]> insertValues = new List<string[]>();
            for (int i = 0; i < dataLen; ++i)
            {
                string[] insertValue = new string[2];
                // The type-name prefix keeps equal keys from different tables apart: key 1 of
                // alliance and key 1 of quest become alliance^1 and quest^1. GetGDSFromDB builds
                // exactly this form, so the two must change together.
                insertValue[0] = t.Name + "^" + keys[i];
                // Serialized with Newtonsoft defaults. GetGDSFromDB deserializes the text back
                // into the same Type, so the stored JSON has to round-trip through that type.
                insertValue[1] = Newtonsoft.Json.JsonConvert.SerializeObject(values[i]);
                insertValues.Add(insertValue);
            }

            DBInstance.InsertBulk(dbTableName, insertFields, insertValues);
            // The connection is closed after each bulk insert, so every dumped table opens and
            // closes its own connection.
            DBInstance.CloseSqlConnection();
        }

        const int CACHE_SIZE = 100;
        /// <summary>
        /// Reader handed to stored types. It builds the same "TypeName^key" string as DumpGDSToDB
        /// and returns the cached object when there is one; otherwise it reads the JSON row,
        /// deserializes it into t and caches the result. Example: t = item and localKey "sword"
        /// look up item^sword. A null from the cache counts as a miss, so a value that deserializes
        /// to null is read from the database again on every call.
        /// </summary>
        object GetGDSFromDB(Type t, string localKey)
        {
            string gdsKey = t.Name + "^" + localKey;
            object val = cache.Fetch(gdsKey);
            if (val == null)
            {
                string gdsStr = TryGetGDSStrFromDB(gdsKey);
                // When no row matches, TryGetGDSStrFromDB returns an empty string, and that empty
                // string is what is deserialized here.
                val = Newtonsoft.Json.JsonConvert.DeserializeObject(gdsStr, t);
                cache.Fill(gdsKey, val);
            }

            return val;
        }


        /// <summary>
        /// True when the SQLite store already matches the current CSVs, or when no type is stored.
        /// False means the store was emptied during this load and must be refilled, which is why
        /// GDSClassPostProcessor passes its negation as the dump flag.
        /// </summary>
        bool DBValidity { get; set; }
        /// <summary>
        /// Built in CheckDBValidity from the MD5 of each stored type's CSV, compared there with the
        /// md5Token row, and written back by FinishInitDB.
        /// </summary>
        string gdsDBToken;

        /// <summary>
        /// Decides whether the dump can be reused. The token lists the MD5 of each stored type's
        /// CSV, each followed by '#', in HashSet enumeration order; for two types with hashes h1
        /// and h2 it is "h1#h2#". The store counts as valid only when its file exists and its
        /// md5Token row matches that text exactly. A changed CSV, an added or removed stored type,
        /// or a different enumeration order therefore forces a rebuild.
        /// </summary>
        void CheckDBValidity()
        {
            DBValidity = false;
            // No stored types means nothing to check or build: no token is computed, no directory
            // or file is touched, and FinishInitDB will write nothing.
            if (GDSLiveInDB.Count <= 0)
            {
                DBValidity = true;
                return;
            }
            else
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (var t in GDSLiveInDB)
                {
                    sb.Append(App.FileMirror.GetMD5(t.Name + ".csv"));
                    sb.Append('#');
                }
                gdsDBToken = sb.ToString();

                // The dump directory is created before the file check, so the database file has a
                // parent directory when DeployEmptyDB creates it.
                App.FileMgr.CreateDirIfNotExist(dbDirPath);
                bool isDBExisted = App.FileMgr.IsFileExist(dbFilePath);
                if (isDBExisted)
                {
                    string versionInData = string.Empty;

                    // The query names the table literally as gdsdump, which matches dbTableName.
                    string sqlCommand = "SELECT gdscontent FROM gdsdump WHERE gdskey = 'md5Token'";
                    SqliteDataReader sqlReader = DBInstance.ExecuteQuery(sqlCommand);
                    // With no md5Token row, for example after a load that stopped before
                    // FinishInitDB, versionInData stays empty and cannot equal the token, which
                    // always ends in '#'.
                    if (sqlReader.Read())
                    {
                        versionInData = Convert.ToString(sqlReader.GetValue(0));
                    }

                    // The reader and connection are closed before DeployEmptyDB may delete the
                    // same file.
                    sqlReader.Close();
                    DBInstance.CloseSqlConnection();

                    DBValidity = versionInData == gdsDBToken;
                }
            }

            // Reached with DBValidity false when the file is missing or its token differs; the old
            // store is thrown away rather than patched.
            if (!DBValidity)
            {
                DeployEmptyDB();
            }
        }

        /// <summary>
        /// Runs after each table's Initialize and acts only on types in GDSLiveInDB.
        /// TransitionToExternalMode is looked up by name through Utils.CallStaticFunc, so renaming
        /// it on a table type breaks only at run time. The arguments are the reader GetGDSFromDB, a
        /// flag that is true when the store was rebuilt in this load, and the writer DumpGDSToDB.
        /// </summary>
        void GDSClassPostProcessor(Type type)
        {
            if(GDSLiveInDB.Contains(type))
            {
                //note: Utils::CallStaticFunc as type are sealed in GDSTypes.
                Utils.CallStaticFunc(type, "TransitionToExternalMode", new System.Func<Type, string, System.Object> (GetGDSFromDB), !DBValidity, new System.Action<Type, List<string>, List<object>> (DumpGDSToDB));
                // A full collection for each stored type. Because this runs inside InitGDSData's
                // per-table sequence, many stored types mean many collections during one load.
                GC.Collect();
            }
        }

        /// <summary>
        /// Deletes the old file through App.FileMgr by its relative path, creates an empty SQLite
        /// file at the absolute path, and creates table gdsdump with two text columns, gdskey and
        /// gdscontent. These are the only columns DumpGDSToDB, FinishInitDB and the lookups use.
        /// </summary>
        void DeployEmptyDB()
        {
            App.FileMgr.DeleteIfExist(dbFilePath);
            SqliteConnection.CreateFile(dbFileFullPath);
            string[] createFields = new string[]{"gdskey", "gdscontent"};
            string[] createTypes = new string[]{"text", "text"};
            DBInstance.CreateTable(dbTableName, createFields, createTypes);
        }

        /// <summary>
        /// Obtained from DbAccess.GetInstance on every access with the full file path and the name
        /// "gds_dump". Each method here closes the connection after its own query or insert.
        /// </summary>
        DbAccess DBInstance
        {
            get { return DbAccess.GetInstance(dbFileFullPath, "gds_dump"); }
        }

        /// <summary>
        /// Builds an SQL string literal by doubling each single quote, so key a'b becomes 'a''b'
        /// and the quote stays part of the text. Returns the gdscontent of the first row the query
        /// yields, converted to string, or an empty string when nothing matches. Reader and
        /// connection are closed on every call, so each cache miss in GetGDSFromDB costs one query.
        /// </summary>
        string TryGetGDSStrFromDB(string key)
        {
            string sqlCommand = "SELECT gdscontent FROM gdsdump WHERE gdskey = '" + (key == null ? key : key.Replace("'", "''")) + "'";
            SqliteDataReader sqlReader = DBInstance.ExecuteQuery(sqlCommand);
            string gdsStr = string.Empty;
            if (sqlReader.Read())
            {
                gdsStr = Convert.ToString(sqlReader.GetValue(0));
            }
            sqlReader.Close();
            DBInstance.CloseSqlConnection();
            return gdsStr;
        }

        /// <summary>
        /// Loads every table in gdsFiles order, one try block per table. Each block reads the CSV,
        /// skips it when it is empty or missing, parses it with MirroringHorizontal orientation,
        /// passes the parsed data to the type's static Initialize, and then runs
        /// GDSClassPostProcessor. The first exception is logged, sets isDataCorrupted and ends the
        /// method, so earlier tables stay loaded and later ones stay unread. No yield return is
        /// reached, so all the work happens on the first MoveNext.
        /// </summary>
        public System.Collections.IEnumerator InitGDSData()
        {

            // Index 0, alliance.csv. Every table has its own try, so a failure is attributed to
            // the block that threw and stops the load at that point.
            try
            {
                // Mirror lookup by bare file name; an empty string comes back when the mirror has
                // no such file.
                string alliance_data = GetGDSFileData(gdsFiles[0]);
                // Empty and missing are handled alike: the table is neither initialized nor
                // post-processed, and no error is recorded.
                if(!string.IsNullOrEmpty(alliance_data))
                {
                    // Parse turns the CSV text into rows under MirroringHorizontal orientation,
                    // and its data member is what the table type's Initialize receives.
                    alliance.Initialize(CSVParser.Parse(alliance_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    // Post-processing follows Initialize, so a stored type is linked to the SQLite
                    // dump only after its Initialize has returned.
                    GDSClassPostProcessor(typeof(alliance));
                }
            }
            catch(Exception e)
            {
                // Parse, Initialize and the post-processor all sit inside the try, so an exception
                // from any of them lands here.
                LogException(e);
                // The flag records only that something failed; which step it was shows up only in
                // LogException's output.
                isDataCorrupted = true;
                // Ends the iterator, so the remaining 92 tables are not read.
                yield break;
            }


            // Index 1, alliance_contribute.csv, later queried by an int contribute_id. Reached
            // only when index 0 loaded or was skipped as empty; a throw here leaves alliance
            // loaded and stops before alliance_shop.
            try
            {
                string alliance_contribute_data = GetGDSFileData(gdsFiles[1]);
                if(!string.IsNullOrEmpty(alliance_contribute_data))
                {
                    alliance_contribute.Initialize(CSVParser.Parse(alliance_contribute_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(alliance_contribute));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 2, alliance_shop.csv, queried by int ware_id. mystery_shop at index 71 uses
            // the same parameter name, but their dump rows never collide because each key carries
            // its own type name.
            try
            {
                string alliance_shop_data = GetGDSFileData(gdsFiles[2]);
                if(!string.IsNullOrEmpty(alliance_shop_data))
                {
                    alliance_shop.Initialize(CSVParser.Parse(alliance_shop_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(alliance_shop));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 3, border_fortress_reward.csv, the first table here keyed by a string,
            // reward_id. Through DumpGDSToDB a key r1 of this type would become
            // border_fortress_reward^r1.
            try
            {
                string border_fortress_reward_data = GetGDSFileData(gdsFiles[3]);
                if(!string.IsNullOrEmpty(border_fortress_reward_data))
                {
                    border_fortress_reward.Initialize(CSVParser.Parse(border_fortress_reward_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(border_fortress_reward));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 4, border_fortress_rule.csv, looked up by string tile_id. citywar_tile at
            // index 43 also takes a tile_id string but is a separate table.
            try
            {
                string border_fortress_rule_data = GetGDSFileData(gdsFiles[4]);
                if(!string.IsNullOrEmpty(border_fortress_rule_data))
                {
                    border_fortress_rule.Initialize(CSVParser.Parse(border_fortress_rule_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(border_fortress_rule));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 5, border_fortress_score.csv, keyed by string quest_type. A failure here
            // leaves the border_fortress group half loaded: reward and rule done, score not.
            try
            {
                string border_fortress_score_data = GetGDSFileData(gdsFiles[5]);
                if(!string.IsNullOrEmpty(border_fortress_score_data))
                {
                    border_fortress_score.Initialize(CSVParser.Parse(border_fortress_score_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(border_fortress_score));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 6, buff_table.csv, looked up by int buff_id. Like every block, its handler
            // records corruption instead of rethrowing, so the caller sees the coroutine finish
            // normally and must check IsDataCorrupted.
            try
            {
                string buff_table_data = GetGDSFileData(gdsFiles[6]);
                if(!string.IsNullOrEmpty(buff_table_data))
                {
                    buff_table.Initialize(CSVParser.Parse(buff_table_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(buff_table));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 7, building_archercamp.csv, the first of the building tables at indices 7 to
            // 37, which follow the alphabetical order of their file names and are mostly keyed by
            // an int level.
            try
            {
                string building_archercamp_data = GetGDSFileData(gdsFiles[7]);
                if(!string.IsNullOrEmpty(building_archercamp_data))
                {
                    building_archercamp.Initialize(CSVParser.Parse(building_archercamp_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_archercamp));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 8, building_cavalrycamp.csv, keyed by cavalrycamp_lv. Reading always goes
            // through the mirror, so a CSV present only in the raw GDS folder that
            // InitGDSForMapEditor reads is not used here unless the mirror reports it.
            try
            {
                string building_cavalrycamp_data = GetGDSFileData(gdsFiles[8]);
                if(!string.IsNullOrEmpty(building_cavalrycamp_data))
                {
                    building_cavalrycamp.Initialize(CSVParser.Parse(building_cavalrycamp_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_cavalrycamp));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 9, building_farm.csv, keyed by farm_lv. building_secondary_farm at index 23 is
            // a separate table with its own level key.
            try
            {
                string building_farm_data = GetGDSFileData(gdsFiles[9]);
                if(!string.IsNullOrEmpty(building_farm_data))
                {
                    building_farm.Initialize(CSVParser.Parse(building_farm_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_farm));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 10, building_fortress.csv, keyed by fortress_lv. growth_fund at index 63 is
            // also queried with a fortress_lv argument, but each lookup goes only to its own type.
            try
            {
                string building_fortress_data = GetGDSFileData(gdsFiles[10]);
                if(!string.IsNullOrEmpty(building_fortress_data))
                {
                    building_fortress.Initialize(CSVParser.Parse(building_fortress_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_fortress));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 11, building_hallofwar.csv, keyed by hallofwar_lv. If this block throws,
            // indices 0 to 10 remain initialized and indices 12 to 92 are never read.
            try
            {
                string building_hallofwar_data = GetGDSFileData(gdsFiles[11]);
                if(!string.IsNullOrEmpty(building_hallofwar_data))
                {
                    building_hallofwar.Initialize(CSVParser.Parse(building_hallofwar_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_hallofwar));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 12, building_home.csv, keyed by home_lv; building_secondary_home follows much
            // later at index 24.
            try
            {
                string building_home_data = GetGDSFileData(gdsFiles[12]);
                if(!string.IsNullOrEmpty(building_home_data))
                {
                    building_home.Initialize(CSVParser.Parse(building_home_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_home));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 13, building_infantrycamp.csv, keyed by infantrycamp_lv. An empty CSV here is
            // skipped without a log line, so nothing in this method tells a deliberately absent
            // table from a file missing in the mirror.
            try
            {
                string building_infantrycamp_data = GetGDSFileData(gdsFiles[13]);
                if(!string.IsNullOrEmpty(building_infantrycamp_data))
                {
                    building_infantrycamp.Initialize(CSVParser.Parse(building_infantrycamp_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_infantrycamp));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 14, building_loggingcamp.csv, keyed by loggingcamp_lv; its secondary
            // counterpart is index 26.
            try
            {
                string building_loggingcamp_data = GetGDSFileData(gdsFiles[14]);
                if(!string.IsNullOrEmpty(building_loggingcamp_data))
                {
                    building_loggingcamp.Initialize(CSVParser.Parse(building_loggingcamp_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_loggingcamp));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 15, building_market.csv, keyed by market_lv. Block order equals gdsFiles
            // order, so adding a table means inserting both the file name and a new block at the
            // same position.
            try
            {
                string building_market_data = GetGDSFileData(gdsFiles[15]);
                if(!string.IsNullOrEmpty(building_market_data))
                {
                    building_market.Initialize(CSVParser.Parse(building_market_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_market));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 16, building_officerquarter.csv, keyed by officerquarter_lv. Its
            // post-processing uses the DBValidity that StartInit decided once for the whole load.
            try
            {
                string building_officerquarter_data = GetGDSFileData(gdsFiles[16]);
                if(!string.IsNullOrEmpty(building_officerquarter_data))
                {
                    building_officerquarter.Initialize(CSVParser.Parse(building_officerquarter_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_officerquarter));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 17, building_pikemancamp.csv, keyed by pikemancamp_lv, the fourth camp table
            // after the archer, cavalry and infantry camps at 7, 8 and 13.
            try
            {
                string building_pikemancamp_data = GetGDSFileData(gdsFiles[17]);
                if(!string.IsNullOrEmpty(building_pikemancamp_data))
                {
                    building_pikemancamp.Initialize(CSVParser.Parse(building_pikemancamp_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_pikemancamp));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 18, building_rallypoint.csv. Its getter names the key rallypoint_level rather
            // than the _lv form most building tables use, but it is still a single int.
            try
            {
                string building_rallypoint_data = GetGDSFileData(gdsFiles[18]);
                if(!string.IsNullOrEmpty(building_rallypoint_data))
                {
                    building_rallypoint.Initialize(CSVParser.Parse(building_rallypoint_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_rallypoint));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 19, building_relatetroop.csv, the only building table here looked up by a
            // string, building_name, rather than by a level.
            try
            {
                string building_relatetroop_data = GetGDSFileData(gdsFiles[19]);
                if(!string.IsNullOrEmpty(building_relatetroop_data))
                {
                    building_relatetroop.Initialize(CSVParser.Parse(building_relatetroop_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_relatetroop));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 20, building_researchcenter.csv, keyed by researchcenter_lv. The separate
            // research table at index 82 uses a name and level pair instead.
            try
            {
                string building_researchcenter_data = GetGDSFileData(gdsFiles[20]);
                if(!string.IsNullOrEmpty(building_researchcenter_data))
                {
                    building_researchcenter.Initialize(CSVParser.Parse(building_researchcenter_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_researchcenter));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 21, building_secondary_archergeneralstatue.csv, the first of fourteen
            // building_secondary tables at indices 21 to 34, each keyed by one int level.
            try
            {
                string building_secondary_archergeneralstatue_data = GetGDSFileData(gdsFiles[21]);
                if(!string.IsNullOrEmpty(building_secondary_archergeneralstatue_data))
                {
                    building_secondary_archergeneralstatue.Initialize(CSVParser.Parse(building_secondary_archergeneralstatue_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_archergeneralstatue));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 22, building_secondary_cavalrygeneralstatue.csv. DumpGDSToDB prefixes every
            // key with the full t.Name, so long type names like this one give long row keys.
            try
            {
                string building_secondary_cavalrygeneralstatue_data = GetGDSFileData(gdsFiles[22]);
                if(!string.IsNullOrEmpty(building_secondary_cavalrygeneralstatue_data))
                {
                    building_secondary_cavalrygeneralstatue.Initialize(CSVParser.Parse(building_secondary_cavalrygeneralstatue_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_cavalrygeneralstatue));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 23, building_secondary_farm.csv. A throw from Initialize is caught exactly
            // like a throw from Parse, and both end the load here.
            try
            {
                string building_secondary_farm_data = GetGDSFileData(gdsFiles[23]);
                if(!string.IsNullOrEmpty(building_secondary_farm_data))
                {
                    building_secondary_farm.Initialize(CSVParser.Parse(building_secondary_farm_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_farm));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 24, building_secondary_home.csv, keyed by secondary_home_lv.
            try
            {
                string building_secondary_home_data = GetGDSFileData(gdsFiles[24]);
                if(!string.IsNullOrEmpty(building_secondary_home_data))
                {
                    building_secondary_home.Initialize(CSVParser.Parse(building_secondary_home_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_home));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 25, building_secondary_infantrygeneralstatue.csv. Failing here leaves the
            // archer and cavalry statues at 21 and 22 loaded but not the pikeman one at 28.
            try
            {
                string building_secondary_infantrygeneralstatue_data = GetGDSFileData(gdsFiles[25]);
                if(!string.IsNullOrEmpty(building_secondary_infantrygeneralstatue_data))
                {
                    building_secondary_infantrygeneralstatue.Initialize(CSVParser.Parse(building_secondary_infantrygeneralstatue_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_infantrygeneralstatue));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 26, building_secondary_loggingcamp.csv, keyed by secondary_loggingcamp_lv.
            try
            {
                string building_secondary_loggingcamp_data = GetGDSFileData(gdsFiles[26]);
                if(!string.IsNullOrEmpty(building_secondary_loggingcamp_data))
                {
                    building_secondary_loggingcamp.Initialize(CSVParser.Parse(building_secondary_loggingcamp_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_loggingcamp));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 27, building_secondary_marchcenter.csv, keyed by secondary_marchcenter_lv.
            // Each block reads and parses its own file, so no parse state carries over from one
            // table to the next.
            try
            {
                string building_secondary_marchcenter_data = GetGDSFileData(gdsFiles[27]);
                if(!string.IsNullOrEmpty(building_secondary_marchcenter_data))
                {
                    building_secondary_marchcenter.Initialize(CSVParser.Parse(building_secondary_marchcenter_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_marchcenter));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 28, building_secondary_pikemangeneralstatue.csv, the last of the four general
            // statue tables.
            try
            {
                string building_secondary_pikemangeneralstatue_data = GetGDSFileData(gdsFiles[28]);
                if(!string.IsNullOrEmpty(building_secondary_pikemangeneralstatue_data))
                {
                    building_secondary_pikemangeneralstatue.Initialize(CSVParser.Parse(building_secondary_pikemangeneralstatue_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_pikemangeneralstatue));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 29, building_secondary_productionstatue.csv, keyed by
            // secondary_productionstatue_lv.
            try
            {
                string building_secondary_productionstatue_data = GetGDSFileData(gdsFiles[29]);
                if(!string.IsNullOrEmpty(building_secondary_productionstatue_data))
                {
                    building_secondary_productionstatue.Initialize(CSVParser.Parse(building_secondary_productionstatue_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_productionstatue));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 30, building_secondary_robcenter.csv. Each stored type triggers a GC.Collect
            // inside GDSClassPostProcessor, so with many stored types this stretch runs several
            // full collections.
            try
            {
                string building_secondary_robcenter_data = GetGDSFileData(gdsFiles[30]);
                if(!string.IsNullOrEmpty(building_secondary_robcenter_data))
                {
                    building_secondary_robcenter.Initialize(CSVParser.Parse(building_secondary_robcenter_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_robcenter));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 31, building_secondary_storeroom.csv, a table distinct from
            // building_storehouse at index 36.
            try
            {
                string building_secondary_storeroom_data = GetGDSFileData(gdsFiles[31]);
                if(!string.IsNullOrEmpty(building_secondary_storeroom_data))
                {
                    building_secondary_storeroom.Initialize(CSVParser.Parse(building_secondary_storeroom_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_storeroom));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 32, building_secondary_trainingpitch.csv, keyed by secondary_trainingpitch_lv.
            try
            {
                string building_secondary_trainingpitch_data = GetGDSFileData(gdsFiles[32]);
                if(!string.IsNullOrEmpty(building_secondary_trainingpitch_data))
                {
                    building_secondary_trainingpitch.Initialize(CSVParser.Parse(building_secondary_trainingpitch_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_trainingpitch));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 33, building_secondary_transportfield.csv, keyed by
            // secondary_transportfield_lv.
            try
            {
                string building_secondary_transportfield_data = GetGDSFileData(gdsFiles[33]);
                if(!string.IsNullOrEmpty(building_secondary_transportfield_data))
                {
                    building_secondary_transportfield.Initialize(CSVParser.Parse(building_secondary_transportfield_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_transportfield));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 34, building_secondary_turret.csv, the last building_secondary table. A
            // failure here leaves all thirteen before it loaded.
            try
            {
                string building_secondary_turret_data = GetGDSFileData(gdsFiles[34]);
                if(!string.IsNullOrEmpty(building_secondary_turret_data))
                {
                    building_secondary_turret.Initialize(CSVParser.Parse(building_secondary_turret_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_secondary_turret));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 35, building_sentry.csv, keyed by sentry_level, the same _level spelling seen
            // on rallypoint.
            try
            {
                string building_sentry_data = GetGDSFileData(gdsFiles[35]);
                if(!string.IsNullOrEmpty(building_sentry_data))
                {
                    building_sentry.Initialize(CSVParser.Parse(building_sentry_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_sentry));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 36, building_storehouse.csv, keyed by storehouse_lv.
            try
            {
                string building_storehouse_data = GetGDSFileData(gdsFiles[36]);
                if(!string.IsNullOrEmpty(building_storehouse_data))
                {
                    building_storehouse.Initialize(CSVParser.Parse(building_storehouse_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_storehouse));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 37, building_wall.csv, the last building table. From index 38 on, the tables
            // are not building tables.
            try
            {
                string building_wall_data = GetGDSFileData(gdsFiles[37]);
                if(!string.IsNullOrEmpty(building_wall_data))
                {
                    building_wall.Initialize(CSVParser.Parse(building_wall_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(building_wall));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 38, buy_stamina_times.csv, keyed by an int named stamina_times rather than by
            // an id.
            try
            {
                string buy_stamina_times_data = GetGDSFileData(gdsFiles[38]);
                if(!string.IsNullOrEmpty(buy_stamina_times_data))
                {
                    buy_stamina_times.Initialize(CSVParser.Parse(buy_stamina_times_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(buy_stamina_times));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 39, camp_reward.csv, keyed by int camp_id.
            try
            {
                string camp_reward_data = GetGDSFileData(gdsFiles[39]);
                if(!string.IsNullOrEmpty(camp_reward_data))
                {
                    camp_reward.Initialize(CSVParser.Parse(camp_reward_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(camp_reward));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 40, city_block.csv, keyed by an int named block.
            try
            {
                string city_block_data = GetGDSFileData(gdsFiles[40]);
                if(!string.IsNullOrEmpty(city_block_data))
                {
                    city_block.Initialize(CSVParser.Parse(city_block_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(city_block));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 41, city_building.csv, the first table whose getter takes two keys, a string
            // name and an int level, passed to GetInstance in that order.
            try
            {
                string city_building_data = GetGDSFileData(gdsFiles[41]);
                if(!string.IsNullOrEmpty(city_building_data))
                {
                    city_building.Initialize(CSVParser.Parse(city_building_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(city_building));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 42, citywar_buff_tile.csv, keyed by string buff_tile_id.
            try
            {
                string citywar_buff_tile_data = GetGDSFileData(gdsFiles[42]);
                if(!string.IsNullOrEmpty(citywar_buff_tile_data))
                {
                    citywar_buff_tile.Initialize(CSVParser.Parse(citywar_buff_tile_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(citywar_buff_tile));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 43, citywar_tile.csv, keyed by string tile_id. Reaching this block means the
            // 43 earlier tables finished without an exception.
            try
            {
                string citywar_tile_data = GetGDSFileData(gdsFiles[43]);
                if(!string.IsNullOrEmpty(citywar_tile_data))
                {
                    citywar_tile.Initialize(CSVParser.Parse(citywar_tile_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(citywar_tile));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 44, daily_quest_pond.csv, keyed by string daily_quest_name; the three
            // daily_quest tables occupy indices 44 to 46.
            try
            {
                string daily_quest_pond_data = GetGDSFileData(gdsFiles[44]);
                if(!string.IsNullOrEmpty(daily_quest_pond_data))
                {
                    daily_quest_pond.Initialize(CSVParser.Parse(daily_quest_pond_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(daily_quest_pond));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 45, daily_quest_quality.csv, the only int-keyed table of the three, by
            // quest_quality.
            try
            {
                string daily_quest_quality_data = GetGDSFileData(gdsFiles[45]);
                if(!string.IsNullOrEmpty(daily_quest_quality_data))
                {
                    daily_quest_quality.Initialize(CSVParser.Parse(daily_quest_quality_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(daily_quest_quality));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 46, daily_quest_stars.csv, keyed by string quest_stars_name.
            try
            {
                string daily_quest_stars_data = GetGDSFileData(gdsFiles[46]);
                if(!string.IsNullOrEmpty(daily_quest_stars_data))
                {
                    daily_quest_stars.Initialize(CSVParser.Parse(daily_quest_stars_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(daily_quest_stars));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 47, dailyactivity_quest.csv, keyed by string dailyactivity_name.
            try
            {
                string dailyactivity_quest_data = GetGDSFileData(gdsFiles[47]);
                if(!string.IsNullOrEmpty(dailyactivity_quest_data))
                {
                    dailyactivity_quest.Initialize(CSVParser.Parse(dailyactivity_quest_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(dailyactivity_quest));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 48, dailyactivity_reward.csv, keyed by string dailyactivity_reward_name.
            try
            {
                string dailyactivity_reward_data = GetGDSFileData(gdsFiles[48]);
                if(!string.IsNullOrEmpty(dailyactivity_reward_data))
                {
                    dailyactivity_reward.Initialize(CSVParser.Parse(dailyactivity_reward_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(dailyactivity_reward));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 49, first_recharge.csv, keyed by string first_recharge_id.
            try
            {
                string first_recharge_data = GetGDSFileData(gdsFiles[49]);
                if(!string.IsNullOrEmpty(first_recharge_data))
                {
                    first_recharge.Initialize(CSVParser.Parse(first_recharge_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(first_recharge));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 50, function_unlock.csv, keyed by the string unlock_function. Stopping here on
            // an error leaves exactly 50 tables processed, indices 0 to 49.
            try
            {
                string function_unlock_data = GetGDSFileData(gdsFiles[50]);
                if(!string.IsNullOrEmpty(function_unlock_data))
                {
                    function_unlock.Initialize(CSVParser.Parse(function_unlock_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(function_unlock));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 51, general_combo.csv, keyed by int general_combo_id; it opens the twelve
            // general_ tables at indices 51 to 62.
            try
            {
                string general_combo_data = GetGDSFileData(gdsFiles[51]);
                if(!string.IsNullOrEmpty(general_combo_data))
                {
                    general_combo.Initialize(CSVParser.Parse(general_combo_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_combo));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 52, general_evolve.csv, looked up by two ints, level first and quality second.
            try
            {
                string general_evolve_data = GetGDSFileData(gdsFiles[52]);
                if(!string.IsNullOrEmpty(general_evolve_data))
                {
                    general_evolve.Initialize(CSVParser.Parse(general_evolve_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_evolve));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 53, general_fragment_state.csv, keyed by string general_fragment_name.
            try
            {
                string general_fragment_state_data = GetGDSFileData(gdsFiles[53]);
                if(!string.IsNullOrEmpty(general_fragment_state_data))
                {
                    general_fragment_state.Initialize(CSVParser.Parse(general_fragment_state_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_fragment_state));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 54, general_growth.csv, another level-and-quality pair, in the same argument
            // order as general_evolve.
            try
            {
                string general_growth_data = GetGDSFileData(gdsFiles[54]);
                if(!string.IsNullOrEmpty(general_growth_data))
                {
                    general_growth.Initialize(CSVParser.Parse(general_growth_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_growth));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 55, general_illustrations.csv, keyed by string general_collection_effect_name.
            try
            {
                string general_illustrations_data = GetGDSFileData(gdsFiles[55]);
                if(!string.IsNullOrEmpty(general_illustrations_data))
                {
                    general_illustrations.Initialize(CSVParser.Parse(general_illustrations_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_illustrations));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 56, general_level.csv, keyed by int general_lv.
            try
            {
                string general_level_data = GetGDSFileData(gdsFiles[56]);
                if(!string.IsNullOrEmpty(general_level_data))
                {
                    general_level.Initialize(CSVParser.Parse(general_level_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_level));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 57, general_reborn.csv, keyed by general_quality alone.
            try
            {
                string general_reborn_data = GetGDSFileData(gdsFiles[57]);
                if(!string.IsNullOrEmpty(general_reborn_data))
                {
                    general_reborn.Initialize(CSVParser.Parse(general_reborn_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_reborn));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 58, general_skill.csv, keyed by Skill_ID and Skill_Level together. The
            // general_skill_effect and general_skill_levelup tables at 60 and 61 load after it.
            try
            {
                string general_skill_data = GetGDSFileData(gdsFiles[58]);
                if(!string.IsNullOrEmpty(general_skill_data))
                {
                    general_skill.Initialize(CSVParser.Parse(general_skill_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_skill));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 59, general_skill_buy.csv, keyed by int general_skill_buy_counts.
            try
            {
                string general_skill_buy_data = GetGDSFileData(gdsFiles[59]);
                if(!string.IsNullOrEmpty(general_skill_buy_data))
                {
                    general_skill_buy.Initialize(CSVParser.Parse(general_skill_buy_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_skill_buy));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 60, general_skill_effect.csv, keyed by int Skill_Effect_ID.
            try
            {
                string general_skill_effect_data = GetGDSFileData(gdsFiles[60]);
                if(!string.IsNullOrEmpty(general_skill_effect_data))
                {
                    general_skill_effect.Initialize(CSVParser.Parse(general_skill_effect_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_skill_effect));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 61, general_skill_levelup.csv, keyed by int skill_Level alone, unlike
            // general_skill, which also needs the id.
            try
            {
                string general_skill_levelup_data = GetGDSFileData(gdsFiles[61]);
                if(!string.IsNullOrEmpty(general_skill_levelup_data))
                {
                    general_skill_levelup.Initialize(CSVParser.Parse(general_skill_levelup_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_skill_levelup));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 62, general_stats.csv, keyed by string general_name; it closes the general_
            // group.
            try
            {
                string general_stats_data = GetGDSFileData(gdsFiles[62]);
                if(!string.IsNullOrEmpty(general_stats_data))
                {
                    general_stats.Initialize(CSVParser.Parse(general_stats_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(general_stats));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 63, growth_fund.csv, looked up with an int named fortress_lv.
            try
            {
                string growth_fund_data = GetGDSFileData(gdsFiles[63]);
                if(!string.IsNullOrEmpty(growth_fund_data))
                {
                    growth_fund.Initialize(CSVParser.Parse(growth_fund_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(growth_fund));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 64, item.csv, keyed by string item_name. shop (86) and pve_drop_limit (79)
            // also take item_name but are separate tables.
            try
            {
                string item_data = GetGDSFileData(gdsFiles[64]);
                if(!string.IsNullOrEmpty(item_data))
                {
                    item.Initialize(CSVParser.Parse(item_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(item));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 65, item_droplist.csv, keyed by int drop_id.
            try
            {
                string item_droplist_data = GetGDSFileData(gdsFiles[65]);
                if(!string.IsNullOrEmpty(item_droplist_data))
                {
                    item_droplist.Initialize(CSVParser.Parse(item_droplist_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(item_droplist));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 66, language_settings.csv, keyed by int lang_id. It is read through the same
            // mirror path as the rest; the locales folder that ClearCaChe removes is not involved
            // here.
            try
            {
                string language_settings_data = GetGDSFileData(gdsFiles[66]);
                if(!string.IsNullOrEmpty(language_settings_data))
                {
                    language_settings.Initialize(CSVParser.Parse(language_settings_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(language_settings));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 67, lucky_draw.csv, keyed by string luckydraw_type.
            try
            {
                string lucky_draw_data = GetGDSFileData(gdsFiles[67]);
                if(!string.IsNullOrEmpty(lucky_draw_data))
                {
                    lucky_draw.Initialize(CSVParser.Parse(lucky_draw_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(lucky_draw));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 68, march_team_buff.csv, keyed by string march_team_buff_id.
            try
            {
                string march_team_buff_data = GetGDSFileData(gdsFiles[68]);
                if(!string.IsNullOrEmpty(march_team_buff_data))
                {
                    march_team_buff.Initialize(CSVParser.Parse(march_team_buff_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(march_team_buff));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 69, monster_stats.csv, keyed by string monster_name.
            try
            {
                string monster_stats_data = GetGDSFileData(gdsFiles[69]);
                if(!string.IsNullOrEmpty(monster_stats_data))
                {
                    monster_stats.Initialize(CSVParser.Parse(monster_stats_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(monster_stats));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 70, multiplier.csv, keyed by a plain string parameter named key.
            try
            {
                string multiplier_data = GetGDSFileData(gdsFiles[70]);
                if(!string.IsNullOrEmpty(multiplier_data))
                {
                    multiplier.Initialize(CSVParser.Parse(multiplier_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(multiplier));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 71, mystery_shop.csv, keyed by int ware_id; its refresh table follows at 72.
            try
            {
                string mystery_shop_data = GetGDSFileData(gdsFiles[71]);
                if(!string.IsNullOrEmpty(mystery_shop_data))
                {
                    mystery_shop.Initialize(CSVParser.Parse(mystery_shop_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(mystery_shop));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 72, mystery_shop_refresh.csv, keyed by int refresh_counts.
            try
            {
                string mystery_shop_refresh_data = GetGDSFileData(gdsFiles[72]);
                if(!string.IsNullOrEmpty(mystery_shop_refresh_data))
                {
                    mystery_shop_refresh.Initialize(CSVParser.Parse(mystery_shop_refresh_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(mystery_shop_refresh));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 73, parameter.csv, keyed by string parameter_name.
            try
            {
                string parameter_data = GetGDSFileData(gdsFiles[73]);
                if(!string.IsNullOrEmpty(parameter_data))
                {
                    parameter.Initialize(CSVParser.Parse(parameter_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(parameter));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 74, payment.csv, keyed by string internal_id.
            try
            {
                string payment_data = GetGDSFileData(gdsFiles[74]);
                if(!string.IsNullOrEmpty(payment_data))
                {
                    payment.Initialize(CSVParser.Parse(payment_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(payment));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 75, payment_ui.csv, also keyed by internal_id. The two payment tables are
            // initialized separately, so one can load while the other is skipped as empty.
            try
            {
                string payment_ui_data = GetGDSFileData(gdsFiles[75]);
                if(!string.IsNullOrEmpty(payment_ui_data))
                {
                    payment_ui.Initialize(CSVParser.Parse(payment_ui_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(payment_ui));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 76, player_level.csv, keyed by int player_lv.
            try
            {
                string player_level_data = GetGDSFileData(gdsFiles[76]);
                if(!string.IsNullOrEmpty(player_level_data))
                {
                    player_level.Initialize(CSVParser.Parse(player_level_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(player_level));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 77, player_nobility.csv, keyed by int rank.
            try
            {
                string player_nobility_data = GetGDSFileData(gdsFiles[77]);
                if(!string.IsNullOrEmpty(player_nobility_data))
                {
                    player_nobility.Initialize(CSVParser.Parse(player_nobility_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(player_nobility));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 78, pve_configuration.csv, keyed by string pve_tile_name. InitGDSForMapEditor
            // also loads this table, but from the raw path and without post-processing.
            try
            {
                string pve_configuration_data = GetGDSFileData(gdsFiles[78]);
                if(!string.IsNullOrEmpty(pve_configuration_data))
                {
                    pve_configuration.Initialize(CSVParser.Parse(pve_configuration_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(pve_configuration));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 79, pve_drop_limit.csv, keyed by string item_name.
            try
            {
                string pve_drop_limit_data = GetGDSFileData(gdsFiles[79]);
                if(!string.IsNullOrEmpty(pve_drop_limit_data))
                {
                    pve_drop_limit.Initialize(CSVParser.Parse(pve_drop_limit_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(pve_drop_limit));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 80, pve_unitformation.csv, the only table with a three-part key: tile name,
            // tile level and squad order.
            try
            {
                string pve_unitformation_data = GetGDSFileData(gdsFiles[80]);
                if(!string.IsNullOrEmpty(pve_unitformation_data))
                {
                    pve_unitformation.Initialize(CSVParser.Parse(pve_unitformation_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(pve_unitformation));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 81, quest.csv, keyed by int quest_id.
            try
            {
                string quest_data = GetGDSFileData(gdsFiles[81]);
                if(!string.IsNullOrEmpty(quest_data))
                {
                    quest.Initialize(CSVParser.Parse(quest_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(quest));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 82, research.csv, keyed by research_name and research_level together.
            try
            {
                string research_data = GetGDSFileData(gdsFiles[82]);
                if(!string.IsNullOrEmpty(research_data))
                {
                    research.Initialize(CSVParser.Parse(research_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(research));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 83, resource_tile.csv, keyed by resource_tile_name and resource_field_level
            // together.
            try
            {
                string resource_tile_data = GetGDSFileData(gdsFiles[83]);
                if(!string.IsNullOrEmpty(resource_tile_data))
                {
                    resource_tile.Initialize(CSVParser.Parse(resource_tile_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(resource_tile));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 84, secondary_city.csv, keyed by int secondary_city_id.
            try
            {
                string secondary_city_data = GetGDSFileData(gdsFiles[84]);
                if(!string.IsNullOrEmpty(secondary_city_data))
                {
                    secondary_city.Initialize(CSVParser.Parse(secondary_city_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(secondary_city));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 85, sevendays_login.csv, keyed by int login_day.
            try
            {
                string sevendays_login_data = GetGDSFileData(gdsFiles[85]);
                if(!string.IsNullOrEmpty(sevendays_login_data))
                {
                    sevendays_login.Initialize(CSVParser.Parse(sevendays_login_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(sevendays_login));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 86, shop.csv, keyed by string item_name.
            try
            {
                string shop_data = GetGDSFileData(gdsFiles[86]);
                if(!string.IsNullOrEmpty(shop_data))
                {
                    shop.Initialize(CSVParser.Parse(shop_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(shop));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 87, tournament_rule_flagplacing.csv, the first of the four tournament_rule
            // tables at 87 to 90, each keyed by string rule_id.
            try
            {
                string tournament_rule_flagplacing_data = GetGDSFileData(gdsFiles[87]);
                if(!string.IsNullOrEmpty(tournament_rule_flagplacing_data))
                {
                    tournament_rule_flagplacing.Initialize(CSVParser.Parse(tournament_rule_flagplacing_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(tournament_rule_flagplacing));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 88, tournament_rule_gather.csv, keyed by rule_id.
            try
            {
                string tournament_rule_gather_data = GetGDSFileData(gdsFiles[88]);
                if(!string.IsNullOrEmpty(tournament_rule_gather_data))
                {
                    tournament_rule_gather.Initialize(CSVParser.Parse(tournament_rule_gather_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(tournament_rule_gather));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 89, tournament_rule_general_enhance.csv, keyed by rule_id.
            try
            {
                string tournament_rule_general_enhance_data = GetGDSFileData(gdsFiles[89]);
                if(!string.IsNullOrEmpty(tournament_rule_general_enhance_data))
                {
                    tournament_rule_general_enhance.Initialize(CSVParser.Parse(tournament_rule_general_enhance_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(tournament_rule_general_enhance));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 90, tournament_rule_general_exp.csv, keyed by rule_id.
            try
            {
                string tournament_rule_general_exp_data = GetGDSFileData(gdsFiles[90]);
                if(!string.IsNullOrEmpty(tournament_rule_general_exp_data))
                {
                    tournament_rule_general_exp.Initialize(CSVParser.Parse(tournament_rule_general_exp_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(tournament_rule_general_exp));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 91, troop_stats.csv, keyed by troop_name and troop_level together.
            try
            {
                string troop_stats_data = GetGDSFileData(gdsFiles[91]);
                if(!string.IsNullOrEmpty(troop_stats_data))
                {
                    troop_stats.Initialize(CSVParser.Parse(troop_stats_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(troop_stats));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }


            // Index 92, vip.csv, the last entry of gdsFiles. Getting past this block without an
            // exception is the only path on which every table was at least attempted.
            try
            {
                string vip_data = GetGDSFileData(gdsFiles[92]);
                if(!string.IsNullOrEmpty(vip_data))
                {
                    vip.Initialize(CSVParser.Parse(vip_data, CSVParser.OrientationMode.MirroringHorizontal).data);
                    GDSClassPostProcessor(typeof(vip));
                }
            }
            catch(Exception e)
            {
                LogException(e);
                isDataCorrupted = true;
                yield break;
            }
        }

        /// <summary>
        /// Each Get method forwards its key unchanged to the matching type's static GetInstance.
        /// What comes back for an unknown key, or for a table that InitGDSData skipped or never
        /// reached, depends on that type. Only InitGDSData fills these tables, except
        /// pve_configuration, which InitGDSForMapEditor can also fill.
        /// </summary>
        public alliance Getalliance(int alliance_level)
        {
            return alliance.GetInstance(alliance_level);
        }
        public alliance_contribute Getalliance_contribute(int contribute_id)
        {
            return alliance_contribute.GetInstance(contribute_id);
        }
        public alliance_shop Getalliance_shop(int ware_id)
        {
            return alliance_shop.GetInstance(ware_id);
        }
        public border_fortress_reward Getborder_fortress_reward(string reward_id)
        {
            return border_fortress_reward.GetInstance(reward_id);
        }
        public border_fortress_rule Getborder_fortress_rule(string tile_id)
        {
            return border_fortress_rule.GetInstance(tile_id);
        }
        public border_fortress_score Getborder_fortress_score(string quest_type)
        {
            return border_fortress_score.GetInstance(quest_type);
        }
        public buff_table Getbuff_table(int buff_id)
        {
            return buff_table.GetInstance(buff_id);
        }
        public building_archercamp Getbuilding_archercamp(int archercamp_lv)
        {
            return building_archercamp.GetInstance(archercamp_lv);
        }
        public building_cavalrycamp Getbuilding_cavalrycamp(int cavalrycamp_lv)
        {
            return building_cavalrycamp.GetInstance(cavalrycamp_lv);
        }
        public building_farm Getbuilding_farm(int farm_lv)
        {
            return building_farm.GetInstance(farm_lv);
        }
        public building_fortress Getbuilding_fortress(int fortress_lv)
        {
            return building_fortress.GetInstance(fortress_lv);
        }
        public building_hallofwar Getbuilding_hallofwar(int hallofwar_lv)
        {
            return building_hallofwar.GetInstance(hallofwar_lv);
        }
        public building_home Getbuilding_home(int home_lv)
        {
            return building_home.GetInstance(home_lv);
        }
        public building_infantrycamp Getbuilding_infantrycamp(int infantrycamp_lv)
        {
            return building_infantrycamp.GetInstance(infantrycamp_lv);
        }
        public building_loggingcamp Getbuilding_loggingcamp(int loggingcamp_lv)
        {
            return building_loggingcamp.GetInstance(loggingcamp_lv);
        }
        public building_market Getbuilding_market(int market_lv)
        {
            return building_market.GetInstance(market_lv);
        }
        public building_officerquarter Getbuilding_officerquarter(int officerquarter_lv)
        {
            return building_officerquarter.GetInstance(officerquarter_lv);
        }
        public building_pikemancamp Getbuilding_pikemancamp(int pikemancamp_lv)
        {
            return building_pikemancamp.GetInstance(pikemancamp_lv);
        }
        public building_rallypoint Getbuilding_rallypoint(int rallypoint_level)
        {
            return building_rallypoint.GetInstance(rallypoint_level);
        }
        /// <summary>
        /// The one building lookup keyed by a name string instead of a level.
        /// </summary>
        public building_relatetroop Getbuilding_relatetroop(string building_name)
        {
            return building_relatetroop.GetInstance(building_name);
        }
        public building_researchcenter Getbuilding_researchcenter(int researchcenter_lv)
        {
            return building_researchcenter.GetInstance(researchcenter_lv);
        }
        public building_secondary_archergeneralstatue Getbuilding_secondary_archergeneralstatue(int secondary_archergeneralstatue_lv)
        {
            return building_secondary_archergeneralstatue.GetInstance(secondary_archergeneralstatue_lv);
        }
        public building_secondary_cavalrygeneralstatue Getbuilding_secondary_cavalrygeneralstatue(int secondary_cavalrygeneralstatue_lv)
        {
            return building_secondary_cavalrygeneralstatue.GetInstance(secondary_cavalrygeneralstatue_lv);
        }
        public building_secondary_farm Getbuilding_secondary_farm(int secondary_farm_lv)
        {
            return building_secondary_farm.GetInstance(secondary_farm_lv);
        }
        public building_secondary_home Getbuilding_secondary_home(int secondary_home_lv)
        {
            return building_secondary_home.GetInstance(secondary_home_lv);
        }
        public building_secondary_infantrygeneralstatue Getbuilding_secondary_infantrygeneralstatue(int secondary_infantrygeneralstatue_lv)
        {
            return building_secondary_infantrygeneralstatue.GetInstance(secondary_infantrygeneralstatue_lv);
        }
        public building_secondary_loggingcamp Getbuilding_secondary_loggingcamp(int secondary_loggingcamp_lv)
        {
            return building_secondary_loggingcamp.GetInstance(secondary_loggingcamp_lv);
        }
        public building_secondary_marchcenter Getbuilding_secondary_marchcenter(int secondary_marchcenter_lv)
        {
            return building_secondary_marchcenter.GetInstance(secondary_marchcenter_lv);
        }
        public building_secondary_pikemangeneralstatue Getbuilding_secondary_pikemangeneralstatue(int secondary_pikemangeneralstatue_lv)
        {
            return building_secondary_pikemangeneralstatue.GetInstance(secondary_pikemangeneralstatue_lv);
        }
        public building_secondary_productionstatue Getbuilding_secondary_productionstatue(int secondary_productionstatue_lv)
        {
            return building_secondary_productionstatue.GetInstance(secondary_productionstatue_lv);
        }
        public building_secondary_robcenter Getbuilding_secondary_robcenter(int secondary_robcenter_lv)
        {
            return building_secondary_robcenter.GetInstance(secondary_robcenter_lv);
        }
        public building_secondary_storeroom Getbuilding_secondary_storeroom(int secondary_storeroom_lv)
        {
            return building_secondary_storeroom.GetInstance(secondary_storeroom_lv);
        }
        public building_secondary_trainingpitch Getbuilding_secondary_trainingpitch(int secondary_trainingpitch_lv)
        {
            return building_secondary_trainingpitch.GetInstance(secondary_trainingpitch_lv);
        }
        public building_secondary_transportfield Getbuilding_secondary_transportfield(int secondary_transportfield_lv)
        {
            return building_secondary_transportfield.GetInstance(secondary_transportfield_lv);
        }
        public building_secondary_turret Getbuilding_secondary_turret(int secondary_turret_lv)
        {
            return building_secondary_turret.GetInstance(secondary_turret_lv);
        }
        public building_sentry Getbuilding_sentry(int sentry_level)
        {
            return building_sentry.GetInstance(sentry_level);
        }
        public building_storehouse Getbuilding_storehouse(int storehouse_lv)
        {
            return building_storehouse.GetInstance(storehouse_lv);
        }
        public building_wall Getbuilding_wall(int wall_lv)
        {
            return building_wall.GetInstance(wall_lv);
        }
        public buy_stamina_times Getbuy_stamina_times(int stamina_times)
        {
            return buy_stamina_times.GetInstance(stamina_times);
        }
        public camp_reward Getcamp_reward(int camp_id)
        {
            return camp_reward.GetInstance(camp_id);
        }
        public city_block Getcity_block(int block)
        {
            return city_block.GetInstance(block);
        }
        /// <summary>
        /// Two-part key, name first and level second, passed to city_building.GetInstance in that
        /// order.
        /// </summary>
        public city_building Getcity_building(string name, int level)
        {
            return city_building.GetInstance(name, level);
        }
        public citywar_buff_tile Getcitywar_buff_tile(string buff_tile_id)
        {
            return citywar_buff_tile.GetInstance(buff_tile_id);
        }
        public citywar_tile Getcitywar_tile(string tile_id)
        {
            return citywar_tile.GetInstance(tile_id);
        }
        public daily_quest_pond Getdaily_quest_pond(string daily_quest_name)
        {
            return daily_quest_pond.GetInstance(daily_quest_name);
        }
        public daily_quest_quality Getdaily_quest_quality(int quest_quality)
        {
            return daily_quest_quality.GetInstance(quest_quality);
        }
        public daily_quest_stars Getdaily_quest_stars(string quest_stars_name)
        {
            return daily_quest_stars.GetInstance(quest_stars_name);
        }
        public dailyactivity_quest Getdailyactivity_quest(string dailyactivity_name)
        {
            return dailyactivity_quest.GetInstance(dailyactivity_name);
        }
        public dailyactivity_reward Getdailyactivity_reward(string dailyactivity_reward_name)
        {
            return dailyactivity_reward.GetInstance(dailyactivity_reward_name);
        }
        public first_recharge Getfirst_recharge(string first_recharge_id)
        {
            return first_recharge.GetInstance(first_recharge_id);
        }
        public function_unlock Getfunction_unlock(string unlock_function)
        {
            return function_unlock.GetInstance(unlock_function);
        }
        public general_combo Getgeneral_combo(int general_combo_id)
        {
            return general_combo.GetInstance(general_combo_id);
        }
        /// <summary>
        /// Level first, then quality. Both are int, so swapping the arguments compiles without
        /// complaint.
        /// </summary>
        public general_evolve Getgeneral_evolve(int generl_revolution_level, int general_quality)
        {
            return general_evolve.GetInstance(generl_revolution_level, general_quality);
        }
        public general_fragment_state Getgeneral_fragment_state(string general_fragment_name)
        {
            return general_fragment_state.GetInstance(general_fragment_name);
        }
        /// <summary>
        /// Same int pair and order as Getgeneral_evolve; the compiler cannot catch swapped
        /// arguments here either.
        /// </summary>
        public general_growth Getgeneral_growth(int generl_gowth_level, int general_quality)
        {
            return general_growth.GetInstance(generl_gowth_level, general_quality);
        }
        public general_illustrations Getgeneral_illustrations(string general_collection_effect_name)
        {
            return general_illustrations.GetInstance(general_collection_effect_name);
        }
        public general_level Getgeneral_level(int general_lv)
        {
            return general_level.GetInstance(general_lv);
        }
        public general_reborn Getgeneral_reborn(int general_quality)
        {
            return general_reborn.GetInstance(general_quality);
        }
        /// <summary>
        /// Skill_ID then Skill_Level, both int and forwarded in that order.
        /// </summary>
        public general_skill Getgeneral_skill(int Skill_ID, int Skill_Level)
        {
            return general_skill.GetInstance(Skill_ID, Skill_Level);
        }
        public general_skill_buy Getgeneral_skill_buy(int general_skill_buy_counts)
        {
            return general_skill_buy.GetInstance(general_skill_buy_counts);
        }
        public general_skill_effect Getgeneral_skill_effect(int Skill_Effect_ID)
        {
            return general_skill_effect.GetInstance(Skill_Effect_ID);
        }
        public general_skill_levelup Getgeneral_skill_levelup(int skill_Level)
        {
            return general_skill_levelup.GetInstance(skill_Level);
        }
        public general_stats Getgeneral_stats(string general_name)
        {
            return general_stats.GetInstance(general_name);
        }
        /// <summary>
        /// Queried with a fortress_lv argument, yet only growth_fund.GetInstance is called;
        /// building_fortress is not consulted.
        /// </summary>
        public growth_fund Getgrowth_fund(int fortress_lv)
        {
            return growth_fund.GetInstance(fortress_lv);
        }
        public item Getitem(string item_name)
        {
            return item.GetInstance(item_name);
        }
        public item_droplist Getitem_droplist(int drop_id)
        {
            return item_droplist.GetInstance(drop_id);
        }
        public language_settings Getlanguage_settings(int lang_id)
        {
            return language_settings.GetInstance(lang_id);
        }
        public lucky_draw Getlucky_draw(string luckydraw_type)
        {
            return lucky_draw.GetInstance(luckydraw_type);
        }
        public march_team_buff Getmarch_team_buff(string march_team_buff_id)
        {
            return march_team_buff.GetInstance(march_team_buff_id);
        }
        public monster_stats Getmonster_stats(string monster_name)
        {
            return monster_stats.GetInstance(monster_name);
        }
        public multiplier Getmultiplier(string key)
        {
            return multiplier.GetInstance(key);
        }
        public mystery_shop Getmystery_shop(int ware_id)
        {
            return mystery_shop.GetInstance(ware_id);
        }
        public mystery_shop_refresh Getmystery_shop_refresh(int refresh_counts)
        {
            return mystery_shop_refresh.GetInstance(refresh_counts);
        }
        public parameter Getparameter(string parameter_name)
        {
            return parameter.GetInstance(parameter_name);
        }
        public payment Getpayment(string internal_id)
        {
            return payment.GetInstance(internal_id);
        }
        public payment_ui Getpayment_ui(string internal_id)
        {
            return payment_ui.GetInstance(internal_id);
        }
        public player_level Getplayer_level(int player_lv)
        {
            return player_level.GetInstance(player_lv);
        }
        public player_nobility Getplayer_nobility(int rank)
        {
            return player_nobility.GetInstance(rank);
        }
        /// <summary>
        /// Works after either InitGDSData or InitGDSForMapEditor has filled pve_configuration.
        /// </summary>
        public pve_configuration Getpve_configuration(string pve_tile_name)
        {
            return pve_configuration.GetInstance(pve_tile_name);
        }
        public pve_drop_limit Getpve_drop_limit(string item_name)
        {
            return pve_drop_limit.GetInstance(item_name);
        }
        /// <summary>
        /// Three-part key forwarded in order: tile name, tile level, then squad order.
        /// </summary>
        public pve_unitformation Getpve_unitformation(string pve_tile_name, int pve_tile_level, int monster_squad_order)
        {
            return pve_unitformation.GetInstance(pve_tile_name, pve_tile_level, monster_squad_order);
        }
        public quest Getquest(int quest_id)
        {
            return quest.GetInstance(quest_id);
        }
        /// <summary>
        /// Name and level are forwarded together, in that order.
        /// </summary>
        public research Getresearch(string research_name, int research_level)
        {
            return research.GetInstance(research_name, research_level);
        }
        /// <summary>
        /// Tile name then field level, in the order GetInstance receives them.
        /// </summary>
        public resource_tile Getresource_tile(string resource_tile_name, int resource_field_level)
        {
            return resource_tile.GetInstance(resource_tile_name, resource_field_level);
        }
        public secondary_city Getsecondary_city(int secondary_city_id)
        {
            return secondary_city.GetInstance(secondary_city_id);
        }
        public sevendays_login Getsevendays_login(int login_day)
        {
            return sevendays_login.GetInstance(login_day);
        }
        public shop Getshop(string item_name)
        {
            return shop.GetInstance(item_name);
        }
        public tournament_rule_flagplacing Gettournament_rule_flagplacing(string rule_id)
        {
            return tournament_rule_flagplacing.GetInstance(rule_id);
        }
        public tournament_rule_gather Gettournament_rule_gather(string rule_id)
        {
            return tournament_rule_gather.GetInstance(rule_id);
        }
        public tournament_rule_general_enhance Gettournament_rule_general_enhance(string rule_id)
        {
            return tournament_rule_general_enhance.GetInstance(rule_id);
        }
        public tournament_rule_general_exp Gettournament_rule_general_exp(string rule_id)
        {
            return tournament_rule_general_exp.GetInstance(rule_id);
        }
        /// <summary>
        /// Troop name then level.
        /// </summary>
        public troop_stats Gettroop_stats(string troop_name, int troop_level)
        {
            return troop_stats.GetInstance(troop_name, troop_level);
        }
        /// <summary>
        /// Last lookup, for the vip table loaded by the final block of InitGDSData at index 92.
        /// </summary>
        public vip Getvip(int vip_level)
        {
            return vip.GetInstance(vip_level);
        }
    }
}
