// partial: the other part of GUIMission (002_part/src/GUIMission.cs).
public partial class GUIMission
{
	// The number of lines in a text: one more than its line breaks.
	public int linecount(string text)
	{
		return string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length;
	}
}
