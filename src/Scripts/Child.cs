/*
 * Drives one walking child body in a Godot 2D scene. Each physics frame it turns the string Dir
 * into one active collision shape, an animation and a velocity, and it moves only while Moving is
 * true and the body is not dead. Area signal handlers react to light zones, vehicles, the
 * play-zone border, other kids, spawn points and turn points by setting Moving, Dir or the
 * per-light Stuck flags. The LightManager at /root/Node2D supplies red-light state, light count
 * and timings, and it receives score, spawn and lane-leaving notices. Stopping at a light starts a
 * patience timer and a two-second warning timer, and Go clears Stuck and resumes walking.
 */
using Godot;
using System.Text.RegularExpressions;

namespace LightDuty
{
    public partial class Child : CharacterBody2D
    {
        /// <summary>
        /// Read every physics frame. Only "Up", "Down", "Left" and "Right" have any effect; any
        /// other value leaves the collision shapes and the velocity as they were.
        /// </summary>
        [Export]
        public string Dir;
        /// <summary>
        /// True after vertical travel and false after horizontal travel; GetStuck and CheckMove
        /// read Redlight with opposite meaning for the two cases.
        /// </summary>
        private bool UpOrDown = true;
        /// <summary>
        /// Multiplied by the frame delta, so at a 1/60 s step the velocity is 10000 / 60, about
        /// 166.7.
        /// </summary>
        public float Speed = 10000f;
        [Export]
        public bool Moving = true;
        /// <summary>
        /// Kept between frames. Each direction writes only one axis, so the other axis keeps its
        /// old value until a turn handler zeroes it.
        /// </summary>
        Vector2 velocity;
        /// <summary>
        /// Replaced in _Ready by the scene's manager node.
        /// </summary>
        private LightManager _LM = new();
        private AnimatedSprite2D _anime;
        public Timer _Patience;
        [Export]
        public Sprite2D[] PatienceWarning;
        /// <summary>
        /// Stops PatienceOver being subscribed twice; PatienceOver clears it when it unsubscribes.
        /// </summary>
        private bool IsTimerConnected;
        /// <summary>
        /// Name of the first kid that blocked this one; an empty string means none.
        /// </summary>
        private string InWayChild = "";
        private RandomNumberGenerator rng = new();
        /// <summary>
        /// One flag per light, sized from the manager's light count in _Ready.
        /// </summary>
        public bool[] Stuck;
        private int _rngInt;
        [Export]
        private CollisionShape2D CollisionUp, CollisionRight, CollisionLeft, CollisionDown;
        bool dead = false;
        private AnimationPlayer _aniPlayer;
        /// <summary>
        /// Warning timer created in code; after it times out, the red warning sprite is shown.
        /// </summary>
        Timer timer = new();

