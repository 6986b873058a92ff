/*
 * Drives the game's own screens and its file mirror through the test host, and checks what each
 * one shows or does. The dialog tests open a screen, wait in Opened until its view is active, and
 * press buttons by running their onClick delegates or sending OnClick. They then assert on labels,
 * on posted events and on whether the dialog closed. Each UI test closes what it opened in a
 * finally block, so later tests do not find it still open. The mirror tests give FileMirror a
 * folder of their own, seed descriptor and storage files, and check which files a sync or a local
 * start-up keeps.
 */
using System;
using System.IO;
using GameServerStandIn;
using proto_structs;
using UnityEngine;
using Xunit;

/// <summary>
/// The console menu of the main chrome, the screens around the start (intro video, announcement, the stream
/// confirmations).
/// </summary>
public class ConsoleAndStartTests
{
	static T Opened<T>() where T : Component
	{
		// The assignment inside the lambda keeps the last instance found, so the caller gets the
		// object that passed the check.
		T found = null;
		Assert.True(TestEnv.FramesUntil(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null && found.gameObject.activeInHierarchy, 300, 5),
			typeof(T).Name + " did not open");
		// Thirty more frames let the opening animation finish before the caller presses any
		// buttons.
		TestEnv.Frames(30);
		return found;
	}

