// Stands in for Hubtel's OTP service (send, resend, verify) and SMS service (send). Nothing leaves the machine:
// every code and message it "sends" is written to the console, which stands in for the phone.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Servers;

internal static class Hubtel
{
    private sealed record Otp(string Phone, string Prefix, string Code);

    public static void Map(WebApplication app, IConfiguration settings, int port)
    {
        var clientId = settings["Hubtel:ClientId"];
        var clientSecret = settings["Hubtel:ClientSecret"];
        var requests = new ConcurrentDictionary<string, Otp>();
        var hubtel = app.MapGroup("").RequireHost($"*:{port}")
            .AddEndpointFilter(async (context, next) =>
                Auth.Matches(context.HttpContext, clientId, clientSecret) ? await next(context) : Results.Unauthorized());

        hubtel.MapPost("/otp/send", async (HttpContext ctx) =>
        {
            var body = await JsonNode.ParseAsync(ctx.Request.Body);
            // Codes have four digits: the sign-in pages take them through a "0-0-0-0" mask.
            var phone = (string?)body?["phoneNumber"];
            if (string.IsNullOrEmpty(phone)) return Failure("Invalid phone number");
            var requestId = Guid.NewGuid().ToString();
            var otp = new Otp(phone, Letters(4), Digits(4));
            requests[requestId] = otp;
            Console.WriteLine($"[Hubtel] OTP from {(string?)body!["senderId"]} to {phone} ({(string?)body["countryCode"]}): {otp.Prefix}-{otp.Code}");
            return Sent(requestId, otp);
        });
        hubtel.MapPost("/otp/resend", async (HttpContext ctx) =>
        {
            var body = await JsonNode.ParseAsync(ctx.Request.Body);
            var requestId = (string?)body?["requestId"];
            if (requestId == null || !requests.TryGetValue(requestId, out var old)) return Failure("Invalid request id");
            var otp = old with { Code = Digits(4) };
            requests[requestId] = otp;
            Console.WriteLine($"[Hubtel] OTP resent to {otp.Phone}: {otp.Prefix}-{otp.Code}");
            return Sent(requestId, otp);
        });
        // A verified code answers with an empty body; anything else answers with an error document.
        hubtel.MapPost("/otp/verify", async (HttpContext ctx) =>
        {
            var body = await JsonNode.ParseAsync(ctx.Request.Body);
            var requestId = (string?)body?["requestId"];
            if (requestId != null && requests.TryGetValue(requestId, out var otp)
                && (string?)body!["prefix"] == otp.Prefix && (string?)body["code"] == otp.Code)
            {
                requests.TryRemove(requestId, out _);
                return Results.Ok();
            }
            return Failure("Invalid code");
        });
        hubtel.MapPost("/v1/messages/send", async (HttpContext ctx) =>
        {
            var body = await JsonNode.ParseAsync(ctx.Request.Body);
            Console.WriteLine($"[Hubtel] SMS from {(string?)body?["from"]} to {(string?)body?["to"]}: {(string?)body?["content"]}");
            return Results.Json(new JsonObject { ["messageId"] = Guid.NewGuid().ToString(), ["status"] = 0, ["networkId"] = "stand-in" }, statusCode: 201);
        });
    }

    private static IResult Sent(string requestId, Otp otp) => Results.Json(new JsonObject
    {
        ["message"] = "Success",
        ["code"] = "0000",
        ["data"] = new JsonObject { ["requestId"] = requestId, ["prefix"] = otp.Prefix }
    });

    private static IResult Failure(string message) => Results.Json(new JsonObject
    {
        ["code"] = "2001",
        ["status"] = "failed",
        ["message"] = message,
        ["data"] = null
    }, statusCode: 400);

    private static string Digits(int n) => string.Concat(Enumerable.Range(0, n).Select(_ => (char)('0' + RandomNumberGenerator.GetInt32(10))));
    private static string Letters(int n) => string.Concat(Enumerable.Range(0, n).Select(_ => (char)('A' + RandomNumberGenerator.GetInt32(26))));
}
