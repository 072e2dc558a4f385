/*
 * Moves a tram leftward each physics frame while Moving is set; area callbacks pause it behind a
 * rear car or at a tram stop, where a two-second one-shot timer resumes it, and a play-zone border
 * callback frees it.
 */
using Godot;
using LightDuty;

public partial class Tram : CharacterBody2D
{
    LightManager _LM = new LightManager ();
    public float Speed = 20000.0f;
    [Export] public bool Moving = true;
    private Timer StopTimer;


    public override void _Ready()
    {
        // Replaces the field's starting instance with the root Node2D, which must be a
        // LightManager.
        _LM = GetNode<LightManager>("/root/Node2D");
        StopTimer = new Timer();
        StopTimer.WaitTime = 2.0; // Set the time to 2 seconds
        StopTimer.OneShot = true; // Ensure the timer is one-shot
        StopTimer.Timeout += Go; // Connect the timeout signal to a method
        AddChild(StopTimer); // Add the timer as a child node
    }

    public override void _PhysicsProcess(double delta)
    {
        var velocity = Velocity;
        RotationDegrees = 0;
        // Speed is scaled by delta here: at 60 frames per second, 20000 / 60 gives a velocity of
        // about 333 leftward.
        velocity.X = -Speed * (float)delta;
        Velocity = velocity;
        if (Moving)
        {
            MoveAndSlide();
        }
    }

    public void CarInWay(Node area)
    {
        if (area.IsInGroup("RearCar"))
        {
            Moving = false;
        }
    }
    public void CarNoWay(Node area)
    {
        if (area.IsInGroup("RearCar"))
        {
            Moving = true;
        }
    }

    public void TramStop(Node area)
    {
        if (area.IsInGroup("TramStop"))
        {
            Moving = false;
            StopTimer.Start(); // Start the timer
        }
    }


    private void Go()
    {
        Moving = true;
    }

    public void DeSpawn(Area2D border)
    {
        if (border.IsInGroup("PlayZone"))
        {
            // Clears the manager's reference before the tram is freed.
            _LM._tram = null;
            QueueFree();
        }
    }
}
