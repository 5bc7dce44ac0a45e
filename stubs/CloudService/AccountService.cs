// Stand-in for the product's cloud account service, which cannot be had here: a small ASP.NET
// Core program on loopback that answers the app's cloud client (003 Cloud/CloudConsumer.cs).
// Accounts live in memory while it runs; a login gets a JWT signed with a key made at start.
// It cannot send mail, so a forgot-password reset code is written to its log (the console).
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;

namespace CloudService
{
    public static class AccountService
    {
        public const string DefaultAddress = "http://127.0.0.1:5180";

        // dotnet run --project stubs/CloudService -- --urls http://127.0.0.1:PORT
        public static async Task Main(string[] args)
        {
            var app = Build(args, Console.Out);
            await app.StartAsync();
            await app.WaitForShutdownAsync();
        }

        /// <summary>
        /// Starts the service in this process on 127.0.0.1 at the port (0: a free one). Its log,
        /// the reset codes included, goes to the writer (else the console). Disposing the
        /// service stops it.
        /// </summary>
        public static async Task<(string Address, IAsyncDisposable Service)> Start(int port = 0, TextWriter log = null)
        {
            var app = Build(new[] { "--urls", $"http://127.0.0.1:{port}" }, log ?? Console.Out);
            await app.StartAsync();
            return (app.Urls.First(), app);
        }