	[Fact]
	public void ConsoleMenuOpensTheReportBoxFromItsChatTabsAndRefusesALockedSquad()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo");
			w.ConnectClient(aldo);
			// The squads, as the login pushes them.
			App.SocketMgr.FakeDispatch(common.ResponseId.MARCH_TEAM_LIST, EcoMessages.Teams(w.State, aldo));
			// The menu is instantiated from its prefab rather than opened through GUIMgr, so the
			// test attaches its mediator itself and removes and destroys the menu in finally.
			var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("MainChrome/ConsoleMenu"));
			Utils.AddChildAndReset(App.GUIMgr.uiContainer, go, false);
			var menu = go.GetComponent<ConsoleMenu>();
			try
			{
				menu.InitMenu(null);
				App.Game.AttachMediator<ConsoleMenuMediator>(go);
				// The right button switches the menu to its chat tabs and hides the squad list.
				EventDelegate.Execute(menu.rightButton.GetComponent<UIButton>().onClick);
				Assert.Equal(ConsoleMenu.ConsoleMenuState.Chat, menu.State);
				Assert.False(menu.marchTeamMenu.gameObject.activeSelf);
				Assert.Equal(DI18n.T("button.reports"), menu.chatMenu.items[1].GetComponent<ConsoleNavigationChatMenuItem>().lblName.text);

				// Entry 1 of the chat tabs is the reports entry, as the label check above
				// confirms.
				menu.chatMenu.items[1].SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				Assert.True(TestEnv.FramesUntil(() => menu.contentRoot.activeSelf && menu.contentRoot.GetComponentInChildren<ReportboxView>() != null, 300, 5),
					"the report box did not open");
				Assert.False(menu.Folded);

				// Back to the squads: the second one waits for the Hall of War.
				EventDelegate.Execute(menu.leftButton.GetComponent<UIButton>().onClick);
				Assert.True(menu.Folded);
				menu.marchTeamMenu.items[1].SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				ConfirmationDialog box = Opened<ConfirmationDialog>();
				// The expected text is built from the proxy's unlock level for squad 2, so the
				// check follows the table instead of a fixed level.
				var need = new System.Collections.Generic.Dictionary<string, object> { { "hallofwar_level", App.ProxyMgr.MarchTeamProxy.GetUnlockSquadBuildingLv(2) } };
				Assert.Equal(DI18n.T("popup.march-team-locked", need), box.lblMessage.text);
			}
			finally
			{
				App.Game.RemoveMediator(go);
				UnityEngine.Object.Destroy(go);
				TestEnv.CloseDialogsLeftOpen();
			}
		}
	}

	[Fact]
	public void IntroVideoShowsTheSkipTipOnATapAndClosesWhenTheVideoEnds()
	{
		TestEnv.EnsureGui();
		// The log listens from before the dialog opens, so it also catches the preload event
		// posted while the dialog is opening.
		var log = new EventLog(App.EventMgr, EventId.IntroVideoPreloadLoadScene, EventId.IntroVideoClose);
		try
		{
			App.GUIMgr.OpenDialog(GUIDialogId.IntroVideoDialog, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			IntroVideoDialog dlg = Opened<IntroVideoDialog>();
			// A tap only shows the skip tip. The dialog closes on its own once the video ends,
			// which the test waits up to 600 frames for.
			dlg.OnClick();
			Assert.Equal(DI18n.T("cg.skip_intro"), dlg.TipsLabel.GetComponent<UILabel>().text);
			Assert.True(log.Has(EventId.IntroVideoPreloadLoadScene));
			Assert.False(log.Has(EventId.IntroVideoClose));

			Assert.True(TestEnv.FramesUntil(() => log.Has(EventId.IntroVideoClose), 600, 5), "the video did not close");
			Assert.Null(App.GUIMgr.GetDialog(GUIDialogId.IntroVideoDialog));
		}
		finally
		{
			log.Stop();
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	[Fact]
	public void AnnouncementShowsTheNoticeAndItsConfirmLetsTheLoginGoOn()
	{
		TestEnv.EnsureGui();
		var log = new EventLog(App.EventMgr, EventId.OnAnnounceOkClick);
		try
		{
			App.GUIMgr.OpenDialog(GUIDialogId.Announcement, new Announcement { content = "Maintenance at noon." }, null, null,
				GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			AnnouncementDialog dlg = Opened<AnnouncementDialog>();
			// The dialog puts two spaces in front of the announcement's content.
			Assert.Equal("  Maintenance at noon.", dlg.lblStyle1Content.text);
			Assert.Equal(DI18n.T("dialog.notice.title"), dlg.lblDialogTitle.text);
			EventDelegate.Execute(dlg.transform.Find("btnConfirm").GetComponent<UIButton>().onClick);
			Assert.True(log.Has(EventId.OnAnnounceOkClick));
			Assert.True(TestEnv.FramesUntil(() => App.GUIMgr.GetDialog(GUIDialogId.Announcement) == null, 300, 5));
		}
		finally
		{
			log.Stop();
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	[Fact]
	public void StreamConfirmRunsItsActionWhenTappedAndTheDoubleConfirmItsChoice()
	{
		TestEnv.EnsureGui();
		bool confirmed = false, cancelled = false;
		App.GUIMgr.OpenStreamConfirm(DI18n.T("popup.poor_connection"), () => confirmed = true);
		StreamConfirmView one = Opened<StreamConfirmView>();
		Assert.Equal(DI18n.T("popup.poor_connection"), one.lblConfirm.text);
		// Invokes the mask's click listener directly, as a tap outside the text would.
		UIEventListener.Get(one.sprMask).onClick(one.sprMask);
		Assert.True(confirmed);
		// Unity's overloaded equality makes the destroyed view compare equal to null.
		Assert.True(TestEnv.FramesUntil(() => one == null, 30, 5), "the confirmation stayed");

		// Item2 is the confirm action and Item3 the cancel action. Since confirmed is still true
		// from the first dialog, a true value after Cancel shows the confirm action did not run.
		var choice = new Tupple<string, Action, Action> { Item1 = "Download 3 MB?", Item2 = () => confirmed = false, Item3 = () => cancelled = true };
		App.GUIMgr.OpenStreamDoubleConfirm(choice);
		StreamDoubleConfirmView two = Opened<StreamDoubleConfirmView>();
		Assert.Equal(DI18n.T("button.cancel"), two.lblCancel.text);
		EventDelegate.Execute(two.btnCancel.onClick);
		Assert.True(cancelled);
		Assert.True(confirmed);
		Assert.True(TestEnv.FramesUntil(() => two == null, 30, 5), "the double confirmation stayed");
	}
	/// <summary>The mirror's folders under a folder of the test's own, so the game's own mirror stays as it is.</summary>
	sealed class MirrorPaths : PathResolver
	{
		/// <summary>
		/// A fresh GUID folder under TestEnv.BaseDir keeps each instance's files apart from other
		/// tests and from the game's mirror.
		/// </summary>
		readonly string m_Root = Path.Combine(TestEnv.BaseDir, "mirror-" + Guid.NewGuid().ToString("N"));
		public override string RootPath { get { return m_Root; } }
		public override string DescriptorPath { get { return Path.Combine(m_Root, "descriptor"); } }
		public override string StoragePath { get { return Path.Combine(m_Root, "storage"); } }
		/// <summary>
		/// Each category gets its lowercased enum name as a folder, for example GDS becomes
		/// raw/gds.
		/// </summary>
		public override string RawPath(FileMirrorDef.FileCategory category) { return Path.Combine(m_Root, "raw", category.ToString().ToLower()); }
		public override string DescriptorFilePath(string name) { return Path.Combine(DescriptorPath, name); }
		public override string StorageFilePath(string name) { return Path.Combine(StoragePath, name); }
		public override string RawFilePath(FileMirrorDef.FileCategory category, string name) { return Path.Combine(RawPath(category), name); }
	}

	[Fact]
	public void ANewDescriptorWhoseFilesAreAllStoredIsKeptAndNoFileIsClearedUnasked()
	{
		TestEnv.EnsureApp();
		var paths = new MirrorPaths();
		string prefix = FileMirror.DescriptorPrefix(FileMirrorDef.FileCategory.GDS, "1");
		// The last sync's descriptor lists two tables; the server's new one drops the second, so nothing is to download.
		App.FileMgr.WriteTextFile(paths.DescriptorFilePath(prefix + "_old.dat"), "{\"a.csv\":\"aaaa_3\",\"b.csv\":\"bbbb_3\"}");
		App.FileMgr.WriteTextFile(paths.StorageFilePath("aaaa_3.dat"), "abc");
		App.FileMgr.WriteTextFile(paths.StorageFilePath("bbbb_3.dat"), "def");
		// A stored file no descriptor lists, left alone by a sync that isn't asked to clear.
		App.FileMgr.WriteTextFile(paths.StorageFilePath("cccc_3.dat"), "ghi");
		// The listener answers every request with the one-entry descriptor. A request count of 1
		// shows that only the descriptor was fetched.
		using (var server = new LogListener { Answer = "{\"a.csv\":\"aaaa_3\"}" })
		{
			var mirror = new FileMirror(App.FileMgr, paths);
			// With clearRedundant false, cccc_3.dat, which no descriptor lists, must survive the
			// sync.
			var request = new FileSynchronizeRequest { clearRedundant = false };
			request.remoteInfos.Add(new RemoteDescriptorInfo(FileMirrorDef.FileCategory.GDS, "/gds/index.json", "new", "1")
			{
				descriptorUrlPatcher = url => "http://" + server.HostPort + url,
				storageUrlPatcher = (name, url) => "http://" + server.HostPort + "/gds/" + name + "/" + url,
				remedyStorageUrlPatcher = (name, url) => "http://" + server.HostPort + "/gds/" + name + "/" + url,
			});
			// The sync runs as a task on App.TaskMgr, and frames are run until it reports success.
			App.TaskMgr.Exec(mirror.PerformSyncRequest(request));
			Assert.True(TestEnv.FramesUntil(() => request.isSuccess, 300, 5), "the sync did not finish");
			Assert.Equal(1, server.Count);
		}
		// The kept descriptor is stored under the remote info's "new" name, next to the old one.
		Assert.Equal("{\"a.csv\":\"aaaa_3\"}", App.FileMgr.ReadAsText(paths.DescriptorFilePath(prefix + "_new.dat"), null, false));
		Assert.True(File.Exists(paths.StorageFilePath("cccc_3.dat")));
	}

	[Fact]
	public void ALocalBundleDescriptorWithAFileGoneAndNoneShippedWaitsForTheDownload()
	{
		var paths = new MirrorPaths();
		// This test reads and writes files only, so it uses a FileMgr of its own and does not
		// start the app.
		var fileMgr = new FileMgr();
		// The bundles' descriptor of an earlier sync whose file never came.
		fileMgr.WriteTextFile(paths.DescriptorFilePath(FileMirror.DescriptorPrefix(FileMirrorDef.FileCategory.ASSET_BUNDLE, string.Empty) + "_old.dat"),
			"{\"ui.bundle\":\"aaaa_3\"}");
		var mirror = new FileMirror(fileMgr, paths);
		// The start-up reads the old descriptor, whose aaaa_3 file was never stored, so ui.bundle
		// does not count as present.
		mirror.StartUpFromLocal();
		Assert.False(mirror.IsMirrorFileExist("ui.bundle"));
	}
}
