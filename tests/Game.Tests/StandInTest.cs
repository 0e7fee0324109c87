using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Every test starts on a fresh engine stand-in: objects, scenes, time, PlayerPrefs and SDK records.</summary>
	public abstract class StandInTest
	{
		protected StandInTest()
		{
			Engine.Reset();
		}

		/// <summary>The engine records an exception in a message, coroutine or callback as an "Error:" line.</summary>
		protected static void NoErrors()
		{
			Assert.DoesNotContain(Engine.Records, r => r.StartsWith("Error:"));
		}
	}
}
