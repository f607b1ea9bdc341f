/// <summary>
/// Shared string values naming the game's scenes and its video ad placement, grouped in nested
/// static classes.
/// </summary>
public static class Globals
{
	public static class SceneNames
	{
		public static string GameAssembler = "GameAssembler";
		public static string PersistentObjects = "PersistentObjects";
		public static string PersistentUi = "PersistentUi";

		public static string Lobby = "Lobby";
		public static string Level = "Tower";
	}

	public static class AdPlacementNames
	{
		public static string Video = "video";
	}
}
