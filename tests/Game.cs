using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>Runs the example host as a player would: a command script on its input, its screen read back.</summary>
public sealed class Game : IDisposable
{
	public readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");

	public string Play(params string[] commands)
	{
		string dll = Path.Combine(AppContext.BaseDirectory, "Example.dll");
		var start = new ProcessStartInfo("dotnet", "exec \"" + dll + "\" --prefs \"" + Prefs + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		using Process p = Process.Start(start);
		p.ErrorDataReceived += (s, e) => { };
		p.BeginErrorReadLine();
		p.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
		p.StandardInput.Close();
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		if (output.Contains("EXCEPTION")) throw new Exception("the game raised an exception:\n" + output);
		return output;
	}

	/// <summary>The last screen printed by "hud".</summary>
	public static string LastScreen(string output)
	{
		int at = output.LastIndexOf("--- screen");
		return at < 0 ? "" : output.Substring(at);
	}

	public void Dispose()
	{
		File.Delete(Prefs);
	}
}
