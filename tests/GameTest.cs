using System;
using System.IO;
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

	public void Dispose()
	{
		GameLoop.Clear();
		Directory.Delete(Data, true);
	}
}
