// The host's commands: it does the engine's part (frames, touches, button clicks, pause, push).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the writer every command echoes to; construction resets and boots the engine, so each
/// GameHost starts from a fresh boot scene with reloaded PlayerPrefs.
/// </summary>
public class GameHost {
	readonly TextWriter output;

	public GameHost(TextWriter output) {
		this.output = output;
		// Both this thread's culture and the default for new threads are set to invariant, so
		// numbers parsed or formatted here and in the game use '.' whatever the machine's locale.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Out = output;
		Engine.Reset();
		PlayerPrefs.Reload();
		SceneTable.Register();
		Engine.Boot(SceneTable.BootScene);
	}

	/// <summary>Runs one command line; false on quit.</summary>
	public bool Run(string line) {
		line = line.Trim();
		// Blank lines and lines starting with # are skipped without an echo, and the host goes on.
		if (line.Length == 0 || line.StartsWith("#")) return true;
		output.WriteLine("> " + line);
		// The line is non-empty after trimming, so w[0] exists; a missing argument, as in a bare
		// frames, throws an index error that the catch below prints.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try {
			switch (w[0]) {
			case "frames": Engine.RunFrames(int.Parse(w[1])); break;
			case "seconds": Engine.RunSeconds(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
			// call and push take the raw rest of the line after their four letters, so quoted
			// arguments keep their inner spaces: call T.M "a b" hands T.M "a b" to Call.
			case "call": Call(line.Substring(4).Trim()); Engine.Frame(); break;
			case "touch": Touch(w[1], F(w[2]), F(w[3])); break;
			// A tap is a down and then an up at the same point, each in its own frame, so it
			// advances two frames.
			case "tap": Touch("down", F(w[1]), F(w[2])); Touch("up", F(w[1]), F(w[2])); break;
			case "back": Input.QueueKey(KeyCode.Escape); Engine.Frame(); break;
			case "tree": Tree(w.Length > 1 ? w[1] : null); break;
			case "pause": Engine.ApplicationPause(true); Engine.Frame(); break;
			case "resume": Engine.ApplicationPause(false); Engine.Frame(); break;
			case "push": Engine.Run(() => Parse.ParsePush.Deliver(line.Substring(4).Trim())); Engine.Frame(); break;
			case "prefs": output.Write(PlayerPrefs.Dump()); break;
			case "quit": return false;
			default: output.WriteLine("unknown command: " + w[0]); break;
			}
		} catch (Exception e) {
			// An exception thrown through reflection arrives wrapped in TargetInvocationException,
			// so the inner message is printed when there is one.
			output.WriteLine("error: " + (e.InnerException ?? e).Message);
		}
		// Besides quit, any command that makes the game quit also ends the loop here, through
		// Engine.Quitting.
		return !Engine.Quitting;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	void Touch(string phase, float x, float y) {
		var p = phase == "down" ? TouchPhase.Began : phase == "up" ? TouchPhase.Ended : TouchPhase.Moved;
		Input.QueueTouch(p, new Vector2(x, y));
		Engine.Frame();
	}

	/// <summary>call [/object/path] Type.Method [argument]: what a button's OnClick does.</summary>
	void Call(string rest) {
		string path = null;
		if (rest.StartsWith("/")) {
			int sp = rest.IndexOf(' ');
			path = rest.Substring(0, sp);
			rest = rest.Substring(sp + 1).Trim();
		}
		int space = rest.IndexOf(' ');
		string target = space < 0 ? rest : rest.Substring(0, space);
		string arg = space < 0 ? null : rest.Substring(space + 1).Trim();
		// The last dot splits type from method, so a namespaced name works: A.B.Open gives type
		// A.B, matched on FullName, and method Open.
		int dot = target.LastIndexOf('.');
		string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
		// The game's assembly is searched first, by full or short name; the engine's assembly is
		// searched only when that fails, and only by short name.
		Type type = typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => t.FullName == typeName || t.Name == typeName)
			?? typeof(Engine).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
		// Once the type resolves, the check below refuses every InAppManager method, but an
		// ADSManager method only when its name begins with removeads, since && binds tighter than
		// ||.
		if (type == null) throw new Exception("no type " + typeName);
		// Purchases are granted only through the store's buttons, never by a call of their own.
		if (type == typeof(InAppManager) || type == typeof(ADSManager) && method.StartsWith("removeads"))
			throw new Exception(target + " grants a purchase: only the store's buttons reach it");
		Component comp;
		// With a path, the component must sit on that very object; without one, FindObjectOfType
		// supplies whichever active instance of the type it finds.
		if (path != null) {
			GameObject go = GameObject.Find(path) ?? throw new Exception("no object " + path);
			comp = go.GetComponent(type) ?? throw new Exception(path + " has no " + typeName);
		} else {
			comp = (Component)UnityEngine.Object.FindObjectOfType(type) ?? throw new Exception("no active " + typeName);
		}
		// Overloads are told apart by arity alone: none without an argument, one with it; if
		// several share it, the first that GetMethods returns is called.
		var candidates = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
			.Where(m => m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1)).ToList();
		if (candidates.Count == 0) throw new Exception("no public method " + target + (arg == null ? "()" : "(arg)"));
		MethodInfo mi = candidates[0];
		object[] args = arg == null ? new object[0] : new[] { Convert(arg, mi.GetParameters()[0].ParameterType) };
		output.WriteLine("called " + type.Name + "." + method + " on " + PathOf(comp.gameObject));
		Engine.Run(() => mi.Invoke(comp, args));
	}

	static object Convert(string arg, Type t) {
		if (arg.StartsWith("\"") && arg.EndsWith("\"") && arg.Length > 1) arg = arg.Substring(1, arg.Length - 2);
		if (t == typeof(string)) return arg;
		if (t == typeof(int)) return int.Parse(arg);
		if (t == typeof(float)) return float.Parse(arg, CultureInfo.InvariantCulture);
		if (t == typeof(bool)) return bool.Parse(arg);
		// Any other parameter type is read as an object path, looked up by GameObject.Find for
		// active objects and FindAny for inactive ones, then given as the object, its Transform or
		// its component.
		GameObject go = GameObject.Find(arg) ?? FindAny(arg) ?? throw new Exception("no object " + arg);
		if (t == typeof(GameObject)) return go;
		if (t == typeof(Transform)) return go.transform;
		return go.GetComponent(t) ?? throw new Exception(arg + " has no " + t.Name);
	}

	// A button's argument may be an inactive object (a hidden panel), which GameObject.Find does not see.
	static GameObject FindAny(string path) {
		// The path is walked by name from a root: /Canvas/Store/Panel needs a root named Canvas,
		// then its first child Store, then that child's first child Panel; the first root giving a
		// full walk wins.
		string[] parts = path.Trim('/').Split('/');
		foreach (GameObject root in Engine.Roots) {
			Transform t = root.name == parts[0] ? root.transform : null;
			for (int i = 1; i < parts.Length && t != null; i++) {
				Transform next = null;
				for (int k = 0; k < t.childCount && next == null; k++) if (t.GetChild(k).name == parts[i]) next = t.GetChild(k);
				t = next;
			}
			if (t != null) return t.gameObject;
		}
		return null;
	}

	public static string PathOf(GameObject go) {
		string p = "/" + go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) p = "/" + t.name + p;
		return p;
	}

	/// <summary>Prints the active hierarchy (or one subtree): names, texts, colours, sprite names, switched-off buttons.</summary>
	void Tree(string path) {
		var sb = new StringBuilder();
		// A given path must name an active object, since GameObject.Find is used; without one,
		// every active root not hidden from the hierarchy is printed.
		if (path != null) {
			GameObject go = GameObject.Find(path) ?? throw new Exception("no object " + path);
			Print(go.transform, 0, sb);
		} else {
			foreach (GameObject root in Engine.Roots) if (root.activeSelf && root.hideFlags != HideFlags.HideInHierarchy) Print(root.transform, 0, sb);
		}
		output.Write(sb.ToString());
	}

	static void Name(Sprite s, StringBuilder sb) {
		if (s != null && !string.IsNullOrEmpty(s.name)) sb.Append(" [").Append(s.name).Append(']');
	}

	static void Print(Transform t, int depth, StringBuilder sb) {
		sb.Append(' ', depth * 2).Append(t.name);
		Text text = t.GetComponent<Text>();
		if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
		SpriteRenderer sr = t.GetComponent<SpriteRenderer>();
		// sb.Append runs as the argument, so an enabled renderer always adds its colour; Name only
		// decides whether the sprite's bracketed name follows.
		if (sr != null && sr.enabled) Name(sr.sprite, sb.Append(" #").Append(sr.color.ToHexStringRGB()));
		Image img = t.GetComponent<Image>();
		if (img != null) Name(img.sprite, sb);
		Selectable button = t.GetComponent<Selectable>();
		if (button != null && !button.interactable) sb.Append(" (off)");
		sb.Append('\n');
		for (int i = 0; i < t.childCount; i++) {
			Transform c = t.GetChild(i);
			// A child with activeSelf false is left out together with its whole subtree.
			if (c.gameObject.activeSelf) Print(c, depth + 1, sb);
		}
	}
}
