// The start: does Unity's part for the game's scripts. Builds the scene, runs the loop, and reads one
// command a line from standard input (see README.md); end of input quits as closing the window does.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = "data";
		for (int i = 0; i < args.Length - 1; i++)
			if (args[i] == "--data")
				data = args[i + 1];
		Start(data);
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!Commands.Execute(line, Console.Out))
				return 0;
		Commands.Execute("quit", Console.Out);
		return 0;
	}

	/// <summary>Builds the scene on the data folder and runs its first frame, as Unity's scene load does.</summary>
	public static void Start(string data)
	{
		Directory.CreateDirectory(data);
		Application.DataFolder = Path.GetFullPath(data);
		Scene.Build();
		GameLoop.Frame();
	}
}
