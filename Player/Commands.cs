// The player's input, typed as a person would: run, tap, click, type, tilt, send, screen, quit.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Turns one typed line into actions on the running game: Engine.Run advances time, UI components
/// are tapped or filled, Input is set by hand, and Screen prints what is currently shown.
/// </summary>
public static class Commands
{
	// A touch or a message, then the game goes on for this long.
	const float Moment = 0.1f;
	/// <summary>
	/// Printed by Program at start and by Run for any first word it does not know.
	/// </summary>
	public const string Usage = "commands: run SECONDS, tap NAME, click TEXT, click X Y, type TEXT, tilt X Y, send OBJECT METHOD [ARG], screen, quit";

	// Runs one command; false once the player quits.
	public static bool Run(string line)
	{
		// The split limit of 2 keeps everything after the first space as one argument, so "tap New
		// player" gives rest "New player"; a blank line becomes "" and falls to the empty case.
		string[] words = line.Trim().Split(' ', 2);
		string rest = words.Length > 1 ? words[1] : string.Empty;
		float x, y;
		switch (words[0])
		{
			case "run":
				// Invariant culture makes "0.5" mean half a second whatever the machine's locale.
				Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
				break;
			case "tap":
				UIButton[] buttons = Shown<UIButton>();
				// Exact name or exact text wins first; only then a case-insensitive substring of
				// the text, so "tap play" finds a button labelled "Play" on the second pass.
				UIButton button = buttons.FirstOrDefault(b => b.name == rest || b.Text == rest)
					?? buttons.FirstOrDefault(b => b.Text.IndexOf(rest, StringComparison.OrdinalIgnoreCase) >= 0);
				if (button == null) Console.WriteLine("nothing to tap: " + rest);
				else { button.Tap(); Engine.Run(Moment); }
				break;
			case "click":
				string[] xy = rest.Split(' ');
				// Exactly two numbers mean a point, as in "click 10 20"; anything else, such as
				// "click OK", is looked up as a GUI text.
				if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
				{
					GUI.Click(x, y);
					// GUI gets y as typed, counted from the top, while the touch counts from the
					// bottom: on a 480-pixel-high screen, y 20 becomes 460.
					Input.Touch(x, UnityEngine.Screen.height - y);
				}
				else if (!GUI.Click(rest)) Console.WriteLine("nothing to click: " + rest);
				// Time moves on after every click, found or not, so the game can react to it.
				Engine.Run(Moment);
				break;
			case "type":
				// With several active fields, the last one in Engine.Live order is filled; no time
				// passes.
				UITextField field = Shown<UITextField>().LastOrDefault();
				if (field == null) Console.WriteLine("no text field");
				else field.Text = rest;
				break;
			case "tilt":
				string[] tilt = rest.Split(' ');
				// The tilt stays in force for every later frame until another tilt; z is always
				// zero.
				Input.acceleration = new Vector3(float.Parse(tilt[0], CultureInfo.InvariantCulture), float.Parse(tilt[1], CultureInfo.InvariantCulture), 0);
				break;
			case "send":
				// The limit of 3 keeps the argument whole, spaces included; without one, null is
				// sent.
				string[] parts = rest.Split(' ', 3);
				GameObject target = GameObject.Find(parts[0]);
				// The same message covers a missing method name, since one word alone cannot be
				// sent.
				if (target == null || parts.Length < 2) Console.WriteLine("no object " + parts[0]);
				else { target.SendMessage(parts[1], parts.Length > 2 ? parts[2] : null); Engine.Run(Moment); }
				break;
			case "screen":
				Console.Write(Screen());
				break;
			case "quit":
				return false;
			case "":
				break;
			default:
				Console.WriteLine(Usage);
				break;
		}
		return true;
	}

	/// <summary>
	/// One component per active object at most, in Engine.Live order; inactive objects are skipped.
	/// </summary>
	static T[] Shown<T>() where T : Component
	{
		return Engine.Live().Where(go => go.active).Select(go => go.GetComponent<T>()).Where(c => c != null).ToArray();
	}

	// What the screen shows: the level, the panel, texts, buttons, fields, toggles, the skybox, the
	// game camera's rect and OnGUI draws.
	public static string Screen()
	{
		// The header holds the level index, its name and the game time to one decimal.
		string s = "level " + Application.loadedLevel + " " + Application.loadedLevelName + string.Format(CultureInfo.InvariantCulture, ", time {0:F1}\n", Time.time);
		foreach (UIPanelManager panels in Shown<UIPanelManager>()) s += "panel " + panels.CurrentPanel + "\n";
		foreach (GameObject go in Engine.Live().Where(go => go.active))
		{
			UIButton button = go.GetComponent<UIButton>();
			SpriteText text = go.GetComponent<SpriteText>();
			UITextField field = go.GetComponent<UITextField>();
			UIStateToggleBtn toggle = go.GetComponent<UIStateToggleBtn>();
			// A button's line lists the texture of each child renderer in brackets; list items are
			// buttons too, but are tagged "item".
			if (button != null)
			{
				string pictures = string.Concat(go.GetComponentsInChildren<MeshRenderer>().Where(r => r.material != null && r.material.mainTexture).Select(r => " [" + r.material.mainTexture.name + "]"));
				s += (button is UIListItem ? "item " : "button ") + go.name + " \"" + button.Text + "\"" + pictures + (button.controlIsEnabled ? string.Empty : " (disabled)") + "\n";
			}
			else if (text != null && text.Text.Length > 0 && (go.transform.parent == null || go.transform.parent.GetComponent<UIButton>() == null))
				s += "text " + go.name + " \"" + text.Text.Replace("\n", " / ") + "\"\n";
			// Fields and toggles get their own lines, even on an object already printed as a
			// button or text.
			if (field != null) s += "field " + go.name + " \"" + field.Text + "\"\n";
			if (toggle != null) s += "toggle " + go.name + " " + toggle.StateName + "\n";
		}
		// The shield line appears only when a ShieldJauge manager exists.
		if (ShieldJauge.manager) s += string.Format(CultureInfo.InvariantCulture, "shield {0:F2}\n", ShieldJauge.manager.ShieldValue);
		if (Camera.main) s += "skybox " + RenderSettings.skybox + "\ncamera " + Camera.main.pixelRect + "\n";
		// Each OnGUI draw recorded in GUI.drawn gets a line of its own.
		foreach (GUI.Drawn d in GUI.drawn) s += "draw " + d + "\n";
		return s;
	}
}
