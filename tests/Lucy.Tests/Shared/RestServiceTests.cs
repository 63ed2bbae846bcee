/*
 * Tests how RestServiceNoCache turns HTTP answers into ResponseData results. A scripted handler
 * replays queued responses in order, one per request, so each test lays out exactly what the
 * service will receive. ScriptedService exposes a single GET and counts token refreshes, which
 * shows when a 401 leads to a refresh and a retry and when it becomes an error directly.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest;
using Braritra.Shared.Rest.Exceptions;
using Xunit;

namespace Lucy.Tests.Shared
{
    /// <summary>
    /// How RestServiceNoCache turns the service's answers into results and exceptions.
    /// </summary>
    public class RestServiceTests
    {
        [Fact]
        public async Task SuccessfulAnswerIsDeserialized()
        {
            var service = new ScriptedService(Answer(HttpStatusCode.OK, "{\"Name\":\"Anna\"}"));

            var result = await service.GetPersonAsync();

            Assert.True(result.IsSuccessful);
            Assert.Equal("Anna", result.Value.Name);
        }

        /// <summary>
        /// A 401 whose body flags a locked account or a logout maps to its own exception without
        /// any refresh; other statuses map one-to-one.
        /// </summary>
        [Theory]
        [InlineData(HttpStatusCode.Unauthorized, "{\"IsLocked\":true}", typeof(LockedAccountException))]
        [InlineData(HttpStatusCode.Unauthorized, "{\"ShouldLogout\":true}", typeof(LoggedOutException))]
        [InlineData(HttpStatusCode.Forbidden, "", typeof(ForbiddenException))]
        [InlineData(HttpStatusCode.Conflict, "", typeof(ConflictException))]
        [InlineData(HttpStatusCode.PreconditionFailed, "", typeof(PreconditionFailedException))]
        [InlineData(HttpStatusCode.InternalServerError, "", typeof(ServiceException))]
        public async Task ErrorStatusBecomesItsException(HttpStatusCode status, string body, Type expected)
        {
            var service = new ScriptedService(Answer(status, body));

            var result = await service.GetPersonAsync();

            Assert.False(result.IsSuccessful);
            Assert.IsType(expected, result.Error);
            // None of these error answers triggers a token refresh, a bare 401 included.
            Assert.Equal(0, service.Refreshes);
        }

        [Fact]
        public async Task UnauthorizedIsRetriedOnceAfterRefreshingTheToken()
        {
            // The first 401 causes one refresh, and the retry consumes the second queued answer, a
            // 200.
            var service = new ScriptedService(Answer(HttpStatusCode.Unauthorized, ""), Answer(HttpStatusCode.OK, "{\"Name\":\"Anna\"}"));

            var result = await service.GetPersonAsync();

            Assert.Equal("Anna", result.Value.Name);
            Assert.Equal(1, service.Refreshes);
        }

        [Fact]
        public async Task UnauthorizedAfterRefreshIsForbidden()
        {
            // A second 401 after the refresh is not retried again and is reported as
            // ForbiddenException.
            var service = new ScriptedService(Answer(HttpStatusCode.Unauthorized, ""), Answer(HttpStatusCode.Unauthorized, ""));

            var result = await service.GetPersonAsync();

            Assert.IsType<ForbiddenException>(result.Error);
            Assert.Equal(1, service.Refreshes);
        }

        [Fact]
        public async Task UnreachableServiceIsReported()
        {
            // A transport failure thrown by the handler is reported as ServiceUnreachableException
            // rather than thrown.
            var service = new ScriptedService(() => throw new HttpRequestException("Connection refused"));

            var result = await service.GetPersonAsync();

            Assert.IsType<ServiceUnreachableException>(result.Error);
        }

        /// <summary>
        /// Returns a factory rather than a response, so each request builds a new message.
        /// </summary>
        private static Func<HttpResponseMessage> Answer(HttpStatusCode status, string body)
        {
            return () => new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
        }

        public class Person
        {
            public string Name { get; set; }
        }

        private class ScriptedService : RestServiceNoCache
        {
            public ScriptedService(params Func<HttpResponseMessage>[] answers)
                : base(new ScriptedHandlerFactory(answers), new LogService())
            {
            }

            /// <summary>
            /// Counts calls to RefreshAccessTokenAsync so the tests can assert zero or exactly one
            /// refresh.
            /// </summary>
            public int Refreshes { get; private set; }

            protected override Uri BaseUri => new Uri("http://service.test");

            protected override string RelativeUri => "api/";

            /// <summary>
            /// The request targets "person" relative to BaseUri and RelativeUri.
            /// </summary>
            public Task<Braritra.Shared.Rest.Models.ResponseData<Person>> GetPersonAsync()
            {
                return GetAsync<Person>("person");
            }

            protected override Task RefreshAccessTokenAsync(CancellationToken token = default)
            {
                Refreshes++;
                return Task.CompletedTask;
            }
        }

        private class ScriptedHandlerFactory : Braritra.Shared.Rest.Services.IHttpMessageHandlerFactory
        {
            /// <summary>
            /// A single queue handed to every handler it creates, so answers are used in order
            /// across handlers; Dequeue throws InvalidOperationException if a test sends more
            /// requests than it scripted.
            /// </summary>
            private readonly Queue<Func<HttpResponseMessage>> _answers;

            public ScriptedHandlerFactory(Func<HttpResponseMessage>[] answers)
            {
                _answers = new Queue<Func<HttpResponseMessage>>(answers);
            }

            public HttpMessageHandler CreateHttpMessageHandler()
            {
                return new ScriptedHandler(_answers);
            }
        }

        private class ScriptedHandler : HttpMessageHandler
        {
            private readonly Queue<Func<HttpResponseMessage>> _answers;

            public ScriptedHandler(Queue<Func<HttpResponseMessage>> answers)
            {
                _answers = answers;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var response = _answers.Dequeue()();
                // Attaches the outgoing request to the response, as a real handler would.
                response.RequestMessage = request;
                return Task.FromResult(response);
            }
        }
    }
}
