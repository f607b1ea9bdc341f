/// <summary>
/// The Header attributes repeat these texts as literals, so editing a constant here does not change
/// them.
/// </summary>
public static class EditorAttentionHeaders
{
	public const string EditorFilledValues = "Editor filled values";
	public const string OptionallyEditorFilledValues = "Optionally editor filled values";
	public const string ForWatchingPurposes = "For watching purposes";
	public const string ForWatchingAndEditor = "For watching and editor";
}
