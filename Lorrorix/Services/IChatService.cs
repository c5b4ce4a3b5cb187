/*
 * Async chat contract: list chats, load one chat's messages by Guid, fetch translation languages,
 * and delete a chat identified by a user ID string.
 */
using RennoTra.Common.Models;
using RennoTra.Common.Models.Chat;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lorrorix.Services
{
    public interface IChatService
    {
        Task<List<ChatItemModel>> GetChats();
        Task<List<ChatMessageModel>> GetChatHistory(Guid id);
        Task<List<TranslationLanguageModel>> GetTranslationLanguages();
        Task<bool> DeleteChat(string userId);
    }
}
