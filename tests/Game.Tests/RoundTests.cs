using System;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class RoundTests : StandInTest
	{
		readonly ITestOutputHelper output;
		public RoundTests(ITestOutputHelper o) { output = o; }

		static void Begin(bool tutorialShown = true)
		{
			Host.Boot(null);
			CarUserDataManager.Instance.IsTutorialShown = tutorialShown;
			Host.Run("touch"); Host.Run("lift"); Host.Run("frames 40");
		}

		string Track()
		{
			return string.Join("\n", Host.Roads.Select((r, i) => i + " " + r.GetRoadType() + " pos " + r.transform.position + " rot " + r.transform.eulerAngles.z + " sc " + r.transform.localScale + " end " + r.GetEndPoint().position + " endrot " + r.GetEndPoint().eulerAngles.z + (r == RoadFactory.Instance.LastEnteredRoad ? " <car" : "") + (r == RoadFactory.Instance.GetActiveRoad() ? " <pin" : "")));
		}

		[Fact]
		public void Explore()
		{
			Begin();
			output.WriteLine(Track());
			Host.Run("enter");
			var car = Host.Car;
			var pin = RoadFactory.Instance.GetActivePin();
			Host.Run("touch"); Host.Run("frames 2");
			var line = car.GetComponentInChildren<LineRenderer>();
			output.WriteLine("rope " + line.enabled + " joint " + Make.Get<HingeJoint2D>(pin, "pinJoint").connectedBody + " trails " + car.GetComponentsInChildren<WheelTrail>().Length);
			Host.Run("enter");
			output.WriteLine(Host.Status());
			Host.Run("enter");
			output.WriteLine(Host.Status());
			Host.Run("lift");
			output.WriteLine("rope " + line.enabled + " joint " + Make.Get<HingeJoint2D>(pin, "pinJoint").connectedBody);
			output.WriteLine(Host.Status());
			output.WriteLine(Track());
			foreach (var r in Engine.Records.Where(r => !r.StartsWith("Log:"))) output.WriteLine(r);
		}
	}
}
