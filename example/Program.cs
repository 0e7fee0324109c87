using System;
using UnityEngine;

namespace Example
{
	/// <summary>The start: boots the game with PlayerPrefs in ./game.prefs, then runs the commands read from standard input.</summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			Engine.Echo = true;
			Host.Boot("./game.prefs");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				Console.Write(Host.Run(line));
				if (line.Trim() == "quit") return;
			}
			Host.Run("quit");
		}
	}
}
