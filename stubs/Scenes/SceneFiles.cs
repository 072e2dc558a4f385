// Stand-in for the game's .tscn scene files, which are not in the repository: each builder makes the node
// tree that a scene's scripts look up, sets their exported values and connects the signals, as the scene file would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Godot;
using Godot.Collections;

namespace LightDuty.Stubs;

internal static partial class SceneFiles
{
	internal static readonly System.Collections.Generic.Dictionary<string, Func<Node>> ByPath = new()
	{
		["res://Scenes/MainMenu.tscn"] = MainMenu,
		["res://Scenes/StageSelect.tscn"] = StageSelect,
		["res://Scenes/Settings.tscn"] = Settings,
		["res://Scenes/Tutorial.tscn"] = () => Level(0, "Tutorial", 3),
		["res://Scenes/Level1.tscn"] = () => Level(1, "Level1", 6),
		["res://Scenes/Level2.tscn"] = () => Level(2, "Level2", 8),
		["res://Scenes/Level3.tscn"] = () => Level(3, "Level3", 10),
		["res://Scenes/Level4.tscn"] = () => Level(4, "Level4", 20),
		["res://Scenes/Child.tscn"] = Child,
		["res://Scenes/Car.tscn"] = Car,
		["res://Scenes/Ambulance.tscn"] = Ambulance,
		["res://Scenes/Tram.tscn"] = Tram,
		["res://Scenes/LightCooldown.tscn"] = () => new Timer { WaitTime = 1, OneShot = true },
	};

	private static T Add<T>(Node parent, string name, T node = null) where T : Node, new()
	{
		node ??= new T();
		node.Name = name;
		parent.AddChild(node);
		return node;
	}

	/// <summary>Sets a script's exported value by its name, private ones too, as the engine does from a scene file.</summary>
	private static void Export(Node script, string member, object value)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type type = script.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(member, flags);
			if (field != null)
			{
				field.SetValue(script, value);
				return;
			}
		}
		throw new MissingFieldException(script.GetType().Name, member);
	}

	/// <summary>Adds a node of each name under parent and exports it on the script under the same name.</summary>
	private static T[] ExportNew<T>(Node script, Node parent, params string[] names) where T : Node, new()
	{
		T[] nodes = names.Select(name => Add<T>(parent, name)).ToArray();
		foreach (T node in nodes)
			Export(script, node.Name, node);
		return nodes;
	}

	private static Area2D[] Areas(Node parent, string group, params string[] names)
	{
		Area2D[] areas = names.Select(name => Add<Area2D>(parent, name)).ToArray();
		if (group != null)
			foreach (Area2D area in areas)
				area.AddToGroup(group);
		return areas;
	}

	private static Node MainMenu()
	{
		var menu = new MainMenu { Name = "MainMenu" };
		ExportNew<Button>(menu, menu, "StageSelect", "Options", "Exit");
		return menu;
	}

	private static Node Settings()
	{
		var settings = new Settings { Name = "Settings" };
		ExportNew<Button>(settings, settings, "Finnish", "English", "Exit");
		ExportNew<TextureRect>(settings, settings, "FIIndicator", "ENIndicator", "VolumeMax", "VolumeMid", "VolumeMin", "VolumeOff");
		var slider = Add(settings, "VolumeSlider", new Audio { MinValue = -60, MaxValue = 0 });
		slider.VolumeSlider = slider;
		settings.VolumeSlider = slider;
		return settings;
	}

	private static Node StageSelect()
	{
		var select = new StageSelect { Name = "StageSelect" };
		ExportNew<Button>(select, select, "Back");
		Control nextStage = Carousel(Add(select, "Control", new NextStage()), "NextStage", "nextStage", new Vector2(147, 0));
		Control selectedStage = Carousel(Add(select, "Control2", new SelectedStage()), "SelectedStage", "selectedStage", new Vector2(2, 0));
		for (int i = 0; i < 5; i++)
		{
			Button button = Add<Button>(nextStage, "Button" + i);
			Button stage = Add<Button>(selectedStage, "Stage" + i);
			foreach (string name in new[] { "Star0", "Star1", "Star2", "Star3", "Lock" })
			{
				Add<TextureRect>(button, name);
				Add<TextureRect>(stage, name);
			}
			Export(select, stage.Name, stage);
		}
		return select;
	}

	/// <summary>A carousel with its left and right arrows and the panel of stages that they move.</summary>
	private static Control Carousel(Control carousel, string panelName, string panelField, Vector2 position)
	{
		var panel = Add(carousel, panelName, new Control { Position = position });
		Export(carousel, panelField, panel);
		ExportNew<Button>(carousel, carousel, "StageSelectLeft", "StageSelectRight");
		return panel;
	}
}
