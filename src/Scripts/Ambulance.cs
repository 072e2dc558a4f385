/*
 * Drives a vehicle in one of four directions each physics frame, pausing while a car or tram area
 * overlaps it and freeing itself on its second play-zone contact, first switching the siren off
 * when sound is enabled.
 */
using Godot;
using LightDuty;

public partial class Ambulance : CharacterBody2D
{
	bool UpOrDown = false;
	LightManager _LM = new LightManager();
	public float Speed = 20000;
	[Export]
	public bool Moving = true;
	[Export]
	public string Dir;
	/// <summary>
	/// Set on the first play-zone contact, so only the next contact removes the vehicle.
	/// </summary>
	bool Spawned = false;

	public override void _Ready()
	{
		_LM = GetNode<LightManager>("/root/Node2D");
	}

    public override void _PhysicsProcess(double delta)
    {
		var velocity = Velocity;
		
		// Only the axis for the current direction is written; the other axis keeps its previous
		// value, and an unmatched Dir leaves velocity unchanged.
		switch(Dir)
		{
			case "Up":
				RotationDegrees = 90;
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
	
	public void CarInWay(Node area)
	{
		if(area.IsInGroup("RearCar") || area.IsInGroup("Tram"))
		{
			Moving = false;
		}
	}

	public void CarNoWay(Node area)
	{
		if(area.IsInGroup("RearCar") || area.IsInGroup("Tram"))
		{
			Moving = true;
		}
	}

	public void DeSpawn(Area2D border)
	{
		if(border.IsInGroup("PlayZone") && Spawned == true)
		{
			if(_LM.Sound)
			{
				_LM.SirenLight.AmbulanceOn = false;
				_LM.SirenLight.FadeSiren();
				GD.Print("pitäis kuolla");
			}
			QueueFree();
		}
		if(border.IsInGroup("PlayZone"))
		{
			Spawned = true;
		}
	}
}
