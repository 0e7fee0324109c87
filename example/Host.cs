using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
	/// <summary>
	/// The host's part, as Unity would do it: loads the scenes and runs the frames, feeds touches and raises the
	/// car's contacts (there is no physics engine). Each command runs one frame after it (frames N runs N).
	/// </summary>
	public static class Host
	{
		public const string Usage = "usage: frames N | touch | lift | click NAME [N] | enter | at X Y | wall | status | quit";

		/// <summary>Resets the engine, keeps PlayerPrefs in the file given (null: none), loads Loading and steps until GameScene has started.</summary>
		public static void Boot(string prefsPath)
		{
			bool echo = Engine.Echo;
			Engine.Reset();
			Engine.Echo = echo;
			PlayerPrefs.Path = prefsPath;
			Data.Make();
			SceneManager.Register("Loading", Scenes.Loading);
			SceneManager.Register("GameScene", Scenes.GameScene);
			SceneManager.LoadScene("Loading");
			for (int i = 0; i < 10 && Object.FindObjectOfType<GameManager>() == null; i++) Engine.Step();
			Engine.Step();
		}

		public static Car Car { get { return GameManager.Instance.CurrentCar; } }

		/// <summary>The roads on the track, oldest first.</summary>
		public static List<RoadObject> Roads { get { return Make.Get<List<RoadObject>>(RoadFactory.Instance, "activeRoads"); } }

		/// <summary>The road after the one the car last entered.</summary>
		public static RoadObject NextRoad
		{
			get
			{
				var roads = Roads;
				int i = roads.IndexOf(RoadFactory.Instance.LastEnteredRoad) + 1;
				return i < roads.Count ? roads[i] : null;
			}
		}

		/// <summary>Runs one command line and returns what it printed (with Engine.Echo, the records too).</summary>
		public static string Run(string commandLine)
		{
			var printed = new StringWriter();
			var console = Console.Out;
			Console.SetOut(printed);
			try
			{
				Execute(commandLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
			}
			catch (FormatException) { Console.WriteLine(Usage); }
			catch (IndexOutOfRangeException) { Console.WriteLine(Usage); }
			finally
			{
				Console.SetOut(console);
			}
			return printed.ToString();
		}

		static void Execute(string[] a)
		{
			if (a.Length == 0) return;
			switch (a[0])
			{
				case "frames": Engine.Step(int.Parse(a[1])); return;
				case "touch": UnityEngine.EventSystems.EventSystem.HostPointerOverUI = Object.FindObjectOfType<PopupBase>() != null; Input.HostTouchDown(new Vector2(Screen.width * 0.75f, Screen.height * 0.5f)); break;
				case "lift": Input.HostTouchUp(); break;
				case "click": Click(a[1], a.Length > 2 ? int.Parse(a[2]) : 1); break;
				case "enter": Enter(); break;
				case "at": Car.transform.position = new Vector3(Number(a[1]), Number(a[2])); break;
				case "wall": Car.SendMessage("OnTriggerEnter2D", RoadFactory.Instance.LastEnteredRoad.transform.Find("WallLeft").GetComponent<Collider2D>()); break;
				case "status": Console.WriteLine(Status()); break;
				case "quit": Engine.Quit(); return;
				default: Console.WriteLine(Usage); return;
			}
			Engine.Step();
		}

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		static void Click(string name, int n)
		{
			foreach (var button in Object.FindObjectsOfType<Button>())
				if ((button.name == name || button.name == name + "Button") && button.gameObject.activeInHierarchy && --n == 0)
				{
					if (!button.IsInteractable()) Console.WriteLine("click: " + name + " is not interactable");
					button.OnPointerClick(null);
					return;
				}
			Console.WriteLine("click: no active button " + name);
		}

		/// <summary>The car drives onto the next road: placed at its start, it touches the road's enter collider, its index point, its rubies and any line on it.</summary>
		static void Enter()
		{
			var road = NextRoad;
			var car = Car;
			var body = car.GetComponent<Collider2D>();
			car.transform.position = road.transform.position;
			car.transform.rotation = road.transform.rotation;
			road.SendMessage("OnTriggerEnter2D", body);
			car.SendMessage("OnTriggerEnter2D", road.GetComponent<Collider2D>());
			var index = road.transform.Find("IndexPoint");
			if (index != null) car.SendMessage("OnTriggerEnter2D", index.GetComponent<Collider2D>());
			foreach (var ruby in road.GetComponentsInChildren<RubyItem>()) ruby.SendMessage("OnTriggerEnter2D", body);
			foreach (var line in new Component[] { Object.FindObjectOfType<StartLine>(), Object.FindObjectOfType<HighScoreLine>() })
				if (line != null && Nearest(line.transform.position) == road) line.SendMessage("OnTriggerEnter2D", body);
		}

		/// <summary>The road whose middle (halfway from start to end) is nearest to the point.</summary>
		static RoadObject Nearest(Vector3 point)
		{
			return Roads.OrderBy(r => ((r.transform.position + r.GetEndPoint().position) / 2 - point).magnitude).FirstOrDefault();
		}

		public static string Status()
		{
			var game = GameManager.Instance;
			var user = CarUserDataManager.Instance;
			var pin = RoadFactory.Instance.GetActiveRoad();
			var popups = Object.FindObjectsOfType<PopupBase>().Select(p => p.name.Replace("(Clone)", "")).ToArray();
			return string.Format(CultureInfo.InvariantCulture,
				"score {0} best {1} currency {2} streak {3} fever {4} car {5} ({6}) started {7} over {8} new {9} tutorial {10}\n"
				+ "pin {11}\npopups {12}",
				game.Score, user.HighScore, user.Currency, game.PerfectStreak, game.IsFeverMode ? "on" : "off",
				user.SelectedCarId, game.CurrentCar.name, YesNo(game.IsStarted), YesNo(game.IsFinished), YesNo(user.IsNewUser),
				user.IsTutorialShown ? "shown" : "pending",
				pin == null ? "none" : string.Format("{0} at {1} pivot {2} perfect {3} car {4}", pin.GetRoadType(), Xy(pin.transform.position),
					Xy(pin.GetPivotPoint().position), Xy(pin.GetPerfectPoint().position), Xy(game.CurrentCar.transform.position)),
				popups.Length == 0 ? "none" : string.Join(", ", popups));
		}

		static string YesNo(bool b) { return b ? "yes" : "no"; }

		static string Xy(Vector3 v) { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", v.x, v.y); }
	}
}
