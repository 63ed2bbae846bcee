// Part of the stand-in for the Lucy backend: builds the web app, its settings, the checks every request passes, and the JSON helpers.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LucyApi
{
    /// <summary>
    /// The stand-in for the Lucy backend: an ASP.NET Core app that serves, from memory, every endpoint the app's
    /// REST clients call (see shared/gaps/api.md). State lives in the <see cref="LucyStore"/> singleton.
    /// </summary>
    public static partial class LucyApiServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        internal delegate Task<IResult> Handler(ApiCall call);

        /// <summary>The client's serializer settings: PascalCase as declared, nulls written, enums as names, dates as UTC with Z.</summary>
        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            DateParseHandling = DateParseHandling.DateTime,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            NullValueHandling = NullValueHandling.Include,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            Converters = { new StringEnumConverter() }
        };

        /// <summary>
        /// Builds the server with all endpoints. Honours --urls (default http://127.0.0.1:5080) and the settings
        /// LatestAppVersion, AccessTokenSeconds, RefreshTokenSeconds, VerificationCodeMinutes, LogRequests
        /// (command line --Name value, or environment variables).
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args ?? Array.Empty<string>(),
                ContentRootPath = AppContext.BaseDirectory
            });

            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole(options => options.SingleLine = true);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

            if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls(DefaultUrl);
            }

            var store = new LucyStore(LoadReferenceData());
            ApplySettings(store, builder.Configuration);
            builder.Services.AddSingleton(store);

            var app = builder.Build();
            app.Use((context, next) => CheckVersionAndLog(store, context, next));

            MapAccount(app, store);
            MapFamily(app, store);
            MapNotebookAndToDos(app, store);
            MapSupport(app, store);
            MapChangeIndicator(app, store);

            app.MapFallback(context =>
            {
                Console.WriteLine($"[LucyApi] unknown endpoint: {context.Request.Method} {context.Request.Path}{context.Request.QueryString}");
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return Task.CompletedTask;
            });

            return app;
        }

        private static void ApplySettings(LucyStore store, IConfiguration configuration)
        {
            string latest = configuration["LatestAppVersion"];
            if (!string.IsNullOrWhiteSpace(latest))
            {
                store.LatestAppVersion = latest.Trim();
            }

            store.AccessTokenSeconds = IntSetting(configuration, "AccessTokenSeconds", store.AccessTokenSeconds);
            store.RefreshTokenSeconds = IntSetting(configuration, "RefreshTokenSeconds", store.RefreshTokenSeconds);
            store.VerificationCodeMinutes = IntSetting(configuration, "VerificationCodeMinutes", store.VerificationCodeMinutes);
            if (bool.TryParse(configuration["LogRequests"], out bool logRequests))
            {
                store.LogRequests = logRequests;
            }
        }

        private static int IntSetting(IConfiguration configuration, string name, int fallback)
        {
            string value = configuration[name];
            if (string.IsNullOrWhiteSpace(value))
            {
                return fallback;
            }

            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) || result <= 0)
            {
                throw new InvalidOperationException($"Setting {name} must be a positive whole number, not '{value}'.");
            }

            return result;
        }

        /// <summary>data.json beside the program (editable), else the copy built into the assembly.</summary>
        internal static ReferenceData LoadReferenceData()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "data.json");
            string json;
            if (File.Exists(path))
            {
                json = File.ReadAllText(path);
            }
            else
            {
                using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("LucyApi.data.json")
                    ?? throw new FileNotFoundException("data.json is missing", path);
                using var reader = new StreamReader(stream);
                json = reader.ReadToEnd();
            }

            return JsonConvert.DeserializeObject<ReferenceData>(json, JsonSettings);
        }

        /// <summary>Every request of the app: X-API-VERSION must be the supported version (else 412); errors become JSON; one log line.</summary>
        private static async Task CheckVersionAndLog(LucyStore store, HttpContext context, RequestDelegate next)
        {
            string version = context.Request.Headers["X-API-VERSION"].ToString().Trim();
            if (version != store.ApiVersion && !context.Request.Path.StartsWithSegments("/api/device"))
            {
                context.Response.StatusCode = StatusCodes.Status412PreconditionFailed;
            }
            else
            {
                try
                {
                    await next(context);
                }
                catch (Exception ex) when (!context.Response.HasStarted)
                {
                    Console.WriteLine($"[LucyApi] error in {context.Request.Method} {context.Request.Path}: {ex}");
                    context.Response.Clear();
                    context.Response.StatusCode = StatusCodes.Status500InternalServerError;
                    context.Response.ContentType = "application/json; charset=utf-8";
                    await context.Response.WriteAsync(Serialize(new ErrorDto { Error = "server_error", ErrorDescription = ex.Message }));
                }
            }

            if (store.LogRequests)
            {
                Console.WriteLine($"[LucyApi] {context.Request.Method} {context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode}");
            }
        }

        /// <summary>Maps one endpoint. Authorized ones find the user by the bearer token, or answer 401 with an empty body.</summary>
        private static void Map(WebApplication app, LucyStore store, string method, string path, bool authorized, Handler handler)
        {
            app.MapMethods(path, new[] { method }, async (HttpContext context) =>
            {
                var call = new ApiCall(context, store);
                if (authorized)
                {
                    string header = context.Request.Headers.Authorization.ToString();
                    string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
                    lock (store.Sync)
                    {
                        call.User = store.ResolveAccessToken(token);
                    }

                    if (call.User == null)
                    {
                        return Results.StatusCode(StatusCodes.Status401Unauthorized);
                    }
                }

                try
                {
                    return await handler(call);
                }
                catch (BadRequestException ex)
                {
                    return Error(StatusCodes.Status400BadRequest, "invalid_request", ex.Message);
                }
            });
        }

        internal static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, JsonSettings);
        }

        internal static IResult Json(object value, int status = StatusCodes.Status200OK)
        {
            return Results.Text(Serialize(value), "application/json; charset=utf-8", Encoding.UTF8, status);
        }

        internal static IResult Ok()
        {
            return Results.Ok();
        }

        /// <summary>A status with an empty body (the client reads 401, 403, 404, 409 by their code alone).</summary>
        internal static IResult Status(int status)
        {
            return Results.StatusCode(status);
        }

        internal static IResult Error(int status, string error, string description)
        {
            return Json(new ErrorDto { Error = error, ErrorDescription = description }, status);
        }

        internal static IResult Crud(int id)
        {
            return Json(new CrudResultDto { Id = id });
        }

        internal static Task<IResult> Done(IResult result)
        {
            return Task.FromResult(result);
        }

        internal static TimeSpan ParseOffset(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return TimeSpan.Zero;
            }

            string trimmed = value.Trim().TrimStart('+');
            if (TimeSpan.TryParse(trimmed, CultureInfo.InvariantCulture, out var offset) && offset.Duration() <= TimeSpan.FromHours(14))
            {
                return offset;
            }

            throw new BadRequestException($"Time zone offset '{value}' should look like 02:00:00 or -05:00:00.");
        }

        internal static DateTime LocalDate(DateTime utc, TimeSpan offset)
        {
            return (utc + offset).Date;
        }

        internal static void Require(bool condition, string message)
        {
            if (!condition)
            {
                throw new BadRequestException(message);
            }
        }
    }

    internal sealed class BadRequestException : Exception
    {
        public BadRequestException(string message) : base(message)
        {
        }
    }

    /// <summary>One request: the context, the store, the signed-in user (authorized endpoints) and readers for body and query.</summary>
    internal sealed class ApiCall
    {
        public ApiCall(HttpContext context, LucyStore store)
        {
            Context = context;
            Store = store;
        }

        public HttpContext Context { get; }

        public LucyStore Store { get; }

        public UserAccount User { get; set; }

        public async Task<T> Body<T>()
        {
            string text;
            using (var reader = new StreamReader(Context.Request.Body, Encoding.UTF8))
            {
                text = await reader.ReadToEndAsync();
            }

            if (string.IsNullOrWhiteSpace(text))
            {
                throw new BadRequestException("A JSON body is required.");
            }

            try
            {
                var value = JsonConvert.DeserializeObject<T>(text, LucyApiServer.JsonSettings);
                if (value == null)
                {
                    throw new BadRequestException("A JSON body is required.");
                }

                return value;
            }
            catch (JsonException ex)
            {
                throw new BadRequestException("The body is not valid JSON for this call: " + ex.Message);
            }
        }

        public async Task<IFormFileCollection> Files()
        {
            if (!Context.Request.HasFormContentType)
            {
                throw new BadRequestException("A multipart/form-data body is required.");
            }

            var form = await Context.Request.ReadFormAsync();
            return form.Files;
        }

        public string Query(string name)
        {
            return Context.Request.Query[name].FirstOrDefault();
        }

        public int QueryInt(string name)
        {
            string value = Query(name);
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
            {
                throw new BadRequestException($"Query parameter '{name}' must be a whole number.");
            }

            return result;
        }

        public TimeSpan Offset(string name = "timeZoneOffset")
        {
            return LucyApiServer.ParseOffset(Query(name));
        }
    }
}
