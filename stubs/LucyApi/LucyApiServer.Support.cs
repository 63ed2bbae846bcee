// Part of the stand-in for the Lucy backend: api/support/ (versions, pharmacies, support and survey e-mails, log upload).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LucyApi
{
    public static partial class LucyApiServer
    {
        private const string SupportDesk = "support@service.example";
        private const string FeedbackDesk = "feedback@service.example";
        private const int MaxSupportTitleLength = 256;
        private const int MaxSupportCommentLength = 1024;

        /// <summary>The app sends whatever its "Email" text holds as CountryCode: an address is used as it is, else the desk for that country.</summary>
        private static string DeskFor(string desk, string countryCode)
        {
            if (LucyStore.IsEmail(countryCode))
            {
                return countryCode.Trim();
            }

            return desk;
        }

        private static void MapSupport(WebApplication app, LucyStore store)
        {
            Map(app, store, "GET", "api/support/checkapiversion", false, call => Done(Json(store.ApiVersion)));

            Map(app, store, "GET", "api/support/getlatestappversion", false, call =>
            {
                lock (store.Sync)
                {
                    return Done(Json(new LatestAppVersionDto { LatestAppVersion = store.LatestAppVersion }));
                }
            });

            Map(app, store, "GET", "api/support/getpharmacies", true, call => Done(Json(store.ReferenceData.Pharmacies)));

            Map(app, store, "POST", "api/support/sendsupportemail", true, async call =>
            {
                var body = await call.Body<SupportEmailRequest>();
                Require(!string.IsNullOrWhiteSpace(body.Title), "Title is required.");
                Require(!string.IsNullOrWhiteSpace(body.Comment), "Comment is required.");
                Require(body.Title.Length <= MaxSupportTitleLength && body.Comment.Length <= MaxSupportCommentLength, "Title or Comment is too long.");
                lock (store.Sync)
                {
                    var user = call.User;
                    string text = $"From: {user.Name} <{user.Email}>, country {user.Country}, support contact '{body.CountryCode}'\n"
                        + $"Title: {body.Title.Trim()}\n\n{body.Comment.Trim()}";
                    store.Send("SupportEmail", "email", DeskFor(SupportDesk, body.CountryCode), "Support request: " + body.Title.Trim(), text, null, user.Id);
                    return Ok();
                }
            });

            Map(app, store, "POST", "api/support/sendsurveyemail", true, async call =>
            {
                var body = await call.Body<SurveyRequest>();
                Require(body.Rating >= 1 && body.Rating <= 5, "Rating must be 1 to 5.");
                Require(body.Comment == null || body.Comment.Length <= MaxSupportCommentLength, "Comment is too long.");
                lock (store.Sync)
                {
                    var user = call.User;
                    string text = $"From: {user.Name} <{user.Email}>, country {user.Country}\nRating: {body.Rating} of 5\n\n{body.Comment?.Trim()}";
                    store.Send("Survey", "email", DeskFor(FeedbackDesk, body.CountryCode), $"App survey: {body.Rating} of 5", text, null, user.Id);
                    return Ok();
                }
            });

            Map(app, store, "POST", "api/support/uploadmobilelogs", true, async call =>
            {
                var files = await call.Files();
                Require(files.Count > 0, "At least one file part is required.");
                var uploads = new List<UploadedLog>();
                foreach (var file in files)
                {
                    using var buffer = new MemoryStream();
                    await file.CopyToAsync(buffer);
                    uploads.Add(new UploadedLog { UserId = call.User.Id, FileName = file.FileName, Content = buffer.ToArray() });
                }

                lock (store.Sync)
                {
                    var text = new StringBuilder($"{call.User.Name} <{call.User.Email}> uploaded {uploads.Count} log file(s):");
                    foreach (var upload in uploads)
                    {
                        upload.UploadedUtc = store.UtcNow;
                        store.AddUploadedLog(upload);
                        text.Append($"\n{upload.FileName} ({upload.Content.Length} bytes)");
                    }

                    store.Send("LogsUploaded", "notice", SupportDesk, "Mobile logs uploaded", text.ToString(), null, call.User.Id);
                    return Ok();
                }
            });

            // Not on the app's ISupportService and never called; the same as transmitter/connect.
            Map(app, store, "POST", "api/support/connect", true, call => ConnectTransmitter(store, call));
        }
    }
}
