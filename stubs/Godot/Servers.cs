// Stand-in for the Godot engine's servers, files, resources and math types (GodotSharp 4.4.1).
// Written from the calls of the scripts in src/: one "Master" audio bus with no sound output, the locale,
// user:// as a folder that the host sets, JSON, the scenes of stubs/Scenes loaded by path, and printing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Godot
{
	public record struct Vector2(float X, float Y)
	{
		public static Vector2 Zero => new(0, 0);
		public static Vector2 operator +(Vector2 left, Vector2 right) => new(left.X + right.X, left.Y + right.Y);
		public static Vector2 operator -(Vector2 left, Vector2 right) => new(left.X - right.X, left.Y - right.Y);
		public static Vector2 operator *(Vector2 vec, float scale) => new(vec.X * scale, vec.Y * scale);
		public bool IsEqualApprox(Vector2 to) => Mathf.IsEqualApprox(X, to.X) && Mathf.IsEqualApprox(Y, to.Y);
		public override string ToString() => $"({X}, {Y})";
	}

	public static class Mathf
	{
		public static double Clamp(double value, double min, double max) => Math.Clamp(value, min, max);
		internal static bool IsEqualApprox(float a, float b) => Math.Abs(a - b) < 0.00001f;
	}

	public static class GD
	{
		public static void Print(string what) => Console.WriteLine(what);
		public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
		public static void PrintErr(string what) => Console.Error.WriteLine(what);
	}

	public partial class RandomNumberGenerator : GodotObject
	{
		private Random _random = new();
		public void Randomize() => _random = new Random();
		public int RandiRange(int from, int to) => _random.Next(from, to + 1);
	}

	public static class AudioServer
	{
		internal static float MasterVolumeDb;
		internal static bool MasterMute;
		/// <summary>
		/// Only the bus named Master exists, and every index reads and writes the same volume.
		/// </summary>
		public static int GetBusIndex(StringName busName) => busName == "Master" ? 0 : -1;
		public static float GetBusVolumeDb(int busIdx) => MasterVolumeDb;
		public static void SetBusVolumeDb(int busIdx, float volumeDb) => MasterVolumeDb = volumeDb;
		public static void SetBusMute(int busIdx, bool enable) => MasterMute = enable;
	}

	public static class TranslationServer
	{
		private static string _locale = "en";
		public static void SetLocale(string locale) => _locale = locale;
		public static string GetLocale() => _locale;
	}

	public partial class FileAccess : GodotObject
	{
		public enum ModeFlags { Read = 1, Write = 2 }

		/// <summary>The folder that user:// stands for; the host sets it.</summary>
		internal static string UserDir;
		private string _path;

		private static string Globalize(string path) => Path.Combine(UserDir, path.Replace("user://", ""));

		public static bool FileExists(string path) => File.Exists(Globalize(path));

		public static FileAccess Open(string path, ModeFlags flags)
		{
			var file = new FileAccess { _path = Globalize(path) };
			if (flags == ModeFlags.Write)
				File.WriteAllText(file._path, "");
			return File.Exists(file._path) ? file : null;
		}

		public bool StoreString(string @string)
		{
			File.AppendAllText(_path, @string);
			return true;
		}

		public string GetAsText(bool skipCr = false) => File.ReadAllText(_path);
	}

	public partial class Json : Resource
	{
		/// <summary>
		/// indent, sortKeys and fullPrecision are ignored: the output is compact with keys always
		/// sorted.
		/// </summary>
		public static string Stringify(Variant data, string indent = "", bool sortKeys = true, bool fullPrecision = false) =>
			JsonSerializer.Serialize(Plain(data.Obj));

		private static object Plain(object value) => value is Collections.Dictionary dictionary
			? new SortedDictionary<string, object>(dictionary.Items.ToDictionary(item => item.Key.ToString(), item => Plain(item.Value.Obj)))
			: value;

		public static Variant ParseString(string jsonString)
		{
			try
			{
				return Read(JsonDocument.Parse(jsonString).RootElement);
			}
			catch (JsonException)
			{
				return default;
			}
		}

		private static Variant Read(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dictionary = new Collections.Dictionary();
					foreach (JsonProperty property in element.EnumerateObject())
						dictionary.Add(property.Name, Read(property.Value));
					return dictionary;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					return element.GetDouble();
				case JsonValueKind.True:
				case JsonValueKind.False:
					return element.GetBoolean();
				// JSON arrays and null become a null Variant here, where Godot turns an array into
				// an Array.
				default:
					return default;
			}
		}
	}

	public partial class Resource : GodotObject { }

	public partial class PackedScene : Resource
	{
		public enum GenEditState { Disabled = 0, Instance = 1, Main = 2, MainInherited = 3 }

		internal Func<Node> Build;

		public T Instantiate<T>(GenEditState editState = GenEditState.Disabled) where T : class => Build() as T;
	}

	public static class ResourceLoader
	{
		public enum CacheMode { Ignore = 0, Reuse = 1, Replace = 2, IgnoreDeep = 3, ReplaceDeep = 4 }

		/// <summary>
		/// A path missing from SceneFiles.ByPath throws KeyNotFoundException, where Godot returns
		/// null; the cache mode is ignored.
		/// </summary>
		public static T Load<T>(string path, string typeHint = null, CacheMode cacheMode = CacheMode.Reuse) where T : class =>
			new PackedScene { Build = LightDuty.Stubs.SceneFiles.ByPath[path] } as T;
	}
}
