namespace RennoTra.Common.Models
{
    /// <summary>
    /// The data of a push notification that opened the app; the app only checks whether one came.
    /// </summary>
    public class NotificationPayloadModel
    {
    }
}
