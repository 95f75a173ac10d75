using UnityEngine;

/// <summary>
/// Picks AI driver names at random.
/// </summary>
public class NameGenerator
{
	private static string[] names = { "Alex", "Bruno", "Carla", "Dmitri", "Elena", "Felix", "Greta", "Hiro", "Ines", "Jonas" };

	public static string GetRandomName ()
	{
		return names [Random.Range (0, names.Length)];
	}
}
