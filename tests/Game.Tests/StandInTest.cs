using System;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>Every test starts on a fresh engine stand-in: objects, scenes, time, PlayerPrefs and SDK records.</summary>
	public abstract class StandInTest
	{
		protected StandInTest()
		{
			Engine.Reset();
		}
	}
}
