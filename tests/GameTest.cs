using System;
using System.IO;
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

	public void Dispose() => Directory.Delete(UserDir, true);
}
