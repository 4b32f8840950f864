/// <summary>
/// Error shows a notification in red with the hit sound.
/// </summary>
public enum NotificationType
{
	Normal,
	Error
}
