/*
 * Covers the data layer: GDSMgr's SQLite dump read back by a fresh GDSMgr, the CSV parser and its
 * cell helpers, a generated table filled from a CSV file, and DI18n lookups. The cache test
 * reaches GDSMgr's non-public methods through reflection, and DbAccess.Clear in its finally block
 * resets the database state the test leaves behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GDSKit;
using proto_structs;
using Xunit;

public class GdsCacheTests
{
	/// <summary>
	/// Looks up an instance non-public method by name alone and invokes it on target. If the method
	/// throws, Invoke wraps the exception in a TargetInvocationException.
	/// </summary>
	static object Call(object target, string method, params object[] args)
	{
		MethodInfo m = typeof(GDSMgr).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic);
		return m.Invoke(target, args);
	}

	/// <summary>
	/// Builds a vip row with a single reward of type 6 and a fixed food speed, so the values read
	/// back can be compared field by field.
	/// </summary>
	static vip Vip(int level, int gold, string rewardName, int quantity)
	{
		var reward = new vip.composed_vip_reward_content { reward_type = 6, reward_name = rewardName, item_quantity = quantity };
		return new vip { vip_level = level, need_recharge_gold = gold, food_production_speed = 0.02f, vip_reward_content = new[] { reward } };
	}

	[Fact]
	public void RowsDumpedToTheSqliteCacheAreReadBackByKey()
	{
		TestEnv.EnsureApp();
		try
		{
			// CheckDBValidity on a missing dump: make the folder, deploy an empty database.
			var writer = new GDSMgr();
			App.FileMgr.CreateDirIfNotExist("gdsdump");
			Call(writer, "DeployEmptyDB");
			// What a table hands over in TransitionToExternalMode: its keys and rows.
			Call(writer, "DumpGDSToDB", typeof(vip), new List<string> { "1", "2" },
				new List<object> { Vip(1, 100, "silver", 2000), Vip(2, 400, "food", 3000) });
			// The dump goes under persistentDataPath/gdsdump, in a file whose name is fixed by
			// GDSMgr.
			Assert.True(File.Exists(Path.Combine(UnityEngine.Application.persistentDataPath, "gdsdump", "v011_gdsdump.sqdb")));

			// Another GDSMgr has nothing cached in memory: the row comes from SQLite.
			var row = (vip)Call(new GDSMgr(), "GetGDSFromDB", typeof(vip), "2");
			Assert.Equal(2, row.vip_level);
			Assert.Equal(400, row.need_recharge_gold);
			Assert.Equal(0.02f, row.food_production_speed);
			Assert.Equal("food", row.vip_reward_content[0].reward_name);
			Assert.Equal(3000, row.vip_reward_content[0].item_quantity);
		}
		finally
		{
			DbAccess.Clear();
		}
	}
}

public class CsvTests
{
	[Fact]
	public void QuotedCellsKeepCommasQuotesAndLineBreaks()
	{
		// Traced through the parser: the leading BOM is dropped. In row 1 the quoted cell keeps
		// its comma and its line feed, and the doubled quotes become single quotes. The blank CRLF
		// line yields no row, and row 2's empty last cell stays as an empty string, which gives
		// exactly two data rows.
		string text = "\uFEFFid,name,text\r\n1,a,\"x, \"\"y\"\"\nz\"\r\n\r\n2,b,\r\n";

		CSVParser.Result r = CSVParser.Parse(text, CSVParser.OrientationMode.MirroringHorizontal);

		Assert.Equal(new[] { "id", "name", "text" }, r.header);
		Assert.Equal(2, r.data.Count);
		Assert.Equal(new[] { "1", "a", "x, \"y\"\nz" }, r.data[0]);
		Assert.Equal(new[] { "2", "b", "" }, r.data[1]);
	}

	[Fact]
	public void StructListSplitsBySemicolonThenBar()
	{
		string cell = "6|silver|500;4|food|500";

		string[] structs = CSVParser.GetAsStructArray(cell);
		Assert.Equal(new[] { "6|silver|500", "4|food|500" }, structs);
		Assert.Equal(new[] { "4", "food", "500" }, CSVParser.GetAsMetaArray(structs[1]));
		// Empty cells give empty arrays rather than one empty element, and GetAsInt on an empty
		// cell gives 0.
		Assert.Empty(CSVParser.GetAsStructArray(""));
		Assert.Empty(CSVParser.GetAsMetaArray(""));
		Assert.Equal(0, CSVParser.GetAsInt(""));
		Assert.Equal(0.05f, CSVParser.GetAsFloat("0.05"));
	}

	[Fact]
	public void GdsTableLoadsItsStructListsFromTheDataFile()
	{
		string text = File.ReadAllText(Path.Combine(TestEnv.BaseDir, "data", "gds", "camp_reward.csv"));
		// The table has to be initialised from the parsed rows before Getcamp_reward can return
		// key 0. Each reward cell is split into the struct list that is checked below.
		camp_reward.Initialize(CSVParser.Parse(text, CSVParser.OrientationMode.MirroringHorizontal).data);

		camp_reward row = new GDSMgr().Getcamp_reward(0);
		Assert.Equal(2, row.camp_reward_content.Length);
		Assert.Equal(7, row.camp_reward_content[0].reward_type);
		Assert.Equal("gold", row.camp_reward_content[0].reward_name);
		Assert.Equal(100, row.camp_reward_content[0].reward_quantity);
		Assert.Equal("speedup_1h", row.camp_reward_content[1].reward_name);
	}
}

public class LocaleTests
{
	[Fact]
	public void TextOfAKeyFillsItsParametersAndAMissingKeyGivesTheKey()
	{
		// The table is cleared before English is loaded, so that text loaded by earlier tests is
		// not used here.
		DI18n.Clear();
		DI18n.Load(Locale.EN);

		Assert.Equal("You are not on Wi-Fi. Download 12.5 MB of game data over mobile data?",
			DI18n.T("dialog.wifi_check", new Hashtable { { "data_size", 12.5 } }));
		// An unknown key comes back unchanged, whether or not parameters are passed.
		Assert.Equal("no.such.key", DI18n.T("no.such.key"));
		Assert.Equal("no.such.key", DI18n.T("no.such.key", new Hashtable { { "x", 1 } }));
	}
}
