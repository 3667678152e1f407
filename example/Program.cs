using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>Reads typed commands on stdin and prints the game's state after each.</summary>
public static class Program
{
	public static void Main()
	{
		var session = new Session();
		Console.Write(session.Start());
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			if (line.Trim().Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			Console.Write(session.Execute(line));
		}
	}
}

/// <summary>
/// The host's part: loads the build settings' scene 0, feeds taps, drags, pinches, keys and button
/// clicks to the game, runs frames until the game settles, and describes what is on screen.
/// </summary>
public class Session
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	public string Start()
	{
		Host.SetBuildSettings(Scenes.BuildSettings);
		SceneManager.LoadScene(0);
		Host.Frame();
		Settle();
		return State(true);
	}

	public string Execute(string line)
	{
		string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float F(int i) => float.Parse(a[i], Inv);
		switch (a[0])
		{
			case "tap": Tap(F(1), F(2)); break;
			case "drag": Drag(new Vector3(F(1), F(2)), new Vector3(F(3), F(4))); break;
			case "pinch": Pinch(F(1)); break;
			case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1])); Host.Frame(); break;
			case "click": Click(a[1], a.Length > 2 ? int.Parse(a[2]) : 0); break;
			case "toggle": Widget<Toggle>(a[1]).isOn = !Widget<Toggle>(a[1]).isOn; break;
			case "slide": Widget<Slider>(a[1]).value = F(2); break;
			case "rotate": Screen.deviceOrientation = a[1] == "portrait" ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft; Host.Frame(); break;
			case "wait": Host.Run(F(1)); return State(true);
			default: return "unknown command: " + line + "\n";
		}
		Settle();
		return State(true);
	}

	/// <summary>Presses and releases the mouse on the tile at x, z as the camera shows it now.</summary>
	public static void Tap(float x, float z)
	{
		Input.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(x, 0, z)), true);
		Host.Frame();
		Input.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(x, 0, z)), false);
		Host.Frame();
	}

	public static void Drag(Vector3 from, Vector3 to)
	{
		for (int i = 0; i <= 10; i++)
		{
			Input.SetMouse(from + (to - from) * (i / 10f), true);
			Host.Frame();
		}
		Input.SetMouse(to, false);
		Host.Frame();
	}

	/// <summary>Two fingers that come closer by distance pixels (apart for a negative distance).</summary>
	public static void Pinch(float distance)
	{
		var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
		var half = new Vector2(100 + Math.Max(0, -distance) / 2f, 0);
		Input.SetTouches(
			new Touch { position = center - half, deltaPosition = new Vector2(distance / 2f, 0) },
			new Touch { position = center + half, deltaPosition = new Vector2(-distance / 2f, 0) });
		Host.Frame();
		Input.SetTouches();
		Host.Frame();
	}

	/// <summary>A button's click: the method on the n-th active component of that type (else an inactive one).</summary>
	public static void Click(string typeAndMethod, int n = 0)
	{
		string[] parts = typeAndMethod.Split('.');
		Type type = typeof(GameManager).Assembly.GetType(parts[0]);
		var targets = Host.FindAll<Component>().Where(type.IsInstanceOfType).ToList();
		if (targets.Count == 0) targets = Host.FindAll<Component>(true).Where(type.IsInstanceOfType).ToList();
		type.GetMethod(parts[1], BindingFlags.Instance | BindingFlags.Public).Invoke(targets[n], null);
		Host.Frame();
	}

	static T Widget<T>(string name) where T : Component =>
		Host.FindAll<T>().Concat(Host.FindAll<T>(true)).First(w => w.name == name);

	/// <summary>Runs frames until the state has not changed for a second (at most 15 s), or the level is cleared.</summary>
	public static void Settle()
	{
		string last = State(false);
		float stableSince = Time.time, end = Time.time + 15f;
		bool cleared = GameManager.Instance != null && GameManager.Instance.levelCleared;
		while (!Host.QuitRequested && Time.time < end && Time.time - stableSince < 1f && (cleared || !(GameManager.Instance != null && GameManager.Instance.levelCleared)))
		{
			Host.Frame();
			string now = State(false);
			if (now != last) { last = now; stableSince = Time.time; }
		}
	}

	static string P(Vector3 v) => "(" + Mathf.RoundToInt(v.x) + "," + Mathf.RoundToInt(v.z) + ")";
	static string YesNo(bool b) => b ? "yes" : "no";

	static bool Shown(GameObject panel) => panel.activeInHierarchy && panel.transform.localScale.x == 1f;

	public static string State(bool withLog)
	{
		var s = new StringBuilder();
		int scene = SceneManager.GetActiveScene().buildIndex;
		GameManager game = GameManager.Instance;
		Camera camera = Camera.main;
		s.Append("scene " + scene + (scene == 0 ? " (main menu)" : " (level " + scene + ")"));
		s.Append(" | speed " + GameManager.GetGameSpeedMultiplier().ToString("0.##", Inv));
		s.Append(" | screen " + Screen.orientation + " " + Screen.width + "x" + Screen.height);
		if (camera != null) s.Append(" | camera " + (withLog ? P(camera.transform.position) : "") + " fov " + camera.fieldOfView.ToString("0.0", Inv));
		s.AppendLine();
		var panels = Host.FindAll<RectTransform>(true).Where(r => r.name.EndsWith("Panel") && r.name != "GameRulesPanel" && Shown(r.gameObject) || r.name == "PauseMenu" && Shown(r.gameObject)
			|| r.name == "Content" && r.gameObject.activeInHierarchy).Select(r => r.name == "Content" ? "GameRules" : r.name).ToList();
		if (scene == 0) MenuState(s);
		else if (game != null) LevelState(s, game);
		s.AppendLine("open panels: " + (panels.Count == 0 ? "none" : string.Join(", ", panels)));
		if (withLog)
			foreach (string line in Host.TakeLog()) s.AppendLine("  log: " + line);
		return s.ToString();
	}

	static void MenuState(StringBuilder s)
	{
		var texts = Host.FindAll<Text>();
		s.AppendLine("title: " + texts.First(t => t.name == "Title").text + " | button: " + texts.First(t => t.name == "NewGameContinue").text);
		foreach (LevelSelectionPanel entry in Host.FindAll<LevelSelectionPanel>().Where(e => Shown(e.transform.parent.parent.gameObject)))
		{
			Color c = entry.GetComponentInChildren<Text>().color;
			string status = c == Color.white ? "unlocked" : c.b == 0f ? "cleared" : "locked";
			bool button = entry.GetComponentInChildren<Button>() != null;
			s.AppendLine("  " + entry.name + ": " + status + (button ? "" : " (button hidden)"));
		}
	}

	static void LevelState(StringBuilder s, GameManager game)
	{
		var characters = Host.FindAll<Character>().ToList();
		var tiles = Host.FindAll<Waypoint>().ToList();
		Player hero = characters.OfType<Player>().FirstOrDefault(p => p.highlighted) ?? characters.OfType<Player>().FirstOrDefault();
		s.AppendLine("hero: " + (hero == null ? "none" : Describe(hero)) + " | intro: " + YesNo(GameManager.DoLevelIntro)
			+ " | cleared: " + YesNo(game.levelCleared) + " | hero dead: " + YesNo(game.IsPlayerDead()) + " | menu open: " + YesNo(game.menuOpen));
		var destination = Host.FindAll<Animator>().FirstOrDefault(a => a.name == "PlayerDestination");
		var marker = Host.FindAll<Animator>().FirstOrDefault(a => a.name == "SolutionNextStep");
		var tutorial = Host.FindAll<Text>().FirstOrDefault(t => t.name == "TutorialText");
		s.Append("destination: " + (destination != null && destination.GetBool("Active") ? P(destination.transform.position) : "none"));
		s.Append(" | solution marker: " + (marker != null && marker.GetBool("Active") ? P(marker.transform.position) : "none"));
		s.AppendLine(tutorial != null ? " | tutorial: " + tutorial.text : "");

		var cells = new Dictionary<(int, int), char>();
		foreach (Waypoint w in tiles)
			cells[(Mathf.RoundToInt(w.transform.position.x), Mathf.RoundToInt(w.transform.position.z))] = Symbol(w);
		foreach (Character c in characters)
		{
			char letter = c.IsKnight() ? 'k' : c.IsThief() ? 't' : 'w';
			cells[(Mathf.RoundToInt(c.transform.position.x), Mathf.RoundToInt(c.transform.position.z))] = c.IsDead() ? '%' : c.IsEnemy() ? letter : char.ToUpper(letter);
		}
		if (cells.Count > 0)
		{
			int minX = cells.Keys.Min(k => k.Item1), maxX = cells.Keys.Max(k => k.Item1);
			for (int z = cells.Keys.Max(k => k.Item2); z >= cells.Keys.Min(k => k.Item2); z--)
			{
				s.Append(z.ToString().PadLeft(4) + " ");
				for (int x = minX; x <= maxX; x++) s.Append(cells.TryGetValue((x, z), out char ch) ? ch : ' ').Append(' ');
				s.AppendLine();
			}
			s.AppendLine("     x " + minX + ".." + maxX + "   (. tile  G goal  L lever  S switch  s pressed  R rotating  M moving  B breakable  x broken  * collectible;  K T W heroes  k t w enemies  % dead)");
		}
		foreach (PlayerLocator locator in Host.FindAll<PlayerLocator>())
			s.AppendLine("locator at screen " + P(new Vector3(locator.transform.position.x, 0, locator.transform.position.y)));
		foreach (Character c in characters)
			s.AppendLine("  " + (c.IsEnemy() ? "enemy " : "hero ") + Describe(c) + (c.IsEnemy() ? " " + c.behavior : "") + (c.IsDead() ? " dead" : "")
				+ (c.highlighted && c.IsEnemy() ? " highlighted" : "") + (c == hero ? " (current)" : ""));
	}

	static string Describe(Character c) =>
		c.characterClass + " at " + P(c.transform.position) + " facing " + DirectionUtils.GetDirection(c.transform.rotation);

	static char Symbol(Waypoint w)
	{
		if (w.IsBreakable() && w.hitPoints <= 0) return 'x';
		if (w.isTheGoal) return 'G';
		if (w.manualSwitch != null) return 'L';
		if (w.floorSwitch != null) return w.floorSwitch.isActivated ? 's' : 'S';
		if (w.rotateWaypoint != null) return 'R';
		if (w.GetComponent<MoveWaypoint>() != null) return 'M';
		if (w.collectible != null) return '*';
		return w.IsBreakable() ? 'B' : '.';
	}
}
