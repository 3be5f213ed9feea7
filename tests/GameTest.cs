using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the game as the host does, on a data folder of its own, and plays it through the host's typed
/// lines. The tests run as the editor's play mode, so QuitManager's teardown leaves the process alone.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Application.isEditor = true;
		Start();
	}

	/// <summary>Starts (again) on the same data folder, as a second start of the host does.</summary>
	protected void Start()
	{
		GameLoop.Clear();
		UnityEngine.Random.InitState(1);
		Program.Start(Data);
	}

	/// <summary>Runs typed lines and returns what they printed (`show` and the like).</summary>
	protected static string Type(params string[] lines)
	{
		StringWriter output = new StringWriter();
		foreach (string line in lines)
			Commands.Execute(line, output);
		return output.ToString();
	}

	/// <summary>Runs typed lines and returns what the game logged and the speaker played meanwhile.</summary>
	protected static string Logged(params string[] lines)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			Type(lines);
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	/// <summary>The same key pressed that many times.</summary>
	protected static string[] Keys(string key, int times) => Enumerable.Repeat("key " + key, times).ToArray();

	public void Dispose()
	{
		GameLoop.Clear();
		Directory.Delete(Data, true);
	}
}
