using System;
using System.IO;
using Godot;
using LightDuty.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LightDuty.Tests;

/// <summary>Each test plays on its own game host with its own user:// folder.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string UserDir = Directory.CreateTempSubdirectory("lightduty-").FullName;
	protected readonly GameHost Game;

	protected GameTest() => Game = new GameHost(UserDir);

	protected string SavedPoints => Path.Combine(UserDir, "SavedPoints.csv");

	protected LightManager Manager => (LightManager)Game.Scene;

	protected bool Shown(string path) => Game.Get<CanvasItem>(path).Visible;

	protected Area2D Area(string path) => Game.Get<Area2D>(path);

	protected Child Kid(int number) => Game.Get<Child>("Child" + number);

	/// <summary>Opens a level and runs its countdown.</summary>
	protected void Start(string level)
	{
		Game.Open($"res://Scenes/{level}.tscn");
		Game.Run(3);
	}

	public void Dispose() => Directory.Delete(UserDir, true);
}
