// Stand-in for the Godot engine's scene tree (GodotSharp 4.4.1): nodes, the tree with its frame step, pause and timers.
// Written from the calls of the scripts in src/; the host (tests, example) steps the frames that the engine would run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
	public partial class Node : GodotObject
	{
		public enum ProcessModeEnum { Inherit = 0, Pausable = 1, WhenPaused = 2, Always = 3, Disabled = 4 }

		public enum InternalMode { Disabled = 0, Front = 1, Back = 2 }

		private readonly List<Node> _children = new();
		private readonly HashSet<string> _groups = new();
		private bool _ready;
		internal Node Parent;
		internal SceneTree Tree;

		public StringName Name { get; set; } = "";
		internal string SceneFilePath = "";
		public ProcessModeEnum ProcessMode { get; set; }

		public virtual void _Ready() { }
		public virtual void _Process(double delta) { }
		public virtual void _PhysicsProcess(double delta) { }
		internal virtual void Tick(double delta) { }

		/// <summary>
		/// Unlike Godot, this stub does not reject a node that already has a parent and does not
		/// rename a sibling with a duplicate name; forceReadableName and the internal mode are
		/// ignored.
		/// </summary>
		public void AddChild(Node node, bool forceReadableName = false, InternalMode @internal = InternalMode.Disabled)
		{
			node.Parent = this;
			_children.Add(node);
			if (Tree != null)
				node.Enter(Tree);
		}

		private void Enter(SceneTree tree)
		{
			Tree = tree;
			foreach (Node child in _children.ToArray())
				child.Enter(tree);
			if (!_ready)
			{
				_ready = true;
				_Ready();
			}
		}

		internal void Remove()
		{
			Parent?._children.Remove(this);
			Parent = null;
			foreach (Node node in Walk())
				node.Tree = null;
		}

		internal IEnumerable<Node> Walk() => new[] { this }.Concat(_children.ToArray().SelectMany(child => child.Walk()));

		public T GetNode<T>(NodePath path) where T : class
		{
			string text = path;
			Node node = this;
			IEnumerable<string> names = text.Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (text.StartsWith('/'))
			{
				while (node.Parent != null)
					node = node.Parent;
				names = names.Skip(1);
			}
			foreach (string name in names)
				node = name == ".." ? node?.Parent : node?._children.FirstOrDefault(child => (string)child.Name == name);
			// A node of another type gives null here, where Godot's GetNode<T> throws
			// InvalidCastException; a missing node gives null in both, but without Godot's error
			// message.
			return node as T;
		}

		public Collections.Array<Node> GetChildren(bool includeInternal = false)
		{
			var children = new Collections.Array<Node>();
			foreach (Node child in _children)
				children.Add(child);
			return children;
		}

		public SceneTree GetTree() => Tree;

		public void AddToGroup(StringName group, bool persistent = false) => _groups.Add(group);

		public bool IsInGroup(StringName group) => _groups.Contains(group);

		/// <summary>
		/// At the end of the frame the node is only detached and its tree cleared, where Godot
		/// frees it.
		/// </summary>
		public void QueueFree() => SceneTree.Deferred.Enqueue(Remove);

		private ProcessModeEnum Mode() => ProcessMode != ProcessModeEnum.Inherit ? ProcessMode
			: Parent != null ? Parent.Mode() : ProcessModeEnum.Pausable;

		internal bool CanProcess()
		{
			ProcessModeEnum mode = Mode();
			return mode == ProcessModeEnum.Always || mode == (Tree.Paused ? ProcessModeEnum.WhenPaused : ProcessModeEnum.Pausable);
		}
	}

	public partial class Window : Node { }

	public partial class SceneTreeTimer : GodotObject
	{
		internal double TimeLeft;
		internal bool ProcessAlways;
		public event Action Timeout { add => On("timeout", value, true); remove => On("timeout", value, false); }
	}

	public partial class SceneTree : GodotObject
	{
		internal static readonly Queue<Action> Deferred = new();
		private readonly List<SceneTreeTimer> _timers = new();
		internal readonly Window Root = new() { Name = "root" };
		internal Node CurrentScene;
		internal bool QuitRequested;
		internal double Delta;

		public bool Paused { get; set; }

		public SceneTree()
		{
			Deferred.Clear();
			Root.Tree = this;
		}

		public Error ChangeSceneToFile(string path)
		{
			PackedScene scene = ResourceLoader.Load<PackedScene>(path);
			Deferred.Enqueue(() =>
			{
				CurrentScene?.Remove();
				CurrentScene = scene.Instantiate<Node>();
				CurrentScene.SceneFilePath = path;
				Root.AddChild(CurrentScene);
			});
			return Error.Ok;
		}

		/// <summary>
		/// Only a flag is set and the exit code is dropped, where Godot ends the program.
		/// </summary>
		public void Quit(int exitCode = -1) => QuitRequested = true;

		/// <summary>
		/// processInPhysics and ignoreTimeScale are ignored here.
		/// </summary>
		public SceneTreeTimer CreateTimer(double timeSec, bool processAlways = true, bool processInPhysics = false, bool ignoreTimeScale = false)
		{
			var timer = new SceneTreeTimer { TimeLeft = timeSec, ProcessAlways = processAlways };
			_timers.Add(timer);
			return timer;
		}

		/// <summary>One frame of the engine's main loop: physics and process, timers, then what was deferred.</summary>
		internal void Step(double delta)
		{
			Delta = delta;
			foreach (Node node in Root.Walk().ToList())
			{
				if (node.Tree != this || !node.CanProcess())
					continue;
				node._PhysicsProcess(delta);
				node._Process(delta);
				node.Tick(delta);
			}
			foreach (SceneTreeTimer timer in _timers.ToArray().Where(timer => timer.ProcessAlways || !Paused))
			{
				timer.TimeLeft -= delta;
				if (timer.TimeLeft <= 1e-9)
				{
					_timers.Remove(timer);
					timer.EmitSignal("timeout");
				}
			}
			while (Deferred.Count > 0)
				Deferred.Dequeue()();
		}
	}

	public partial class Timer : Node
	{
		public class SignalName
		{
			public static readonly StringName Timeout = "timeout";
		}

		private double _timeLeft;
		private bool _running;

		public double WaitTime { get; set; } = 1;
		public bool OneShot { get; set; }
		public event Action Timeout { add => On(SignalName.Timeout, value, true); remove => On(SignalName.Timeout, value, false); }

		public void Start(double timeSec = -1)
		{
			if (timeSec > 0)
				WaitTime = timeSec;
			_timeLeft = WaitTime;
			_running = true;
		}

		public void Stop() => _running = false;

		internal override void Tick(double delta)
		{
			if (!_running)
				return;
			_timeLeft -= delta;
			if (_timeLeft <= 1e-9)
			{
				_running = !OneShot;
				_timeLeft += WaitTime;
				EmitSignal(SignalName.Timeout);
			}
		}
	}

	public partial class CanvasItem : Node
	{
		public bool Visible { get; set; } = true;
	}

	public partial class CanvasLayer : Node { }

	public partial class Node2D : CanvasItem
	{
		public Vector2 Position { get; set; }
		public float RotationDegrees { get; set; }

		public Vector2 GlobalPosition
		{
			// Only the parents' positions add up, where Godot's global position also applies their
			// rotation and scale.
			get => Parent is Node2D parent ? parent.GlobalPosition + Position : Position;
			set => Position = Parent is Node2D parent ? value - parent.GlobalPosition : value;
		}
	}

	public partial class Area2D : Node2D { }

	public partial class CharacterBody2D : Node2D
	{
		public Vector2 Velocity { get; set; }

		/// <summary>Moves by Velocity over the frame; no collision detection here.</summary>
		public bool MoveAndSlide()
		{
			Position += Velocity * (float)Tree.Delta;
			return false;
		}
	}

	public partial class CollisionShape2D : Node2D
	{
		public bool Disabled { get; set; }
	}

	public partial class Sprite2D : Node2D { }

	public partial class TileMapLayer : Node2D { }

	public partial class AnimatedSprite2D : Node2D
	{
		public StringName Animation { get; set; }
		public bool FlipH { get; set; }
	}

	public partial class AnimationMixer : Node
	{
		public delegate void AnimationFinishedEventHandler(StringName animName);

		public event AnimationFinishedEventHandler AnimationFinished
		{
			add => On("animation_finished", value, true);
			remove => On("animation_finished", value, false);
		}
	}

	public partial class AnimationPlayer : AnimationMixer
	{
		/// <summary>Each animation's length in seconds, as the scene's animation library holds it.</summary>
		internal readonly Dictionary<string, double> Lengths = new();
		private string _playing;
		private double _timeLeft;

		/// <summary>
		/// customBlend, customSpeed and fromEnd are ignored, so an animation always runs its full
		/// length from Lengths.
		/// </summary>
		public void Play(StringName name = null, double customBlend = -1, float customSpeed = 1f, bool fromEnd = false)
		{
			_playing = name;
			_timeLeft = Lengths[name];
		}

		internal override void Tick(double delta)
		{
			if (_playing == null)
				return;
			_timeLeft -= delta;
			if (_timeLeft <= 1e-9)
			{
				string finished = _playing;
				_playing = null;
				EmitSignal("animation_finished", finished);
			}
		}
	}

	public partial class AudioStreamPlayer : Node
	{
		public float VolumeDb { get; set; }
		internal bool Playing;
		public void Play(float fromPosition = 0f) => Playing = true;
		public void Stop() => Playing = false;
	}
}
