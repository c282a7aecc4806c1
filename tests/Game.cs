using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>Runs the example host as a player would: a command script on its input, its screen read back.</summary>
public sealed class Game : IDisposable
{
	public readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");
	string xml;
	string options = " --seed 3";

	/// <summary>An option of the host: another seed, the track's lanes.</summary>
	public Game Option(string option)
	{
		options += " " + option;
		return this;
	}

	/// <summary>A phone that has played before: these saved values are on it.</summary>
	public Game Saved(params string[] keyValues)
	{
		var lines = new List<string>();
		for (int i = 0; i + 1 < keyValues.Length; i += 2) lines.Add(keyValues[i] + "\t" + keyValues[i + 1]);
		File.AppendAllLines(Prefs, lines);
		return this;
	}

	/// <summary>The game's constants with some values changed.</summary>
	public Game Constant(string name, string value)
	{
		string source = xml ?? Path.Combine(AppContext.BaseDirectory, "Constants.xml");
		string text = Regex.Replace(File.ReadAllText(source), "NAME=\"" + name + "\" VALUE=\"[^\"]*\"", "NAME=\"" + name + "\" VALUE=\"" + value + "\"");
		xml = Prefs + ".xml";
		File.WriteAllText(xml, text);
		return this;
	}

	public string Play(params string[] commands)
	{
		string dll = Path.Combine(AppContext.BaseDirectory, "Example.dll");
		string args = "exec \"" + dll + "\" --prefs \"" + Prefs + "\"" + (xml != null ? " --xml \"" + xml + "\"" : "") + options;
		var start = new ProcessStartInfo("dotnet", args)
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		using Process p = Process.Start(start);
		var log = new System.Text.StringBuilder();
		p.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
		p.BeginErrorReadLine();
		p.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
		p.StandardInput.Close();
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		if (output.Contains("EXCEPTION")) throw new Exception("the game raised an exception:\n" + output);
		lock (log) return output + "--- log\n" + log;
	}

	/// <summary>The screens printed by "hud", in order.</summary>
	public static string[] Screens(string output)
	{
		return output.Substring(0, output.IndexOf("--- log")).Split("--- screen").Skip(1).Select(s => s.Substring(0, s.IndexOf("\n---\n") + 1)).ToArray();
	}

	/// <summary>A number printed after the label or word given, e.g. Value(screen, "fuel ").</summary>
	public static float Value(string screen, string before)
	{
		Match m = Regex.Match(screen, Regex.Escape(before) + @"(-?[0-9.]+)");
		if (!m.Success) throw new Exception("no '" + before + "' in:\n" + screen);
		return float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	public void Dispose()
	{
		File.Delete(Prefs);
		if (xml != null) File.Delete(xml);
	}
}
