// WebApi: the forum calls ForumThreadPage makes under this name. It is the API client under another
// name and hands on to ApiService (same server, same token).
using dalmedor.Models;
using dalmedor.Models.Forum;
using RestSharp;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace dalmedor.Services
{
    /// <summary>What became of a forum post: Success, or the reason in Message.</summary>
    public class ForumPostResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public static class WebApi
    {
        /// <summary>
        /// Posts a text (commentType ForumPost.CommentTypeText) in the thread, as a reply to
        /// parentPostId when given, with the image when given. sourcePath names no source here
        /// (callers pass null).
        /// </summary>
        public static async Task<ForumPostResponse> SetForumPost(int threadId, string commentType, string text, string sourcePath, int? parentPostId, FileResult image)
        {
            var post = new ForumPost
            {
                CreatedAt = DateTime.UtcNow,
                CreatorUserId = Person.GetUserDalmedorId(),
                ForumThreadId = threadId,
                InReplyToForumPostId = parentPostId ?? 0,
                MessageText = text?.Trim(),
            };
            var response = await ApiService.SendAsync(ApiService.Request(Method.POST, "api/forum/posts", post)).ConfigureAwait(false);
            var saved = ApiService.Read<ForumPost>(response, null);
            if (saved == null || saved.Id == 0)
                return new ForumPostResponse { Success = false, Message = ApiService.ErrorText(response) };
            if (image != null && !await ApiService.PostForumPostImageAsync(saved.CreatorUserId, threadId, saved.Id, image).ConfigureAwait(false))
                return new ForumPostResponse { Success = false, Message = "Inlägget sparades men inte bilden" };
            return new ForumPostResponse { Success = true };
        }

        public static Task<bool> SetLatestPostRead(int threadId) => ApiService.SetLatestPostRead(threadId);
    }
}
