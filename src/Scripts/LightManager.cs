/*
 * Runs one traffic-light level. It keeps each light's red/green state and spawns children, cars,
 * ambulances and trams from scene files at exported spawn points, and it ends the level once every
 * child has gone. _Ready sizes its arrays from the exported counts, sets the first light visuals
 * by Stage, makes one cooldown timer per light and spawns the first child and car; after that,
 * ChildTimer and CarTimer drive further spawns. Clicking a light flips its Redlight flag and its
 * two tile layers, starts its cooldown and tells waiting children and cars to re-check. Each child
 * reports back through ChildGone, and when the count reaches CAmount, GameEnds pauses the tree and
 * saves the score and stars.
 */
using Godot;
using Godot.Collections;
using System;

namespace LightDuty;

public partial class LightManager : Node2D
{
	/// <summary>
	/// These counters also serve as the index of the next free slot in _child, _car and _ambulance,
	/// and spawning stops once they reach CAmount, CarAmount or AmbulanceAmount.
	/// </summary>
	private int KidsMade = 0;
	private int CarsMade = 0;
	private int AmbulanceMade = 0;
	[Export] public bool IsTutorial;
	public Tutorial Tut;
	[Export] public float ChildGoTime;
	[Export] public float CarGoTime;
	[Export] public int SpawnPointAmount;
	/// <summary>
	/// Indexes ChildSpawnPoints, ChildSpawmDirection and ChildCanSpawn together, so those three
	/// need matching lengths; SpawnPointChanger moves it forward.
	/// </summary>
	private int SpawnPoint = 0;
	[Export] public int SpawnPointAmountCar;
	private int SpawnPointCar = 0;
	[Export] public int SpawnPointAmountAmbulance;
	private int SpawnPointAmbulance = 0;
	[Export] public AudioStreamPlayer Siren;
	public Siren SirenLight;
	[Export] public int CAmount;
	[Export] public int CarAmount;
	[Export] public int AmbulanceAmount;
	[Export] public int LAmount;
	/// <summary>
	/// True while that light's cooldown timer runs; the TL handlers ignore clicks on a light while
	/// it is set.
	/// </summary>
	private bool[] LightJustPressed;
	public bool[] Redlight;
	private Child[] _child;
	private Car[] _car;
	private Ambulance[] _ambulance;
	public Tram _tram;
	private string _ChildScenePath = "res://Scenes/Child.tscn";
	private string _CarScenePath = "res://Scenes/Car.tscn";
	private string _AmbulanceScenePath = "res://Scenes/Ambulance.tscn";
	private string _TramScenePath = "res://Scenes/Tram.tscn";
	private string _CooldownScenePath = "res://Scenes/LightCooldown.tscn";
	private Timer[] _LightCooldown;
	private PackedScene _ChildScene;
	private PackedScene _CarScene;
	private PackedScene _AmbulanceScene;
	private PackedScene _TramScene;
	private PackedScene _LCScene;
	[Export] public Area2D[] ChildSpawnPoints;
	[Export] public string[] ChildSpawmDirection;
	[Export] public Area2D[] CarSpawnPoints;
	[Export] public string[] CarSpawmDirection;
	[Export] public Area2D[] AmbulanceSpawnPoints;
	[Export] public string[] AmbulanceSpawmDirection;
	[Export] public Area2D TramSpawnPoint;
	[Export] public Array<bool> CarCanSpawn;
	[Export] public Array<bool> ChildCanSpawn;
	[Export] private TileMapLayer[] GreenVertical;
	[Export] private TileMapLayer[] GreenHorizontal;
	[Export] private int Stage = 0;
	/// <summary>
	/// Counts distinct children reported through ChildGone; when it equals CAmount the level ends.
	/// </summary>
	private int _childGone = 0;
	private string filePath = "res//SavedPoints.csv";
	[Export] private Button Pause = null;
	private SceneTree _sceneTree = null;
	private Control _pauseMenu = null;
	private Timer ChildTimer;
	private Timer CarTimer;
	private Control _EndMenu = null;
	public int Score = 0;
	public int Stars = 0;
	private RandomNumberGenerator rng = new RandomNumberGenerator();
	public bool Sound = true;

