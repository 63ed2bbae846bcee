/*
 * Sends invitation codes by SMS or email and checks an entered code against the "invitation/" REST
 * endpoint. The constructor adds an X-ClientId header with the current user id to the client's
 * default headers. Sending picks both the path and the body field from the invitation type.
 * Validation splits the entered code into two halves and posts them as a ValidateInvitation.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Rest.Services;
using Lucy.Core.CI;
using Lucy.Core.Common.Models.Family;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi.Rest;
using Lucy.Core.Models;
using Newtonsoft.Json;

namespace Lucy.Core.Services.LucyApi.Rest
{
	public class RestInvitationService : RestLucyService, IInvitationService
	{
		protected override string RelativeUri => "invitation/";
		
        public RestInvitationService(ISecurityManager securityManager, IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService, LucyContext lucyContext) : base(securityManager, httpMessageHandlerFactory, logService)
        {
            Client.DefaultRequestHeaders.Add("X-ClientId", lucyContext.UserId.ToString());
        }
		
		public Task<ResponseData> SendInvitationCodeAsync(string recipient, string locale, InvitationType invitationType)
		{
			if (recipient == null) throw new ArgumentNullException(nameof(recipient));
			if (locale == null) throw new ArgumentNullException(nameof(locale));

			string relativePath;
			object content;

			// Sms puts the recipient in a "mobile" field and Email puts it in an "email" field.
			// Any other enum value throws before a request is sent.
			switch (invitationType)
			{
				case InvitationType.Sms:
					relativePath = "sendinvitationsms";
					content = new
					{
						locale,
						mobile = recipient
					};
					break;
				case InvitationType.Email:
					relativePath = "sendinvitationemail";
					content = new
					{
						locale,
						email = recipient
					};
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(invitationType));
			}

			return PostAsync(relativePath, content);
		}

		public Task<ResponseData<bool>> ValidateInvitationCodeAsync(string code)
		{
			if (code == null) throw new ArgumentNullException(nameof(code));

			// Both halves use Length / 2. For "ABCD12" (6 chars) the user code is "ABC" and the
			// invitation code is "D12". For a 7-char "ABCDEFG" they are "ABC" and "DEF", and the
			// last character is not sent.
			string userCode = code.Substring(0, (code.Length / 2));
			string invitationCode = code.Substring((code.Length / 2), (code.Length / 2));

			var invitation = new ValidateInvitation
			{
				UserCode = userCode,
				InvitationCode = invitationCode
			};

			// Only the status code is used and the body is never read. A 404 counts as handled
			// with false, another failure gives false and unhandled, and any success gives true.
			return SendAsync<bool>(HttpMethod.Post, "validateinvitationcode", invitation, true, (HttpResponseMessage response, JsonTextReader json, out bool result) =>
			{
				if (response.StatusCode == HttpStatusCode.NotFound)
				{
					result = false;         
					return true;
				}

				if (!response.IsSuccessStatusCode)
				{
					result = false;
					return false;
				}

				result = true;     
				return true;
			});
		}
	}
}
