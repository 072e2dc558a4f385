// Stand-in for the game's level and vehicle .tscn scene files (Tutorial, Level1-4, Child, Car, Ambulance, Tram):
// the node trees, exported values, groups and signal connections that their scripts rely on.
using System.Linq;
using Godot;
using Godot.Collections;

namespace LightDuty.Stubs;

internal static partial class SceneFiles
{
	private static Node Level(int stage, string sceneName, int children)
	{
		var manager = new LightManager
		{
			Name = "Node2D", IsTutorial = stage == 0, ChildGoTime = 1, CarGoTime = 1, CAmount = children, CarAmount = 40, LAmount = 3,
			SpawnPointAmount = 2, SpawnPointAmountCar = 4,
			ChildSpawmDirection = new[] { "Up", "Right" }, CarSpawmDirection = new[] { "Down", "Left", "Up", "Right" },
			ChildCanSpawn = new Array<bool> { true, true }, CarCanSpawn = new Array<bool> { true, true, true, true },
		};
		Export(manager, "Stage", stage);
		manager.ChildSpawnPoints = Areas(Add<Node2D>(manager, "ChildSpawnPoints"), "SpawnPointChild", "Spawn0", "Spawn1");
		manager.CarSpawnPoints = Areas(Add<Node2D>(manager, "CarSpawnPoints"), "SpawnPointCar", "Spawn0", "Spawn1", "Spawn2", "Spawn3");
		Add(manager, "ChildTimer", new Timer { WaitTime = 3 }).Start();
		Add(manager, "CarTimer", new Timer { WaitTime = 2 }).Start();
		Button pause = ExportNew<Button>(manager, manager, "Pause")[0];
		Export(manager, "GreenVertical", Enumerable.Range(0, 3).Select(i => Add<TileMapLayer>(manager, "GreenVertical" + i)).ToArray());
		Export(manager, "GreenHorizontal", Enumerable.Range(0, 3).Select(i => Add<TileMapLayer>(manager, "GreenHorizontal" + i)).ToArray());
		Area2D[] lights = Areas(manager, null, "Valot0", "Valot1", "Valot2");
		for (int i = 0; i < lights.Length; i++)
			lights[i].Connect("input_event", new Callable(manager, "TL" + i));
		Areas(manager, "PlayZone", "PlayZone");
		foreach (string group in new[] { "TurnPointNE", "TurnPointSE", "TurnpointLR", "TurnpointUR" })
			Add(manager, group, new TurnPoint()).AddToGroup(group);

		var pauseMenu = Add(manager, "Pause Menu", new PauseMenu { ProcessMode = Node.ProcessModeEnum.Always });
		ExportNew<Button>(pauseMenu, Add<Control>(pauseMenu, "PauseMenu"), "Continue", "Reset", "Options", "Quit");
		Export(pauseMenu, "SceneName", sceneName);

		var endMenu = Add(manager, "Game End Menu", new GameEndMenu { ProcessMode = Node.ProcessModeEnum.Always });
		Control end = Add<Control>(endMenu, "EndMenu");
		ExportNew<Label>(endMenu, end, "_points");
		ExportNew<Button>(endMenu, end, "EndReset", "EndQuit");
		ExportNew<TextureRect>(endMenu, end, "Success", "Failure", "Star0", "Star1", "Star2", "Star3");
		Export(endMenu, "SceneName", sceneName);

		var startTimer = Add(manager, "Start Timer", new StartTimer { ProcessMode = Node.ProcessModeEnum.Always });
		Export(startTimer, "_countDown", Add(startTimer, "CountDown", new Label { Text = "3" }));
		Export(startTimer, "_timer", Add<Timer>(startTimer, "StartTimer"));
		Export(startTimer, "Pause", pause);

		if (stage == 0)
		{
			var tutorial = Add(manager, "Tutorial", new Tutorial());
			ExportNew<Button>(tutorial, tutorial, "Continue");
			ExportNew<Control>(tutorial, tutorial, "Hint");
			Areas(Add<Node2D>(manager, "TutorialPoints"), null, "1", "2", "3", "4", "5", "6", "7", "8");
		}
		if (stage >= 3)
		{
			manager.Siren = Add<AudioStreamPlayer>(manager, "SirenSound");
			Add<Siren>(manager, "SirenLight");
			manager.AmbulanceAmount = 2;
			manager.SpawnPointAmountAmbulance = 1;
			manager.AmbulanceSpawnPoints = Areas(Add<Node2D>(manager, "AmbulanceSpawnPoints"), null, "Spawn0");
			manager.AmbulanceSpawmDirection = new[] { "Left" };
			manager.TramSpawnPoint = Add<Area2D>(manager, "TramSpawnPoint");
			Areas(manager, "TramStop", "TramStop");
		}
		return manager;
	}

	/// <summary>A vehicle's or child's area: its groups, and the body's methods that its entered and exited signals call.</summary>
	private static void Body(Node body, string[] groups, string[] entered, string[] exited)
	{
		Area2D area = Areas(body, null, "Area2D")[0];
		foreach (string group in groups)
			area.AddToGroup(group);
		foreach (string method in entered)
			area.Connect("area_entered", new Callable(body, method));
		foreach (string method in exited)
			area.Connect("area_exited", new Callable(body, method));
	}

	private static Node Child()
	{
		var child = new Child { Name = "Child" };
		Add<AnimationPlayer>(Add<AnimatedSprite2D>(child, "AnimatedSprite2D"), "AnimationPlayer").Lengths["Death"] = 1;
		Add(child, "PatienceTimer", new Timer { WaitTime = 5, OneShot = true });
		ExportNew<CollisionShape2D>(child, child, "CollisionUp", "CollisionRight", "CollisionLeft", "CollisionDown");
		child.PatienceWarning = new[] { "PatienceWarning", "PatienceWarningRed" }.Select(name => Add(child, name, new Sprite2D { Visible = false })).ToArray();
		Body(child, new[] { "Kid" }, new[] { "TrafficLight", "Die", "ChildInWay", "CantSpawn", "Turn", "TukeTurn" }, new[] { "ChildNoWay", "CanSpawn", "Score" });
		return child;
	}

	private static Node Car()
	{
		var car = new Car { Name = "Car" };
		car.Skin = new[] { "Skin0", "Skin1", "Skin2" }.Select(name => Add(car, name, new Sprite2D { Visible = false })).ToArray();
		Body(car, new[] { "Car", "RearCar" }, new[] { "TrafficLight", "CarInWay", "CantSpawn" }, new[] { "CarNoWay", "CanSpawn", "DeSpawn" });
		return car;
	}

	private static Node Ambulance()
	{
		var ambulance = new Ambulance { Name = "Ambulance" };
		Body(ambulance, new[] { "Ambulance" }, new[] { "CarInWay", "DeSpawn" }, new[] { "CarNoWay", "DeSpawn" });
		return ambulance;
	}

	private static Node Tram()
	{
		var tram = new Tram { Name = "Tram" };
		Body(tram, new[] { "Tram" }, new[] { "CarInWay", "TramStop" }, new[] { "CarNoWay", "DeSpawn" });
		return tram;
	}
}
