/*
 * A Godot 2D car drives one of four ways each physics frame and stops at traffic-light areas or
 * behind cars and trams. Light state comes from the LightManager node fetched in _Ready, which
 * must run before the signal handlers because it also sizes Stuck from LAmount. A stop sets Moving
 * false and flags the light in Stuck; Wait later schedules Go to clear the flags and resume.
 */
using Godot;
using LightDuty;
using System.Threading;

public partial class Car : CharacterBody2D
{
	/// <summary>
	/// True while travelling vertically; it decides which Redlight value stops the car.
	/// </summary>
	bool UpOrDown = false;
	LightManager _LM = new LightManager();
	public float Speed = 20000;
	[Export]
	public bool Moving = true;
	public string Dir;
	[Export]
	public Sprite2D[] Skin;

	public bool[] Stuck;

	public override void _Ready()
	{
		_LM = GetNode<LightManager>("/root/Node2D");
		Stuck = new bool[_LM.LAmount];
	}

    public override void _PhysicsProcess(double delta)
    {
		var velocity = Velocity;
		
		switch(Dir)
		{
			case "Up":
				RotationDegrees = 90;
				// Speed is scaled by delta, so at 60 frames per second 20000 gives about 333 units
				// per second.
				velocity.Y = -Speed * (float)delta;
				UpOrDown = true;
				break;
			case "Down":
				RotationDegrees = -90;
				velocity.Y = Speed * (float)delta;
				UpOrDown = true;
				break;
			case "Left":
				RotationDegrees = 0;				
				velocity.X = -Speed * (float)delta;
				UpOrDown = false;
				break;
			case "Right":
				RotationDegrees = 180;				
				velocity.X = Speed * (float)delta;
				UpOrDown = false;
				break;
		}
		
		Velocity = velocity;
		if(Moving)
		{
			MoveAndSlide();
		}
    }

	public void TrafficLight(Node area)
	{
		int Light;

		switch(area.Name)
			{
				case "Valot0":
					Light = 0;
					GetStuck(Light);
					break;
				case "Valot1":
					Light = 1;
					GetStuck(Light);
					break;
				case "Valot2":
					Light = 2;
					GetStuck(Light);
					break;
			}
	}

	void GetStuck(int Light)
	{
		// Vertical cars stop when Redlight is true and horizontal ones when it is false, so one
		// flag serves both roads.
		if(_LM.Redlight[Light] && UpOrDown)
		{
			Moving = false;
			Stuck[Light] = true;
		}
		else if(!_LM.Redlight[Light] && !UpOrDown)
		{
			Moving = false;
			Stuck[Light] = true;
		}
	}

	public bool CheckMove(int Light)
	{
		if(!Moving && AmIStuck())
		{
			// The result is the reverse of GetStuck, so a vertical car held on true gets true once
			// the flag turns false.
			if(_LM.Redlight[Light] && !UpOrDown)
			{
				return true;
			}
			else if(!_LM.Redlight[Light] && UpOrDown)
			{
				return true;
			}
			return false;
		}
		return false;
	}

	public void CarInWay(Node area)
	{
		if(area.IsInGroup("RearCar") || area.IsInGroup("Tram"))
		{
			Moving = false;
		}
	}

	public void CarNoWay(Node area)
	{
		// The car stays stopped while any light still holds it.
		if((area.IsInGroup("RearCar") && !AmIStuck()) || (area.IsInGroup("Tram") && !AmIStuck()))
		{
			Moving = true;
		}
	}

	public void DeSpawn(Area2D border)
	{
		if(border.IsInGroup("PlayZone"))
		{
			QueueFree();
		}
	}

	public bool AmIStuck()
	{
		for(int i=0; i < Stuck.Length; i++)
		{
			if(Stuck[i] == true)
			{
				return true;
			}
		}
		return false;
	}

	public void UnStuck()
	{
		for(int i =0; i < Stuck.Length; i++)
			{
				if(Stuck[i] == true)
				{
					Stuck[i] = false;
				}
			}
	}

	public void CantSpawn(Node area)
	{
		if(area.IsInGroup("SpawnPointCar"))
			{
			_LM.CantSpawnCar(area.Name);
			}
	}

	public void CanSpawn(Node area)
		{
		if(area.IsInGroup("SpawnPointCar"))
		{
			_LM.CanSpawnCar(area.Name);
		}
	}
	public void Wait()
	{
		// Go runs after CarGoTime seconds.
		var timer = GetTree().CreateTimer(_LM.CarGoTime);
		timer.Timeout += () => Go();
		
	}
	public void Go()
	{
		UnStuck();
		Moving = true;
	}
}
