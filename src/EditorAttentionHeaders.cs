/// <summary>
/// The Header texts that group a script's fields in the inspector by who fills them.
/// </summary>
public static class EditorAttentionHeaders
{
	public const string EditorFilledValues = "Editor filled values";
	public const string OptionallyEditorFilledValues = "Optionally editor filled values";
	public const string ForWatchingPurposes = "For watching purposes";
	public const string ForWatchingAndEditor = "For watching and editor";
}