	public override void _Ready()
	{
		// The arrays are sized from the exported counts, and GreenVertical and GreenHorizontal
		// must hold at least LAmount entries for the loops below.
		_child = new Child[CAmount];
		_car = new Car[CarAmount];
		_ambulance = new Ambulance[AmbulanceAmount];
		_tram = new Tram();
		LightJustPressed = new bool[LAmount];
		Redlight = new bool[LAmount];
		_LightCooldown = new Timer[LAmount];
		// These branches exclude each other, so a tutorial level never fetches SirenLight and
		// MakeAmbulance then skips the siren.
		if (IsTutorial == true)
		{
			Tut = GetNode<Tutorial>("Tutorial");
		}
		else if (Stage == 3)
		{
			SirenLight = GetNode<Siren>("SirenLight");
		}
		else if (Stage == 4)
		{
			SirenLight = GetNode<Siren>("SirenLight");
		}
		_ChildScene = ResourceLoader.Load<PackedScene>(_ChildScenePath);
		_CarScene = ResourceLoader.Load<PackedScene>(_CarScenePath);
		_AmbulanceScene = ResourceLoader.Load<PackedScene>(_AmbulanceScenePath);
		_TramScene = ResourceLoader.Load<PackedScene>(_TramScenePath);
		_LCScene = ResourceLoader.Load<PackedScene>(_CooldownScenePath);
		ChildTimer = GetNode<Timer>("ChildTimer");
		ChildTimer.Timeout += OnTimerTimeout;
		CarTimer = GetNode<Timer>("CarTimer");
		CarTimer.Timeout += OnCarTimerTimeout;
		_sceneTree = GetTree();
		_pauseMenu = GetNode<Node>("Pause Menu").GetNode<Control>("PauseMenu");
		_pauseMenu.Visible = false;

		_EndMenu = GetNode<Node>("Game End Menu").GetNode<Control>("EndMenu");
		_EndMenu.Visible = false;
		Pause.Connect(Button.SignalName.Pressed, new Callable(this, "OnPausePressed"));
		// Stages 2 and 4 start with horizontal green shown and Redlight true; the other stages
		// show vertical green and leave Redlight false.
		for (int i = 0; i < LAmount; i++)
		{
			switch (Stage)
			{
				case 2:
					GreenVertical[i].Visible = false;
					GreenHorizontal[i].Visible = true;
					Redlight[i] = true;
					break;
				case 4:
					GreenVertical[i].Visible = false;
					GreenHorizontal[i].Visible = true;
					Redlight[i] = true;
					break;
				default:
					GreenVertical[i].Visible = true;
					GreenHorizontal[i].Visible = false;
					break;
			}
		}
		for (int i = 0; i < LAmount; i++)
		{
			// Each cooldown timer is added as a child so it runs in the tree; LightCooldown finds
			// it by light index.
			_LightCooldown[i] = _LCScene.Instantiate<Timer>();
			AddChild(_LightCooldown[i]);
		}
		MakeAKid();
		MakeACar();
	}
	public override void _Process(double delta)
	{
	}
	private void OnPausePressed()
	{
		// Pause is set, not toggled, so this handler never resumes the game.
		_pauseMenu.Visible = !_pauseMenu.Visible;
		_sceneTree.Paused = true;
	}
	public void TL0(Node viewport, InputEvent @event, int shapeIdx)
	{
		// Only light 0 checks IsTutorial, so in the tutorial clicks on light 0 do nothing while
		// lights 1 and 2 still respond.
		if (IsTutorial == false)
		{
			int Light = 0;
			if (LightJustPressed[Light] == false)
			{
				if (@event is InputEventMouseButton eventMouseButton)
				{
					// Only the press counts and not the release, so one click flips the light
					// once.
					if (eventMouseButton.Pressed == true)
					{
						ChangeLight(Light);
					}
				}
			}
		}
	}
	public void TL1(Node viewport, InputEvent @event, int shapeIdx)
	{
		int Light = 1;
		if (LightJustPressed[Light] == false)
		{
			if (@event is InputEventMouseButton eventMouseButton)
			{
				if (eventMouseButton.Pressed == true)
				{
					ChangeLight(Light);
				}
			}
		}
	}
	public void TL2(Node viewport, InputEvent @event, int shapeIdx)
	{
		int Light = 2;
		if (LightJustPressed[Light] == false)
		{
			if (@event is InputEventMouseButton eventMouseButton)
			{
				if (eventMouseButton.Pressed == true)
				{
					ChangeLight(Light);
				}
			}
		}
	}
	private void ChangeLight(int Light)
	{
		if (Redlight[Light] == false)
		{
			Redlight[Light] = true;
		}
		else
		{
			Redlight[Light] = false;
		}
		// The two layers are flipped together with Redlight, which keeps the pairing that _Ready
		// set up.
		GreenVertical[Light].Visible = !GreenVertical[Light].Visible;
		GreenHorizontal[Light].Visible = !GreenHorizontal[Light].Visible;
		LightCooldown(Light);
		// Null slots are children not yet spawned or already gone; a live child that passes
		// CheckMove for this light and is marked Stuck there is told to Wait.
		for (int i = 0; i < CAmount; i++)
		{
			if (_child[i] != null)
			{
				if (_child[i].CheckMove(Light) == true)
				{
					if (_child[i].Stuck[Light] == true)
					{
						_child[i].Wait();
					}
				}
			}
		}
		for (int i = 0; i < CarAmount; i++)
		{
			if (_car[i] != null)
			{
				if (_car[i].CheckMove(Light) == true)
				{
					if (_car[i].Stuck[Light] == true)
					{
						_car[i].Wait();
					}
				}
			}
		}
	}
	private void OnTimerTimeout()
	{
		if (IsTutorial == false)
		{
			MakeAKid();
		}
	}
	private void OnCarTimerTimeout()
	{
		MakeACar();
	}
	public void Scored()
	{
		Score++;
		GD.Print("Scored " + Score);
	}
	public void ChildGone(int Child)
	{
		// The null check means repeated calls for the same index count only once; with CAmount 10,
		// the tenth distinct child ends the game.
		if (_child[Child] != null)
		{
			_childGone++;
			
			_child[Child] = null;
			GD.Print("ChildGone " + _childGone);
			if (_childGone == CAmount)
			{
				GameEnds();
			}
		}
	}
	private void GameEnds()
	{
		GD.Print("peli loppu");
		Pause.Visible = false;
		_EndMenu.Visible = !_EndMenu.Visible;
		_sceneTree.Paused = true;
		var EndMenu = GetNode<GameEndMenu>("Game End Menu");
		EndMenu.GameEndVisual();
		// Stars is read after GameEndVisual runs, then saved with Stage and Score.
		Stars = EndMenu.Stars;
		new Scores().AddScore(Stage, Score, Stars);
		
	}
	public void LightCooldown(int Light)
	{
		LightJustPressed[Light] = true;
		_LightCooldown[Light].Start();
		// The lambda captures Light, so the timer clears the flag for the light that was pressed.
		_LightCooldown[Light].Timeout += () => LightCooldownOver(Light);
	}
	public void LightCooldownOver(int Light)
	{
		LightJustPressed[Light] = false;
	}
	public void CantSpawnChild(string Spawner)
	{
		// Unknown spawner names fall through and change nothing.
		switch (Spawner)
		{
			case "Spawn0":
				ChildCanSpawn[0] = false;
				break;
			case "Spawn1":
				ChildCanSpawn[1] = false;
				break;
		}
	}
	public void CanSpawnChild(string Spawner)
	{
		switch (Spawner)
		{
			case "Spawn0":
				ChildCanSpawn[0] = true;
				break;
			case "Spawn1":
				ChildCanSpawn[1] = true;
				break;
		}
	}
	public void CantSpawnCar(string Spawner)
	{
		switch (Spawner)
		{
			case "Spawn0":
				CarCanSpawn[0] = false;
				break;
			case "Spawn1":
				CarCanSpawn[1] = false;
				break;
			case "Spawn2":
				CarCanSpawn[2] = false;
				break;
			case "Spawn3":
				CarCanSpawn[3] = false;
				break;
		}
	}
	public void CanSpawnCar(string Spawner)
	{
		switch (Spawner)
		{
			case "Spawn0":
				CarCanSpawn[0] = true;
				break;
			case "Spawn1":
				CarCanSpawn[1] = true;
				break;
			case "Spawn2":
				CarCanSpawn[2] = true;
				break;
			case "Spawn3":
				CarCanSpawn[3] = true;
				break;
		}
	}
	public void SketchyPause()
	{
		Tut.Pause();
	}
	public void MakeAKid()
	{
		if (KidsMade < CAmount)
		{
			// When the current point is blocked, nothing spawns and SpawnPoint stays the same, so
			// the next ChildTimer timeout tries the same point again.
			if (ChildCanSpawn[SpawnPoint] == true)
			{

				_child[KidsMade] = _ChildScene.Instantiate<Child>();
				_child[KidsMade].Name = "Child" + KidsMade;
				AddChild(_child[KidsMade]);
				_child[KidsMade].GlobalPosition = ChildSpawnPoints[SpawnPoint].GlobalPosition;
				_child[KidsMade].Dir = ChildSpawmDirection[SpawnPoint];
				KidsMade++;
				SpawnPointChanger();
			}

		}
	}
	private void MakeACar()
	{
		if (CarsMade < CarAmount)
		{
			if (CarCanSpawn[SpawnPointCar] == true)
			{
				_car[CarsMade] = _CarScene.Instantiate<Car>();
				_car[CarsMade].Name = "Car" + CarsMade;
				AddChild(_car[CarsMade]);
				// RandiRange is inclusive, giving 0, 1 or 2, so Skin needs three entries.
				int CarSkin = rng.RandiRange(0, 2);
				_car[CarsMade].Skin[CarSkin].Visible = true;
				_car[CarsMade].GlobalPosition = CarSpawnPoints[SpawnPointCar].GlobalPosition;
				_car[CarsMade].Dir = CarSpawmDirection[SpawnPointCar];
				CarsMade++;
				SpawnPointChangerCar();
			}
			else
			{
				// A blocked point makes it try the next point only once. With points 0–3, point 0
				// blocked and point 1 free, the car spawns at 1 and SpawnPointCar becomes 2.
				SpawnPointChangerCar();
				if (CarCanSpawn[SpawnPointCar] == true)
				{
					MakeACar();
				}
			}
		}
	}
	private void MakeAmbulance()
	{
		if (AmbulanceMade < AmbulanceAmount)
		{
			_ambulance[AmbulanceMade] = _AmbulanceScene.Instantiate<Ambulance>();
			AddChild(_ambulance[AmbulanceMade]);
			// SpawnPointAmbulance is never advanced, so every ambulance uses spawn point 0.
			_ambulance[AmbulanceMade].GlobalPosition = AmbulanceSpawnPoints[SpawnPointAmbulance].GlobalPosition;
			_ambulance[AmbulanceMade].Dir = AmbulanceSpawmDirection[SpawnPointAmbulance];
			if (SirenLight != null)
			{
				SirenLight.AmbulanceOn = true;
				SirenLight.SirenLights();
			}
			AmbulanceMade++;
		}
	}
	private void MakeTram()
	{
		// Each tram replaces the _tram reference.
		_tram = _TramScene.Instantiate<Tram>();
		AddChild(_tram);
		_tram.GlobalPosition = TramSpawnPoint.GlobalPosition;
	}
	/// <summary>
	/// This runs after KidsMade is incremented. By default the points are used in turn, wrapping at
	/// SpawnPointAmount.
	/// </summary>
	private void SpawnPointChanger()
	{
		switch (Stage)
		{
			default:
				SpawnPoint++;
				if (SpawnPoint == SpawnPointAmount)
				{
					SpawnPoint = 0;
				}
				break;
			case 2:
				// Integer division: with CAmount 10, kids 0–4 come from point 0 and then the
				// switch happens; with CAmount 7 it happens after the third kid.
				if (KidsMade == CAmount / 2)
				{
					SpawnPoint = 1;
				}
				break;
			case 3:
				SpawnPoint++;
				if (SpawnPoint == SpawnPointAmount)
				{
					SpawnPoint = 0;
				}
				if (KidsMade == CAmount)
				{
					// The ambulance appears once, right after the last child spawns.
					MakeAmbulance();
				}
				break;
			case 4:
				// SpawnPoint never moves on stage 4. Ambulances follow the 5th and 15th child, and
				// trams follow the 10th and 20th.
				switch (KidsMade)
				{
					case 5:
						MakeAmbulance();
						break;
					case 10:
						MakeTram();
						break;
					case 15:
						MakeAmbulance();
						break;
					case 20:
						MakeTram();
						break;
				}
				break;
		}
	}
	private void SpawnPointChangerCar()
	{
		// Every stage takes the default branch here, cycling through the car spawn points.
		switch (Stage)
		{
			default:
				SpawnPointCar++;
				{
					if (SpawnPointCar == SpawnPointAmountCar)
					{
						SpawnPointCar = 0;
					}
				}
				break;
		}
	}
}
