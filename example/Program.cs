/*
 * Runs each non-blank, non-# stdin line as a command after Load, printing status and draws, and
 * saves prefs at end of input.
 */
using System;
using UnityEngine;

Scene.Load();
string line;
while ((line = Console.ReadLine()) != null) {
	line = line.Trim();
	if (line == "" || line.StartsWith("#"))
		continue;
	Scene.Command(line);
	Console.WriteLine(Scene.Status());
	foreach (string drawn in GUI.drawn)
		Console.WriteLine("  " + drawn);
}
PlayerPrefs.Save();