        static WebApplication Build(string[] args, TextWriter log)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls(DefaultAddress);
            var app = builder.Build();
            app.Lifetime.ApplicationStarted.Register(() => log.WriteLine("Account service listening on " + string.Join(", ", app.Urls)));
            new Accounts(log).Map(app);
            return app;
        }
    }

    public class Request
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobilePhone { get; set; }
        public string Code { get; set; }
    }

    public class Change
    {
        public string Element { get; set; }
        public string Value { get; set; }
    }

    class Account
    {
        public string Id, Email, Password, Firstname, Lastname, MobilePhone, ResetCode;
        public bool PreferEmail;
        public DateTime ResetCodeExpires;
    }

    class Accounts
    {
        static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(1);
        static readonly TimeSpan CodeLifetime = TimeSpan.FromHours(1);
        static readonly string[] Elements = { "email", "firstname", "lastname", "mobilephone", "preferemail", "password" };

        readonly object gate = new object();
        readonly List<Account> accounts = new List<Account>();
        readonly HashSet<string> loggedOut = new HashSet<string>();
        readonly SymmetricSecurityKey key = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));
        readonly JwtSecurityTokenHandler tokens = new JwtSecurityTokenHandler();
        readonly TextWriter log;

        public Accounts(TextWriter log) => this.log = log;

        public void Map(WebApplication app)
        {
            app.MapPost("/api/account/register", (Request r) => { lock (gate) return Register(r); });
            app.MapPost("/api/account/login", (Request r) => { lock (gate) return Login(r); });
            app.MapGet("/api/account", (HttpRequest h) => { lock (gate) return Info(h); });
            app.MapPatch("/api/account", (HttpRequest h, [FromBody] List<Change> c) => { lock (gate) return Update(h, c); });
            app.MapPost("/api/account/logout", (HttpRequest h) => { lock (gate) return Logout(h); });
            app.MapPost("/api/account/forgot-password", (Request r) => { lock (gate) return ForgotPassword(r); });
            app.MapPost("/api/account/reset-password", (Request r) => { lock (gate) return ResetPassword(r); });
        }

        static IResult Refuse(int status, string message) => Results.Json(new { message }, statusCode: status);

        static IResult LogInAgain => Refuse(401, "Your session has ended. Please log in again.");

        Account Find(string email) =>
            accounts.Find(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        IResult Register(Request r)
        {
            if (string.IsNullOrWhiteSpace(r.Email) || string.IsNullOrEmpty(r.Password))
                return Refuse(400, "An email and a password are needed.");
            if (Find(r.Email) != null)
                return Refuse(409, "An account with this email already exists.");
            accounts.Add(new Account
            {
                Id = Guid.NewGuid().ToString(), Email = r.Email.Trim(), Password = r.Password,
                Firstname = r.FirstName, Lastname = r.LastName, MobilePhone = r.MobilePhone
            });
            return Results.Ok();
        }

        IResult Login(Request r)
        {
            var account = Find(r.Email);
            if (account == null || account.Password != r.Password)
                return Refuse(401, "The email or password is wrong.");
            var now = DateTime.UtcNow;
            var token = new JwtSecurityToken(
                claims: new[] { new Claim("sub", account.Id), new Claim("jti", Guid.NewGuid().ToString()) },
                notBefore: now, expires: now + TokenLifetime,
                signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
            return Results.Json(new { token = tokens.WriteToken(token) });
        }

        // The account whose bearer token is signed here, unexpired and not logged out.
        Account Caller(HttpRequest request, out string token)
        {
            var header = request.Headers.Authorization.ToString();
            token = header.StartsWith("Bearer ") ? header.Substring(7) : null;
            if (token == null || loggedOut.Contains(token))
                return null;
            try
            {
                tokens.ValidateToken(token, new TokenValidationParameters
                {
                    IssuerSigningKey = key, ValidateIssuer = false, ValidateAudience = false, ClockSkew = TimeSpan.Zero
                }, out var validated);
                return accounts.Find(a => a.Id == ((JwtSecurityToken)validated).Subject);
            }
            catch (Exception e) when (e is SecurityTokenException || e is ArgumentException)
            {
                return null;
            }
        }

        IResult Info(HttpRequest request)
        {
            var a = Caller(request, out _);
            if (a == null)
                return LogInAgain;
            return Results.Json(new { email = a.Email, firstname = a.Firstname, lastname = a.Lastname, mobilePhone = a.MobilePhone, preferEmail = a.PreferEmail });
        }

        // The changes are checked first, so a refused list changes nothing.
        IResult Update(HttpRequest request, List<Change> changes)
        {
            var a = Caller(request, out _);
            if (a == null)
                return LogInAgain;
            foreach (var c in changes ?? new List<Change>())
            {
                var element = c.Element?.ToLowerInvariant();
                if (!Elements.Contains(element))
                    return Refuse(400, $"The account has no element \"{c.Element}\".");
                if ((element == "email" || element == "password") && string.IsNullOrWhiteSpace(c.Value))
                    return Refuse(400, $"The {c.Element} cannot be empty.");
                if (element == "email" && Find(c.Value) is Account other && other != a)
                    return Refuse(409, "An account with this email already exists.");
                if (element == "preferemail" && !bool.TryParse(c.Value, out _))
                    return Refuse(400, "preferEmail must be true or false.");
            }
            foreach (var c in changes ?? new List<Change>())
            {
                switch (c.Element.ToLowerInvariant())
                {
                    case "email": a.Email = c.Value.Trim(); break;
                    case "firstname": a.Firstname = c.Value; break;
                    case "lastname": a.Lastname = c.Value; break;
                    case "mobilephone": a.MobilePhone = c.Value; break;
                    case "preferemail": a.PreferEmail = bool.Parse(c.Value); break;
                    case "password": a.Password = c.Value; break;
                }
            }
            return Results.Ok();
        }

        IResult Logout(HttpRequest request)
        {
            if (Caller(request, out var token) == null)
                return LogInAgain;
            loggedOut.Add(token);
            return Results.Ok();
        }

        IResult ForgotPassword(Request r)
        {
            var a = Find(r.Email);
            if (a == null)
                return Refuse(404, "No account uses this email.");
            a.ResetCode = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
            a.ResetCodeExpires = DateTime.UtcNow + CodeLifetime;
            log.WriteLine($"Reset code for {a.Email}: {a.ResetCode}");
            return Results.Ok();
        }

        IResult ResetPassword(Request r)
        {
            var a = Find(r.Email);
            if (a?.ResetCode == null || a.ResetCode != r.Code?.Trim() || a.ResetCodeExpires < DateTime.UtcNow)
                return Refuse(400, "The reset code is wrong or has expired.");
            if (string.IsNullOrEmpty(r.Password))
                return Refuse(400, "A password is needed.");
            a.Password = r.Password;
            a.ResetCode = null;
            return Results.Ok();
        }
    }
}
