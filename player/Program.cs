using System;
using UnityEngine;

/// <summary>
/// `dotnet run --project player`: starts the game, then runs one command a line from standard input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Player.Boot();
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null) {
			if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) {
				EngineHost.Print("> " + line.Trim());
			}
			Player.Exec(line);
		}
		if (EngineHost.QuitRequested) {
			EngineHost.Print("[quit]");
		}
		// Unity writes the PlayerPrefs when the app closes.
		PlayerPrefs.Save();
	}
}
