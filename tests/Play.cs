using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh game: the example's scenes, an empty save folder, and the start's commands.
/// </summary>
public abstract class Play : IDisposable
{
	protected readonly StringWriter output = new StringWriter();
	protected readonly Shell shell;
	readonly string dataDir = Path.Combine(Path.GetTempPath(), "hexwar-tests-" + Guid.NewGuid().ToString("N"));

	protected Play()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Host.Reset();
		Host.Out = output;
		UnityEngine.Random.InitState(1);
		Scenes.Register();
		shell = new Shell(output);
	}

	public void Dispose()
	{
		Host.Reset();
		if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
	}

	protected void Start(string scene) { Host.Start(scene); Host.Frame(); }

	/// <summary>Runs the commands, one a line, as the start reads them.</summary>
	protected string Do(params string[] commands)
	{
		int from = output.GetStringBuilder().Length;
		foreach (string c in commands) shell.Run(c);
		return output.ToString().Substring(from);
	}

	protected static GameObject Obj(string path) { return Host.FindAny(path); }
	protected static string Scene { get { return Application.loadedLevelName; } }

	protected static void NoExceptions()
	{
		Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Log.Where(l => l.StartsWith("Exception"))));
	}
}
