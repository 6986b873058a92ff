// Stand-in for the Unity player host: creates the start object with Startup and Main on it and runs the
// frame loop. Typed commands on standard input stand in for the touch screen:
//   tree | click PATH | type PATH TEXT (sets the input and submits it, as Enter does) | wait N | quit
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
	static readonly BlockingCollection<string> s_Lines = new BlockingCollection<string>();
	static int s_Wait;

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
				UICamera.Click(go);
				return "clicked " + go.name;
			case "type":
				UIInput input = go == null ? null : go.GetComponentInChildren<UIInput>();
				if (input == null) return "no input " + (parts.Length > 1 ? parts[1] : "");
				input.value = parts.Length > 2 ? parts[2] : string.Empty;
				input.Submit();
				return "typed into " + go.name;
			case "wait":
				int n;
				s_Wait = parts.Length > 1 && int.TryParse(parts[1], out n) ? n : 1;
				return "waiting " + s_Wait + " frames";
			case "quit":
				Application.Quit();
				return "quit";
		}
		return "commands: tree, click PATH, type PATH TEXT, wait N, quit";
	}

	// A path from a root ("UI Root/LoginView/Btn"), or else the first active object of that name.
	static GameObject Find(string path)
	{
		foreach (var root in PlayerLoop.RootObjects())
		{
			if (path == root.name) return root;
			if (path.StartsWith(root.name + "/"))
			{
				Transform t = root.transform.Find(path.Substring(root.name.Length + 1));
				if (t != null) return t.gameObject;
			}
		}
		return GameObject.Find(path);
	}

	static void Tree(Transform t, int depth, StringBuilder sb)
	{
		if (!t.gameObject.activeSelf) return;
		sb.Append(' ', depth * 2).Append(t.name);
		// GetComponents, not GetComponent: on a placeholder that would add the component.
		foreach (UILabel label in t.GetComponents<UILabel>()) sb.Append("  \"").Append(label.text).Append('"');
		if (t.GetComponents<UIButton>().Length > 0) sb.Append("  [button]");
		sb.AppendLine();
		for (int i = 0; i < t.childCount; i++) Tree(t.GetChild(i), depth + 1, sb);
	}
}
