// Stand-in for the Unity player host: creates the start object with Startup and Main on it and runs the
// frame loop. Typed commands on standard input stand in for the touch screen:
//   tree | click PATH | type PATH TEXT (sets the input and submits it, as Enter does) | wait N | quit
//   | drag FROM TO (a finger pressed on FROM, moved onto TO and lifted there: NGUI's drag and drop events)
// A click on a scene object (one with a collider, under a root with a camera and no UICamera) is a tap at
// its screen point through Input (press one frame, release the next), for the scene's own raycasts.
// In a path, "name#N" is the N-th child of that name (list items are clones of one template).
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
	static readonly BlockingCollection<string> s_Lines = new BlockingCollection<string>();
	static int s_Wait;
	static bool s_TapHeld;

	public static int Main(string[] args)
	{
		// The game's server addresses point at this machine unless GAME_SERVER says otherwise.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
			Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1");
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) s_Lines.Add(line);
		}) { IsBackground = true }.Start();

		PlatformSdk.Install();
		var start = new GameObject("Startup");
		UnityEngine.Object.DontDestroyOnLoad(start);
		start.AddComponent<Main>();
		start.AddComponent<Startup>();
		PlayerLoop.Run(0, BetweenFrames, true);
		return 0;
	}

	static void BetweenFrames()
	{
		if (s_TapHeld) { s_TapHeld = false; Input.SetMouseButton(0, false); }
		if (s_Wait > 0) { s_Wait--; return; }
		string line;
		while (s_Wait == 0 && !PlayerLoop.QuitRequested && s_Lines.TryTake(out line))
			Console.WriteLine(Command(line));
	}

	// Runs one typed command and returns what it prints.
	public static string Command(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return string.Empty;
		GameObject go = parts.Length > 1 ? Find(parts[1]) : null;
		switch (parts[0])
		{
			case "tree":
				var sb = new StringBuilder();
				foreach (var root in PlayerLoop.RootObjects()) Tree(root.transform, 0, sb);
				return sb.ToString();
			case "click":
				if (go == null) return "no object " + (parts.Length > 1 ? parts[1] : "");
				if (SceneTap(go)) return "tapped " + go.name;
				return (UICamera.Click(go) ? "clicked " : "click refused by ") + go.name;
			case "type":
				UIInput input = go == null ? null : go.GetComponentInChildren<UIInput>();
				if (input == null) return "no input " + (parts.Length > 1 ? parts[1] : "");
				input.value = parts.Length > 2 ? parts[2] : string.Empty;
				input.Submit();
				return "typed into " + go.name;
			case "drag":
				GameObject to = parts.Length > 2 ? Find(parts[2]) : null;
				if (go == null || to == null) return "no object " + (go == null ? (parts.Length > 1 ? parts[1] : "") : parts[2]);
				return (UICamera.Drag(go, to) ? "dragged " + go.name + " to " : "drag refused by " + go.name + " to ") + to.name;
			case "wait":
				int n;
				s_Wait = parts.Length > 1 && int.TryParse(parts[1], out n) ? n : 1;
				return "waiting " + s_Wait + " frames";
			case "quit":
				Application.Quit();
				return "quit";
		}
		return "commands: tree, click PATH, type PATH TEXT, drag FROM TO, wait N, quit";
	}

	// Presses at the screen point of the object's collider, seen by its root's camera (not a UI root).
	static bool SceneTap(GameObject go)
	{
		Collider[] cols = go.GetComponentsInChildren<Collider>();
		Transform root = go.transform.root;
		if (cols.Length == 0 || root.GetComponentsInChildren<UICamera>(true).Length > 0) return false;
		foreach (Camera cam in root.GetComponentsInChildren<Camera>())
		{
			Input.mousePosition = cam.WorldToScreenPoint(cols[0].transform.position);
			Input.SetMouseButton(0, true);
			s_TapHeld = true;
			s_Wait = 1;
			return true;
		}
		return false;
	}

	// A path from a root ("UI Root/LoginView/Btn", a step "name#N" for the N-th so named), or else the
	// first active object of that name.
	static GameObject Find(string path)
	{
		foreach (var root in PlayerLoop.RootObjects())
		{
			if (path == root.name) return root;
			if (path.StartsWith(root.name + "/"))
			{
				Transform t = root.transform;
				foreach (string seg in path.Substring(root.name.Length + 1).Split('/'))
					if (t != null) t = Child(t, seg);
				if (t != null) return t.gameObject;
			}
		}
		return GameObject.Find(path);
	}

	// A child by name; "name#N" is the N-th (from 0) of the children so named (list items are clones).
	static Transform Child(Transform t, string seg)
	{
		int hash = seg.LastIndexOf('#'), n;
		if (hash <= 0 || !int.TryParse(seg.Substring(hash + 1), out n)) return t.Find(seg);
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).name == seg.Substring(0, hash) && n-- == 0) return t.GetChild(i);
		return null;
	}

	static void Tree(Transform t, int depth, StringBuilder sb)
	{
		if (!t.gameObject.activeSelf) return;
		sb.Append(' ', depth * 2).Append(t.name);
		// GetComponents, not GetComponent: on a placeholder that would add the component.
		foreach (UILabel label in t.GetComponents<UILabel>()) sb.Append("  \"").Append(label.text).Append('"');
		UIButton[] buttons = t.GetComponents<UIButton>();
		if (buttons.Length > 0) sb.Append(buttons[0].isEnabled ? "  [button]" : "  [button off]");
		UIToggle[] toggles = t.GetComponents<UIToggle>();
		if (toggles.Length > 0) sb.Append(toggles[0].value ? "  [on]" : "  [off]");
		sb.AppendLine();
		for (int i = 0; i < t.childCount; i++) Tree(t.GetChild(i), depth + 1, sb);
	}
}
