// Stand-in for the UniPasteBoard clipboard plugin: keeps the copied text in memory.
public static class UniPasteBoard
{
	static string text = string.Empty;

	public static void SetClipBoardString(string value) { text = value; }
	public static string GetClipBoardString() { return text; }
}