        public override void _Ready()
        {
            // Must run before Stuck is sized, because the size comes from the manager.
            _LM = GetNode<LightManager>("/root/Node2D");
            _anime = GetNode<AnimatedSprite2D>("AnimatedSprite2D");
            _aniPlayer = GetNode<AnimationPlayer>("AnimatedSprite2D/AnimationPlayer");
            _Patience = GetNode<Timer>("PatienceTimer");
            Stuck = new bool[_LM.LAmount];
            timer.WaitTime = 2;
            timer.OneShot = true;
            // Keeps the warning timer counting even while the scene tree is paused.
            timer.ProcessMode = ProcessModeEnum.Always;
            AddChild(timer);
            // Any finished animation on this player frees the node; Die is where the Death
            // animation is started.
            _aniPlayer.AnimationFinished += QFree;
        }
        public override void _PhysicsProcess(double delta)
        {
            // After Die, velocity is no longer updated and the body no longer moves.
            if (!dead)
            {
                switch (Dir)
                {
                    // Each case enables only the shape on the side the child is walking toward.
                    case "Up":
                        CollisionUp.Disabled = false;
                        CollisionRight.Disabled = true;
                        CollisionLeft.Disabled = true;
                        CollisionDown.Disabled = true;
                        _anime.Animation = "Up";
                        velocity.Y = -Speed * (float)delta;
                        UpOrDown = true;
                        break;
                    case "Down":
                        CollisionUp.Disabled = true;
                        CollisionRight.Disabled = true;
                        CollisionLeft.Disabled = true;
                        CollisionDown.Disabled = false;
                        _anime.Animation = "Down";
                        velocity.Y = Speed * (float)delta;
                        UpOrDown = true;
                        break;
                    case "Left":
                        CollisionUp.Disabled = true;
                        CollisionRight.Disabled = true;
                        CollisionLeft.Disabled = false;
                        CollisionDown.Disabled = true;
                        _anime.Animation = "Left";
                        _anime.FlipH = false;
                        velocity.X = -Speed * (float)delta;
                        UpOrDown = false;
                        break;
                    case "Right":
                        CollisionUp.Disabled = true;
                        CollisionRight.Disabled = false;
                        CollisionLeft.Disabled = true;
                        CollisionDown.Disabled = true;
                        // Walking right reuses the "Left" animation, mirrored with FlipH.
                        _anime.Animation = "Left";
                        _anime.FlipH = true;
                        velocity.X = Speed * (float)delta;
                        UpOrDown = false;
                        break;
                }
                // The body velocity is updated even while stopped; only MoveAndSlide depends on
                // Moving.
                Velocity = velocity;
                if (Moving)
                {
                    MoveAndSlide();
                }
            }
        }
        /// <summary>
        /// Called when a light zone is entered. The lane is the run of digits at the end of the
        /// node name, so "Child12" gives 12 and a name without digits gives 0.
        /// </summary>
        public void TrafficLight(Node area)
        {
            int Light = 0;
            int Lane = 0;
            Match match = Regex.Match(Name, @"(\d+)$");

            if (match.Success)
            {
                Lane = int.Parse(match.Value);
            }
            // Zones "Valot0" to "Valot2" map to light indices 0 to 2; any other zone name is
            // ignored.
            switch (area.Name)
            {
                case "Valot0":
                    Light = 0;
                    // GetStuck runs in both branches; in the tutorial, lanes 0 and 1 also call
                    // SketchyPause afterward.
                    if (_LM.IsTutorial && Lane <= 1)
                    {
                        GetStuck(Light);
                        _LM.SketchyPause();
                    }
                    else
                    {
                        GetStuck(Light);
                    }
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
        /// <summary>
        /// Stops a vertical walker on red and a horizontal walker on not-red. For example, with
        /// Redlight[1] true and Dir "Left", the child keeps walking.
        /// </summary>
        private void GetStuck(int Light)
        {
            if (_LM.Redlight[Light] && UpOrDown == true)
            {
                Moving = false;
                Stuck[Light] = true;
                Patience();
            }
            else if (_LM.Redlight[Light] == false && UpOrDown == false)
            {
                Moving = false;
                Stuck[Light] = true;
                Patience();
            }
        }
        /// <summary>
        /// Reacts only to areas in the Car, Ambulance or Tram groups. The lane is parsed from the
        /// name in the same way as in TrafficLight.
        /// </summary>
        public void Die(Node area)
        {
            int Lane = 0;
            Match match = Regex.Match(Name, @"(\d+)$");
            if (match.Success)
            {
                Lane = int.Parse(match.Value);
            }
            if (area.IsInGroup("Car") || area.IsInGroup("Ambulance") || area.IsInGroup("Tram"))
            {
                PatienceWarningOff();
                foreach (Node child in GetChildren())
                {
                    if (child is CollisionShape2D collisionShape)
                    {
                        // Deferred because collision shapes cannot be toggled directly while a
                        // physics signal is being handled.
                        collisionShape.CallDeferred("set_disabled", true);
                    }
                }

                // Stops _PhysicsProcess from moving the body; the node is freed by QFree when the
                // death animation ends.
                dead = true;
                _aniPlayer.Play("Death");
                _LM.ChildGone(Lane);
            }
        }
        private void QFree(StringName animName)
        {
            QueueFree();
        }
        /// <summary>
        /// On reaching the PlayZone border, the child scores, leaves its lane and is freed at once,
        /// with no animation.
        /// </summary>
        public void Score(Area2D border)
        {
            int Lane = 0;
            Match match = Regex.Match(Name, @"(\d+)$");
            if (match.Success)
            {
                Lane = int.Parse(match.Value);
            }
            if (border.IsInGroup("PlayZone"))
            {
                _LM.Scored();
                _LM.ChildGone(Lane);
                QueueFree();
            }
        }
        /// <summary>
        /// Any area in the Kid group stops this child, but only the first blocker's name is
        /// remembered.
        /// </summary>
        public void ChildInWay(Node area)
        {
            if (area.IsInGroup("Kid"))
            {
                Moving = false;
                if (InWayChild == "")
                {
                    InWayChild = area.Name;
                }
            }
        }
        /// <summary>
        /// Resumes only when the remembered blocker leaves and no light flag is set. Otherwise the
        /// child stays stopped and the name is kept.
        /// </summary>
        public void ChildNoWay(Node area)
        {
            if (!AmIStuck() && area.Name == InWayChild)
            {
                Moving = true;
                InWayChild = "";
            }
        }
        /// <summary>
        /// Mirror of the GetStuck condition. It returns true for a stopped child whose light now
        /// allows it to go; for example, a vertical walker with Redlight false gives true. The
        /// Stuck flag for that light is not checked.
        /// </summary>
        public bool CheckMove(int Light)
        {
            if (Moving == false)
            {
                if (_LM.Redlight[Light] == true && UpOrDown == false)
                {
                    return true;
                }
                else if (_LM.Redlight[Light] == false && UpOrDown == true)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True if any light flag is set.
        /// </summary>
        public bool AmIStuck()
        {
            for (int i = 0; i < Stuck.Length; i++)
            {
                if (Stuck[i])
                {
                    return true;
                }
            }
            return false;
        }
        public void UnStuck()
        {
            for (int i = 0; i < Stuck.Length; i++)
            {
                if (Stuck[i])
                {
                    Stuck[i] = false;
                }
            }
        }
        /// <summary>
        /// Cancels both timers and the warnings, then calls Go after ChildGoTime seconds. The
        /// SceneTree timer is created with process-always on, so it keeps counting during a pause.
        /// </summary>
        public void Wait()
        {
            _Patience.Stop();
            timer.Stop();
            PatienceWarningOff();
            var goTimer = GetTree().CreateTimer(_LM.ChildGoTime, true, false, false);
            goTimer.Timeout += () => Go();
        }
        /// <summary>
        /// Clears every light flag and resumes walking; it leaves the InWayChild name as it is.
        /// </summary>
        public void Go()
        {
            UnStuck();
            PatienceWarningOff();
            Moving = true;
        }
        /// <summary>
        /// Shows the first warning sprite and starts both timers. After two seconds the warning
        /// turns red; when _Patience times out, PatienceOver runs.
        /// </summary>
        public void Patience()
        {
            if (!IsTimerConnected)
            {
                _Patience.Timeout += PatienceOver;
                IsTimerConnected = true;
            }
            // Starting a running timer restarts its countdown.
            _Patience.Start();
            PatienceWarning[0].Visible = true;
            GD.Print($"Alkaa kyllästyttää {Name}");
            timer.Start();
            timer.Timeout += () => PatienceWarningRed();
        }

        /// <summary>
        /// Expects PatienceWarning to hold at least two sprites: index 0 for the first warning and
        /// index 1 for the red one.
        /// </summary>
        private void PatienceWarningRed()
        {
            PatienceWarning[0].Visible = false;
            PatienceWarning[1].Visible = true;
        }
        private void PatienceWarningOff()
        {
            PatienceWarning[0].Visible = false;
            PatienceWarning[1].Visible = false;
        }
        /// <summary>
        /// Unsubscribes so the next Patience call subscribes again. The child goes on by itself
        /// only if a light flag is still set.
        /// </summary>
        public void PatienceOver()
        {
            IsTimerConnected = false;
            _Patience.Timeout -= PatienceOver;
            if (AmIStuck())
            {
                GD.Print($"Nyt riitti {Name}");
                Go();
            }
        }
        /// <summary>
        /// Passes the name of the spawn point this child occupies to the manager.
        /// </summary>
        public void CantSpawn(Node area)
        {
            if (area.IsInGroup("SpawnPointChild"))
            {
                _LM.CantSpawnChild(area.Name);
            }
        }
        public void CanSpawn(Node area)
        {
            if (area.IsInGroup("SpawnPointChild"))
            {
                _LM.CanSpawnChild(area.Name);
            }
        }
        /// <summary>
        /// Zones named "1" to "8" set Dir in the repeating order Right, Up, Left, Down. Velocity is
        /// zeroed for every zone, so the old axis does not carry over into the new direction.
        /// </summary>
        private void TukeTurn(Node area)
        {
            switch (area.Name)
            {
                case "1":
                    Dir = "Right";
                    break;
                case "2":
                    Dir = "Up";
                    break;
                case "3":
                    Dir = "Left";
                    break;
                case "4":
                    Dir = "Down";
                    break;
                case "5":
                    Dir = "Right";
                    break;
                case "6":
                    Dir = "Up";
                    break;
                case "7":
                    Dir = "Left";
                    break;
                case "8":
                    Dir = "Down";
                    break;
            }
            velocity = Vector2.Zero;
        }
        /// <summary>
        /// Picks a random new Dir at turn points, based on the current Dir and the zone's groups.
        /// Each branch zeroes velocity so the next frame sets only the new axis.
        /// </summary>
        private void Turn(Node area)
        {
            if (Dir == "Right")
            {
                if (area.IsInGroup("TurnPointNE"))
                {
                    // RandiRange includes both ends, so 0 and 1 are equally likely: Up or straight
                    // on.
                    _rngInt = rng.RandiRange(0, 1);
                    if (_rngInt == 0)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Velocity = velocity;
                        Dir = "Up";
                    }
                    if (_rngInt == 1)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Velocity = velocity;
                        Dir = "Right";
                        Velocity = velocity;
                    }
                }
                if (area.IsInGroup("TurnPointSE"))
                {
                    // 0 to 100 inclusive is 101 values, so Down has a 50/101 chance and Right has
                    // 51/101.
                    _rngInt = rng.RandiRange(0, 100);
                    if (_rngInt < 50)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Dir = "Down";
                        Velocity = velocity;
                    }
                    if (_rngInt >= 50)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Dir = "Right";
                        Velocity = velocity;
                    }
                }
            }
            else if (Dir == "Up")
            {
                // A child walking up either keeps going Up or turns Right, with the same 50/101
                // and 51/101 split as above.
                if (area.IsInGroup("TurnPointNE"))
                {
                    _rngInt = rng.RandiRange(0, 100);
                    if (_rngInt < 50)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Dir = "Up";
                        Velocity = velocity;
                    }
                    if (_rngInt >= 50)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Dir = "Right";
                        Velocity = velocity;
                    }
                }
                // SE zones give the same choice for upward walkers as NE zones.
                if (area.IsInGroup("TurnPointSE"))
                {
                    _rngInt = rng.RandiRange(0, 100);
                    if (_rngInt < 50)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Dir = "Up";
                        Velocity = velocity;
                    }
                    if (_rngInt >= 50)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Dir = "Right";
                        Velocity = velocity;
                    }
                }
            }
            else if (Dir == "Down")
            {
                // A child walking down either keeps going Down or turns Right.
                if (area.IsInGroup("TurnPointNE"))
                {
                    _rngInt = rng.RandiRange(0, 100);
                    if (_rngInt < 50)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Dir = "Down";
                        Velocity = velocity;
                    }
                    if (_rngInt >= 50)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Dir = "Right";
                        Velocity = velocity;
                    }
                }
                // SE zones give the same choice for downward walkers as NE zones.
                if (area.IsInGroup("TurnPointSE"))
                {
                    _rngInt = rng.RandiRange(0, 100);
                    if (_rngInt < 50)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Dir = "Down";
                        Velocity = velocity;
                    }
                    if (_rngInt >= 50)
                    {
                        velocity.Y = 0;
                        velocity.X = 0;
                        Dir = "Right";
                        Velocity = velocity;
                    }
                }
            }
            // Checked after the Dir branches and for any Dir, so an area in both a TurnPointNE/SE
            // group and this group ends with this coin flip.
            if (area.IsInGroup("TurnpointLR"))
            {
                _rngInt = rng.RandiRange(0, 1);
                if (_rngInt == 0)
                {
                    velocity.Y = 0;
                    velocity.X = 0;
                    Velocity = velocity;
                    Dir = "Left";
                }
                if (_rngInt == 1)
                {
                    velocity.Y = 0;
                    velocity.X = 0;
                    Velocity = velocity;
                    Dir = "Right";
                    Velocity = velocity;
                }
            }
            else if (area.IsInGroup("TurnpointUR"))
            {
                // Reached only when the area is not in TurnpointLR; the choice is Up or Right with
                // equal odds.
                _rngInt = rng.RandiRange(0, 1);
                if (_rngInt == 0)
                {
                    velocity.Y = 0;
                    velocity.X = 0;
                    Velocity = velocity;
                    Dir = "Up";
                }
                if (_rngInt == 1)
                {
                    velocity.Y = 0;
                    velocity.X = 0;
                    Velocity = velocity;
                    Dir = "Right";
                    Velocity = velocity;
                }
            }
        }
    }
}
