using System;
using System.Collections.Generic;
using System.Reflection;
using GarnoNo;
using GarnoNo.RubyFlow;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static Example.Make;

namespace Example
{
	/// <summary>Small builders for scenes and prefabs, standing in for the editor's hierarchy and Inspector.</summary>
	public static class Make
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>A prefab root: an asset from the start, so it and its children get no messages.</summary>
		public static GameObject Asset(string name)
		{
			var go = new GameObject(name);
			Engine.MarkAsset(go);
			return go;
		}

		public static GameObject Child(GameObject parent, string name, Vector3 position = default(Vector3), float angle = 0)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = position;
			go.transform.localRotation = Quaternion.Euler(0, 0, angle);
			return go;
		}

		public static T Child<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		public static GameObject Tagged(GameObject parent, string name, string tag, Vector3 position = default(Vector3))
		{
			var go = Child(parent, name, position);
			go.tag = tag;
			go.AddComponent<BoxCollider2D>().isTrigger = true;
			return go;
		}

		/// <summary>A button (with its Image as target graphic) whose onClick calls the handler, as the scene wires it.</summary>
		public static Button Button(GameObject parent, string name, UnityAction onClick)
		{
			var go = Child(parent, name);
			var button = go.AddComponent<Button>();
			button.targetGraphic = go.AddComponent<Image>();
			if (onClick != null) button.onClick.AddListener(onClick);
			return button;
		}

		/// <summary>
		/// Fills the still-empty serialized engine references (GameObject, Transform, renderers, UI, text...) with
		/// blank children of the field's type, as plain placeholders. Game-type references are set by the caller.
		/// </summary>
		public static T Fill<T>(T c) where T : Component
		{
			for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					bool serialized = f.IsPublic ? !f.IsDefined(typeof(HideInInspector)) && !f.IsDefined(typeof(NonSerializedAttribute)) : f.IsDefined(typeof(SerializeField));
					var type = f.FieldType;
					if (!serialized || (f.GetValue(c) as Object) != null) continue;
					if (type == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
					else if (type == typeof(Transform)) f.SetValue(c, Child(c.gameObject, f.Name).transform);
					else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && (type.Namespace == "TMPro" || type.Namespace.StartsWith("UnityEngine")))
						f.SetValue(c, Child(c.gameObject, f.Name).AddComponent(type));
				}
			return c;
		}

		/// <summary>Sets a (private) serialized field, as the Inspector would.</summary>
		public static void Set(object target, string field, object value)
		{
			Field(target, field).SetValue(target, value);
		}

		public static T Get<T>(object target, string field)
		{
			return (T)Field(target, field).GetValue(target);
		}

		static FieldInfo Field(object target, string field)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
				if (t.GetField(field, Fields) is FieldInfo f) return f;
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}
	}

	/// <summary>
	/// The pooled prefabs, built once and handed to the ObjectPooler. Roads carry the geometry the scripts read:
	/// a straight is 4.25 long; a half turn is a quarter circle of radius 4.575 round its pivot (the pin), a full
	/// turn a half circle; a back turn runs 4.25 × 1.278 up, then loops 270° round a pivot 3.205 aside and crosses
	/// its own entry. All turn right; SetFlip (negative x scale) mirrors them into left turns.
	/// </summary>
	public static class Prefabs
	{
		public const float Straight = 4.25f, Radius = 4.575f, BackRadius = 3.205f, BackRun = 4.25f * 1.278f;

		public static List<ObjectPoolItem> Pool()
		{
			float r = Radius, d = 0.7071f;
			return new List<ObjectPoolItem>
			{
				Item(StraightRoad(), 12),
				Item(Turn<RoadTurn>("RoadTurn", new Vector3(r, r), -90, new Vector3(r, 0), new Vector3(r - r * d, r * d), false), 6),
				Item(Turn<FullTurnRoad>("FullTurnRoad", new Vector3(2 * r, 0), 180, new Vector3(r, 0), new Vector3(r, r), false), 3),
				Item(BackTurn(), 3),
				Item(Road<RoadScaler>("RoadScaler", new Vector3(0, Straight), 0), 1),
				Item(RubyItemPrefab(), 20),
				Item(Trail(), 4),
				Item(FlowRuby(), 20),
				Item(MissionRow(), 10),
			};
		}

		static ObjectPoolItem Item(PoolableObject prefab, int amount)
		{
			return new ObjectPoolItem { ObjectToPool = prefab, AmountToPool = amount, ShouldExpand = true };
		}

		static T Road<T>(string name, Vector3 end, float endAngle) where T : RoadObject
		{
			var go = Asset(name);
			go.tag = "Road";
			go.AddComponent<SpriteRenderer>().sortingLayerName = "Road";
			var enter = go.AddComponent<BoxCollider2D>();
			enter.isTrigger = true;
			var road = go.AddComponent<T>();
			Set(road, "EndPoint", Child(go, "EndPoint", end, endAngle).transform);
			Set(road, "enterCollider", enter);
			var walls = new List<GameObject>();
			foreach (var side in new[] { "WallLeft", "WallRight" })
			{
				var wall = Tagged(go, side, "RoadWall");
				wall.SetActive(false);
				walls.Add(wall);
			}
			Set(road, "Walls", walls);
			Set(road, "normalRoads", new List<SpriteRenderer> { Child<SpriteRenderer>(go, "Normal") });
			Set(road, "perfectRoads", new List<SpriteRenderer> { Child<SpriteRenderer>(go, "Perfect") });
			return road;
		}

		static RoadStraight StraightRoad()
		{
			var road = Road<RoadStraight>("RoadStraight", new Vector3(0, Straight), 0);
			var arrows = Child(road.gameObject, "Arrows");
			Set(road, "arrows", arrows);
			Set(road, "arrowSprites", new List<SpriteRenderer> { arrows.AddComponent<SpriteRenderer>() });
			return road;
		}

		static T Turn<T>(string name, Vector3 end, float endAngle, Vector3 pivot, Vector3 index, bool sortChanger) where T : RoadTurn
		{
			var road = Road<T>(name, end, endAngle);
			var go = road.gameObject;
			Set(road, "PivotPoint", Child(go, "Pivot", pivot).transform);
			var pin = Child(go, "Pin", pivot);
			pin.AddComponent<SpriteRenderer>();
			road.Pin = pin.AddComponent<Pin>();
			Set(road.Pin, "pinJoint", pin.AddComponent<HingeJoint2D>());
			var text = Child(go, "IndexText", index);
			var indexText = text.AddComponent<PointIndexText>();
			Set(indexText, "text", text.AddComponent<TextMeshPro>());
			Set(road, "RoadIndexText", indexText);
			var point = Tagged(go, "IndexPoint", "IndexPoint", index).AddComponent<PointCollider>();
			point.PointIndex = indexText;
			point.IsSortChanger = sortChanger;
			return road;
		}

		static RoadBackTurn BackTurn()
		{
			float b = BackRadius, h = BackRun, d = 0.7071f;
			var exit = new Vector3(b, h - b);
			var road = Turn<RoadBackTurn>("RoadBackTurn", exit, 90, new Vector3(b, h), new Vector3(b + b * d, h + b * d), true);
			var go = road.gameObject;
			Set(road, "EnterRoad", Child(go, "EnterRoad", new Vector3(0, h / 2)).transform);
			Set(road, "ExitRoad", Child(go, "ExitRoad", exit).transform);
			Set(road, "PerfectPoint", Child(go, "PerfectPoint", exit).transform);
			return road;
		}

		static RubyItem RubyItemPrefab()
		{
			var go = Asset("RubyItem");
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<CircleCollider2D>().isTrigger = true;
			return go.AddComponent<RubyItem>();
		}

		static WheelTrail Trail()
		{
			var go = Asset("WheelTrail");
			var trail = go.AddComponent<TrailRenderer>();
			var wheelTrail = go.AddComponent<WheelTrail>();
			Set(wheelTrail, "trail", trail);
			return wheelTrail;
		}

		static Ruby FlowRuby()
		{
			var go = Asset("Ruby");
			go.AddComponent<Image>();
			go.AddComponent<ParticleSystem>();
			return go.AddComponent<Ruby>();
		}

		static MissionButton MissionRow()
		{
			var go = Asset("MissionButton");
			go.AddComponent<Image>();
			var row = go.AddComponent<MissionButton>();
			Set(row, "background", go.GetComponent<Image>());
			Set(row, "claimButton", Button(go, "ClaimButton", row.ClaimButtonPressed));
			Set(row, "skipButton", Button(go, "SkipButton", row.SkipButtonPressed));
			return Fill(row);
		}
	}
}
