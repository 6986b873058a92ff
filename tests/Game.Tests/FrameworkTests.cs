/*
 * Exercises the app framework through its running instance: event delivery and removal,
 * frame-driven coroutine tasks and the main-thread action queue, status changes, GUI dialogs and
 * subviews, and a polygon sprite's triangles. Tests that need the app call TestEnv.EnsureApp or
 * EnsureGui first. They then advance frames with TestEnv.FramesUntil, TestEnv.Frames or
 * PlayerLoop.RunFrame, so effects that land a frame or more later are checked only after those
 * frames. The status test changes statics on App and AppEnv and the socket, and puts them back in
 * a finally block.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EventKit;
using UnityEngine;
using Xunit;

public class EventTests
{
	[Fact]
	public void PostedEventReachesItsListenerUntilRemoved()
	{
		var mgr = new EventMgr();
		// The log listens only for ConnectSuccess, so the ConnectFailed post is not recorded, and
		// after Remove the second ConnectSuccess post is not recorded either; the log ends with
		// exactly the pair (ConnectSuccess, 7).
		var log = new EventLog(mgr, EventId.ConnectSuccess);

		mgr.Post(EventId.ConnectSuccess, 7);
		mgr.Post(EventId.ConnectFailed, 8);
		mgr.Remove(EventId.ConnectSuccess, log);
		mgr.Post(EventId.ConnectSuccess, 9);

		Assert.Equal(new[] { new KeyValuePair<EventId, object>(EventId.ConnectSuccess, 7) }, log.Got);
	}

	/// <summary>
	/// On whatever event it hears, removes victim from that same event id, so the removal happens
	/// while the manager is still delivering that post.
	/// </summary>
	class Remover : IEventListener
	{
		public EventMgr mgr;
		public IEventListener victim;
		public void OnEvent(EventId eventId, object param) { mgr.Remove(eventId, victim); }
	}

	[Fact]
	public void ListenerRemovedDuringAPostDoesNotGetThatPost()
	{
		// A status left inside an event handler removes its listeners; they must not hear the rest.
		var mgr = new EventMgr();
		// The remover is registered before the log, and its victim is filled in afterwards because
		// the log is only built after it.
		var remover = new Remover { mgr = mgr };
		mgr.Register(EventId.ConnectionLost, remover);
		var later = new EventLog(mgr, EventId.ConnectionLost);
		remover.victim = later;

		mgr.Post(EventId.ConnectionLost);

		Assert.Empty(later.Got);
	}
}

public class TaskTests
{
	/// <summary>
	/// Logs its start, waits the given number of frames through Task.WaitForFrames, then logs its
	/// end, so two of these run together show how their frames interleave.
	/// </summary>
	static IEnumerator Step(List<string> log, string name, int frames)
	{
		log.Add(name + " start");
		yield return Task.WaitForFrames(frames);
		log.Add(name + " end");
	}

	[Fact]
	public void TaskMgrRunsADelayedChainOverFramesToItsEnd()
	{
		TestEnv.EnsureApp();
		var log = new List<string>();
		// The asserted order needs both subtasks to start before either ends, and a (2 frames) to
		// end before b (5 frames).
		var both = new MultiTask();
		both.AddSubTask(Step(log, "a", 2));
		both.AddSubTask(Step(log, "b", 5));
		bool completed = false;

		// The MultiTask's enumerator is wrapped in a 0.1 second DelayTask, and the callback marks
		// completion; the empty log right after Exec shows that nothing in the chain runs inside
		// the call.
		App.TaskMgr.Exec(new DelayTask(both.Exec(), 0.1f).Exec(), () => completed = true);
		Assert.Empty(log);

		// Advances up to 60 frames until completed is set; false means the chain never finished in
		// that span.
		Assert.True(TestEnv.FramesUntil(() => completed, 60));
		Assert.Equal(new[] { "a start", "b start", "a end", "b end" }, log);
	}

	[Fact]
	public void ActionQueuedFromAnotherThreadRunsOnTheMainThreadNextFrame()
	{
		TestEnv.EnsureApp();
		int mainThread = Thread.CurrentThread.ManagedThreadId;
		int ranOn = -1;

		// The action is queued from a second thread that is joined before the check, so ranOn
		// still being -1 shows that queuing alone does not run it.
		var poster = new Thread(() => App.TaskMgr.AddMainThreadTasks(() => ranOn = Thread.CurrentThread.ManagedThreadId));
		poster.Start();
		poster.Join();
		Assert.Equal(-1, ranOn);

		// One frame on the test's thread drains the queue, so the action reports that thread's
		// managed id.
		PlayerLoop.RunFrame();
		Assert.Equal(mainThread, ranOn);
	}
}

public class StatusTests
{
	[Fact]
	public void EnteringAStatusLeavesTheLastOne()
	{
		TestEnv.EnsureApp();
		EventMgr appEvents = App.EventMgr;
		// Saved so the finally block can restore the shared state the statuses may change.
		bool choosingRealm = AppEnv.ChoosingRealm;
		// Login connects to the game server: here a listener on this machine.
		var server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		App.ProxyMgr.ApplicationProxy.ServerIp = "127.0.0.1";
		App.ProxyMgr.ApplicationProxy.ServerPort = ((IPEndPoint)server.LocalEndpoint).Port;
		try
		{
			var mgr = new GStatusMgr();
			mgr.Init();
			var log = new EventLog(App.EventMgr, EventId.LoginSceneStatus);
			Assert.Equal(GStatusId.None, mgr.CurrentStatus);

			mgr.EnterStatus(GStatusId.Login);
			Assert.Equal(GStatusId.Login, mgr.CurrentStatus);
			// The accept is started after EnterStatus; the client's connection waits in the
			// listener's backlog, so a wait of up to 5 seconds shows that entering Login
			// connected. The accepted client is disposed at once.
			var accept = server.AcceptTcpClientAsync();
			Assert.True(accept.Wait(5000), "Login's Enter did not connect to the server");
			accept.Result.Dispose();
			// Entering Login posts no LoginSceneStatus event of its own.
			Assert.Empty(log.Got);

			mgr.EnterStatus(GStatusId.Playing);
			Assert.Equal(GStatusId.Playing, mgr.CurrentStatus);
			// Login's exit hides the login scene.
			Assert.Equal(new[] { new KeyValuePair<EventId, object>(EventId.LoginSceneStatus, false) }, log.Got);
		}
		finally
		{
			// Runs even when an assertion fails: it closes the socket Login opened, restores the
			// saved statics and stops the listener.
			App.SocketMgr.Close();
			App.EventMgr = appEvents;
			AppEnv.ChoosingRealm = choosingRealm;
			server.Stop();
		}
	}
}

public class GuiTests
{
	[Fact]
	public void RegisteredDialogOpensOnItsPlaceholderPrefabAndCloses()
	{
		TestEnv.EnsureGui();
		// One log follows both ids; Has reports whether an id has arrived, and Stop at the end
		// takes the log off the manager.
		var log = new EventLog(App.EventMgr, EventId.DialogOpened, EventId.DialogClosed);

		App.GUIMgr.OpenDialog(GUIDialogId.CommonInfoTip, "Hold the fortress until the bell.");
		Assert.True(TestEnv.FramesUntil(() => log.Has(EventId.DialogOpened), 30));

		GUIMgr.GUIDialogItem item = App.GUIMgr.GetDialog(GUIDialogId.CommonInfoTip);
		Assert.NotNull(item);
		GameObject dialogGo = item.dialog.gameObject;
		// StartsWith rather than Equals, because Unity appends a suffix such as "(Clone)" to
		// instantiated objects' names.
		Assert.StartsWith("CommonTipInfoDialog", dialogGo.name);
		Assert.True(dialogGo.activeInHierarchy);
		Assert.True(dialogGo.transform.IsChildOf(App.GUIMgr.uiContainer.transform));
		// The registered mediator got the parameter and filled its view.
		Assert.IsType<CommonTipInfoMediator>(item.mediator);
		Assert.Equal("Hold the fortress until the bell.", dialogGo.GetComponent<CommonTipInfoDialog>().lblContent.text);

		App.GUIMgr.CloseDialog(GUIDialogId.CommonInfoTip);
		// Closing also completes over frames; the extra frame lets Unity's deferred Destroy take
		// effect before the checks below.
		Assert.True(TestEnv.FramesUntil(() => log.Has(EventId.DialogClosed), 30));
		PlayerLoop.RunFrame();

		Assert.DoesNotContain(item, App.GUIMgr.GetDialogs());
		// Unity's overloaded == makes a destroyed object compare equal to null.
		Assert.True(dialogGo == null, "the dialog's objects are destroyed");
		log.Stop();
	}

	[Fact]
	public void RemovingAllSubviewsOfAViewRemovesEveryOneOfThem()
	{
		TestEnv.EnsureGui();
		var host = new GameObject("host").AddComponent<GUIView>();
		var added = new List<GUIView>();
		foreach (GUIViewId id in new[] { GUIViewId.BookmarkView, GUIViewId.GameSettingView })
			App.GUIMgr.AddSubview(host, host.gameObject, id, Vector3.zero, v => added.Add(v));
		Assert.True(TestEnv.FramesUntil(() => added.Count == 2, 100), "the subviews did not open");
		Assert.Equal(2, host.ChildrenViews.Count);

		// After ten frames the host lists no children, and each view created above compares as
		// destroyed.
		App.GUIMgr.RmvAllSubviews(host);
		TestEnv.Frames(10);
		Assert.Empty(host.ChildrenViews);
		Assert.All(added, v => Assert.True(v == null, v + " is not destroyed"));
		Object.Destroy(host.gameObject);
	}

	[Fact]
	public void ConfirmationButtonClosesTheDialogThenRunsItsAction()
	{
		TestEnv.EnsureGui();
		TestEnv.CloseDialogsLeftOpen();
		bool ran = false;
		// The Tupple carries the message, the confirm button's label and the action to run.
		App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, new Tupple<string, string, System.Action>("Go to the shop?", "Go", () => ran = true));
		// Waits for both the dialog and its mediator, then 30 more frames before reading labels or
		// clicking.
		Assert.True(TestEnv.FramesUntil(() => App.GUIMgr.GetDialog(GUIDialogId.Confirmation) != null && App.GUIMgr.GetDialog(GUIDialogId.Confirmation).mediator != null, 60));
		TestEnv.Frames(30);
		var dlg = App.GUIMgr.GetDialog(GUIDialogId.Confirmation).dialog.GetComponent<ConfirmationDialog>();
		Assert.Equal("Go", dlg.lblConfirm.text);
		// Keeps trying the click across frames until UICamera.Click reports success.
		Assert.True(TestEnv.FramesUntil(() => UICamera.Click(dlg.transform.Find("btnConfirm").gameObject), 100, 5));
		// The action has run by the time the click succeeds, while the dialog's removal may take
		// up to 200 more frames.
		Assert.True(ran);
		Assert.True(TestEnv.FramesUntil(() => App.GUIMgr.GetDialog(GUIDialogId.Confirmation) == null, 200, 5), "the dialog closes");
	}

	[Fact]
	public void APolygonSpriteWithANotchAtItsStartCoversItsOutline()
	{
		var sprite = new GameObject("polygon").AddComponent<PolygonSprite>();
		sprite.width = 100;
		sprite.height = 100;
		// The unit square with a notch from its bottom corners to the middle, which is the first vertex's turn.
		sprite.AddPolygon(new List<Vector2> { new Vector2(1, 0), new Vector2(0.5f, 0.5f), new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1) });
		var verts = new BetterList<Vector3>();
		sprite.FillTriangles(verts, new BetterList<Vector2>(), new BetterList<Color32>());

		// Four vertices a piece (a triangle repeats its second): their areas add up to the outline's, 3/4 of the square.
		float area = 0;
		// Shoelace formula over each quad: the sum of cross products is twice the signed area,
		// taken as absolute because winding can differ. A triangle stored as a, b, b, c adds a
		// zero b×b term, so its quad gives the triangle's area. Example: the square's 10000 less
		// the notch triangle (1,0),(0.5,0.5),(0,0) of area 0.25 × 10000 gives 7500.
		for (int q = 0; q < verts.size; q += 4)
		{
			float twice = 0;
			for (int i = 0; i < 4; i++)
			{
				Vector3 a = verts[q + i], b = verts[q + (i + 1) % 4];
				twice += a.x * b.y - b.x * a.y;
			}
			area += Mathf.Abs(twice) / 2;
		}
		Assert.Equal(0.75f * 100 * 100, area, 1f);
		Object.Destroy(sprite.gameObject);
	}
}
