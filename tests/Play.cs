/*
 * Boots the game through the host, routes every printed line into Log and feeds pad input frame by
 * frame. Tests read sound and scene events from Log, and drawn labels and textures from GUI.Draws.
 * Host and scene state are static, so the assembly runs its tests one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game through the example host, as a player with a pad.</summary>
public class Play
{
	public readonly List<string> Log = new List<string>();
	public readonly Main Sys;

	public Play(string scene = null)
	{
		Host.Print = text => Log.Add(text);
		Sys = Scenes.Boot(scene);
		Run(1);
	}

	public Play Run(int frames, string input = "")
	{
		Scenes.Hold(frames + " " + input);
		return this;
	}

	/// <summary>
	/// Holds the input for one frame, then runs gap frames with nothing held.
	/// </summary>
	public Play Press(string input, int gap = 1)
	{
		Run(1, input);
		return Run(gap);
	}

	public IEnumerable<string> Labels { get { return GUI.Draws.Where(d => d.label != null).Select(d => d.label); } }
	public IEnumerable<string> Textures { get { return GUI.Draws.Where(d => d.texture != null).Select(d => d.texture); } }

	public static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

	public static T Get<T>(object owner, string field)
	{
		// A Type passed as owner reads a static field.
		var type = owner as System.Type ?? owner.GetType();
		var f = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
		return (T)f.GetValue(owner is System.Type ? null : owner);
	}
}
