using System;

namespace RennoTra.Common.Models.Chat
{
    /// <summary>
    /// A chat message as the hub sends it (ReceiveMessage, ReceiveHistories).
    /// </summary>
    public class ChatMessageModel
    {
        public Guid Id { get; set; }
        public Guid GroupId { get; set; }
        public string Message { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    /// <summary>
    /// A user's chat as the hub announces it at login (ReceiveUserLogin).
    /// </summary>
    public class ChatItemModel
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public Guid GroupId { get; set; }
    }

    /// <summary>
    /// A user's online state (ReceiveUserLoginStatus, ReceiveOnlineUsers).
    /// </summary>
    public class ChatUserStatusModel
    {
        public Guid UserId { get; set; }
        public bool IsOnline { get; set; }
    }

    /// <summary>
    /// The admin that answers chats (ReceiveOnlineDefaultAdmin).
    /// </summary>
    public class ChatAdminUserLoginResponseModel
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
    }
}
