/// <summary>
/// Plain data for one level: its number, matrix value and raw string entries for bridges, circles
/// and lines.
/// </summary>
public class MapLevel  {
	public int level;
	public int matrix;
	public string[] bridges;
	public string[] circles;
	public string[] lines;

	public MapLevel(int level, int matrix, string[] bridges, string[] circles, string[] lines)
	{
		this.level = level;
		this.matrix = matrix;
		this.bridges = bridges;
		this.circles = circles;
		this.lines = lines;
	}
}
