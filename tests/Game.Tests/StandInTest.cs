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

		/// <summary>Restarts the game as the end of a round does and lets the new scene start.</summary>
		protected static void Restart()
		{
			GameManager.RestartGame();
			Engine.Step(3);
		}

		/// <summary>The engine records an exception in a message, coroutine or callback as an "Error:" line.</summary>
		protected static void NoErrors()
		{
			Assert.DoesNotContain(Engine.Records, r => r.StartsWith("Error:"));
		}
	}
}
