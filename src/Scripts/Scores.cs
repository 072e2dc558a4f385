using Godot;

namespace LightDuty;

public class Scores
{
	private const string SavePath = "user://SavedPoints.csv";
	private const int StageAmount = 5;
	private int[] _points = new int[StageAmount];
	private int[] _stars = new int[StageAmount];

	public void CreateFile()
	{
		if (!FileAccess.FileExists(SavePath))
		{
			SaveScore();
		}
	}

	public void LoadScore()
	{
		if (!FileAccess.FileExists(SavePath))
			return;

		using var file = FileAccess.Open(SavePath, FileAccess.ModeFlags.Read);
		foreach (string line in file.GetAsText().Split('\n', System.StringSplitOptions.RemoveEmptyEntries))
		{
			string[] values = line.Split(',');
			// A stage number outside 0 to 4 or a field that is not a number throws.
			int stage = int.Parse(values[0]);
			_points[stage] = int.Parse(values[1]);
			_stars[stage] = int.Parse(values[2]);
		}
	}

	public string GetStars(int stage)
	{
		return _stars[stage].ToString();
	}

	public void AddScore(int stage, int points, int stars)
	{
		LoadScore();
		_points[stage] = points;
		if (stars > _stars[stage])
		{
			_stars[stage] = stars;
		}
		SaveScore();
	}

	private void SaveScore()
	{
		string content = "";
		for (int i = 0; i < StageAmount; i++)
		{
			content += $"{i},{_points[i]},{_stars[i]}\n";
		}
		using var file = FileAccess.Open(SavePath, FileAccess.ModeFlags.Write);
		file.StoreString(content);
	}
}
