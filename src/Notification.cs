/// <summary>
/// The local notification service (implemented by NotificationProvider).
/// </summary>
public interface Notification
{
    void Init();
    void SetDailyLevelNotifications();
}
