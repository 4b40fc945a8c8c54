using System;
using UnityEngine;

/// <summary>
/// Starts the game at the first scene (or the one named on the command line) and runs it from the
/// commands read on standard input, one a line, until the input ends or the game quits.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		Shell shell = new Shell(System.Console.Out);
		Host.SceneLoaded += name => System.Console.WriteLine("[scene loaded: " + name + "]");
		Host.Start(args.Length > 0 ? args[0] : null);
		string line;
		while (!Host.QuitRequested && (line = System.Console.ReadLine()) != null)
			shell.Run(line);
		if (Host.QuitRequested) System.Console.WriteLine("[quit]");
		return 0;
	}
}
