/// <summary>
/// The kinds of change: nickname, privacy, or avatar from gallery or preset.
/// </summary>
public enum ChangeType {
	NICK_NAME,
	PRIVACY,
	AVATAR_FROM_GALLERY,
	AVATAR_FROM_PRESET,
}
