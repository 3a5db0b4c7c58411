// Stands in for the Garmelin sign-in server: a minimal OpenID Connect provider (discovery, authorize with an email form,
// token with PKCE, keys, userinfo, end-session). Only emails of provider users in the store may sign in.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GarmelinApi;

public class SignIn(JsonStore store)
{
    readonly RSA key = RSA.Create(2048);
    readonly string kid = Guid.NewGuid().ToString("N")[..12];
    readonly ConcurrentDictionary<string, Dictionary<string, string>> codes = new();
    const string SessionCookie = "garmelin_signin";

    static string Issuer(HttpRequest r) => $"{r.Scheme}://{r.Host}{r.PathBase}";
    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    internal static byte[] UnB64(string s) => Convert.FromBase64String(s.Replace('-', '+').Replace('_', '/').PadRight(s.Length + (4 - s.Length % 4) % 4, '='));

    public void Map(WebApplication app)
    {
        app.MapGet("/.well-known/openid-configuration", (HttpRequest r) => Results.Json(new JsonObject
        {
            ["issuer"] = Issuer(r),
            ["authorization_endpoint"] = Issuer(r) + "/connect/authorize",
            ["token_endpoint"] = Issuer(r) + "/connect/token",
            ["userinfo_endpoint"] = Issuer(r) + "/connect/userinfo",
            ["end_session_endpoint"] = Issuer(r) + "/connect/endsession",
            ["jwks_uri"] = Issuer(r) + "/.well-known/jwks",
            ["response_types_supported"] = new JsonArray("code"),
            ["response_modes_supported"] = new JsonArray("query", "fragment"),
            ["grant_types_supported"] = new JsonArray("authorization_code"),
            ["subject_types_supported"] = new JsonArray("public"),
            ["id_token_signing_alg_values_supported"] = new JsonArray("RS256"),
            ["code_challenge_methods_supported"] = new JsonArray("S256", "plain"),
            ["token_endpoint_auth_methods_supported"] = new JsonArray("none"),
            ["scopes_supported"] = new JsonArray("openid", "profile", "email"),
            ["claims_supported"] = new JsonArray("sub", "email", "preferred_username", "name", "given_name", "family_name")
        }));
        app.MapGet("/.well-known/jwks", () =>
        {
            var p = key.ExportParameters(false);
            return Results.Json(new JsonObject { ["keys"] = new JsonArray(new JsonObject { ["kty"] = "RSA", ["use"] = "sig", ["alg"] = "RS256", ["kid"] = kid, ["n"] = B64(p.Modulus!), ["e"] = B64(p.Exponent!) }) });
        });
        app.MapGet("/connect/authorize", (HttpRequest r) =>
        {
            var q = r.Query.ToDictionary(p => p.Key, p => p.Value.ToString());
            if (q.GetValueOrDefault("prompt") == "none")
                return User(r.Cookies[SessionCookie]) is { } u ? Issue(q, u) : Back(q, "error=login_required");
            return Form(q, null);
        });
        app.MapPost("/connect/authorize", async (HttpRequest r, HttpResponse res) =>
        {
            var q = (await r.ReadFormAsync()).ToDictionary(p => p.Key, p => p.Value.ToString());
            if (User(q.GetValueOrDefault("email")) is not { } user) return Form(q, "No provider user has this email.");
            res.Cookies.Append(SessionCookie, Js.Str(user["email"])!, new CookieOptions { HttpOnly = true, SameSite = SameSiteMode.Lax });
            return Issue(q, user);
        });
        app.MapPost("/connect/token", async (HttpRequest r) =>
        {
            var f = await r.ReadFormAsync();
            if (f["grant_type"] != "authorization_code" || !codes.TryRemove(f["code"].ToString(), out var c) || DateTime.UtcNow.Ticks > long.Parse(c["expires"]))
                return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
            var challenge = c.GetValueOrDefault("code_challenge");
            var verifier = f["code_verifier"].ToString();
            var pkce = string.IsNullOrEmpty(challenge) || challenge == (c.GetValueOrDefault("code_challenge_method") == "plain" ? verifier : B64(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))));
            if (!pkce || f["redirect_uri"] != c.GetValueOrDefault("redirect_uri") || (f.ContainsKey("client_id") && f["client_id"] != c.GetValueOrDefault("client_id")))
                return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
            var user = store.Find("ProviderUser", c["sub"])!;
            var claims = Claims(user, Issuer(r), c.GetValueOrDefault("client_id"));
            var access = claims.DeepClone().AsObject();
            access["scope"] = c.GetValueOrDefault("scope") ?? "openid";
            if (c.TryGetValue("nonce", out var nonce)) claims["nonce"] = nonce;
            return Results.Json(new JsonObject { ["access_token"] = Sign(access), ["token_type"] = "Bearer", ["expires_in"] = 3600, ["scope"] = c.GetValueOrDefault("scope"), ["id_token"] = Sign(claims) });
        });
        app.MapMethods("/connect/userinfo", ["GET", "POST"], (HttpRequest r) =>
        {
            // Any unexpired token this server signed is accepted here, the id token as well as the
            // access token, and its audience is not checked; OpenID Connect calls for the access
            // token at this endpoint.
            var claims = Verify(r.Headers.Authorization.ToString().Replace("Bearer ", "", StringComparison.OrdinalIgnoreCase));
            if (claims == null) return Results.Unauthorized();
            var info = new JsonObject();
            // Every listed claim is returned whatever scope the token carries, whereas an OpenID
            // Connect provider returns the profile and email claims only when those scopes were
            // granted.
            foreach (var k in new[] { "sub", "email", "preferred_username", "name", "given_name", "family_name" }) info[k] = claims[k]?.DeepClone();
            return Results.Json(info);
        });
        app.MapGet("/connect/endsession", (HttpRequest r, HttpResponse res) =>
        {
            res.Cookies.Delete(SessionCookie);
            var to = r.Query["post_logout_redirect_uri"].ToString();
            if (to == "") return Results.Text("Signed out.");
            return Results.Redirect(to + (r.Query.ContainsKey("state") ? (to.Contains('?') ? "&" : "?") + "state=" + Uri.EscapeDataString(r.Query["state"]!) : ""));
        });
    }

    /// <summary>The provider user with this email; inactive ones may sign in too (the portal then refuses them).</summary>
    JsonObject? User(string? email) => store.ByEmail("ProviderUser", email?.Trim());

    IResult Issue(Dictionary<string, string> q, JsonObject user)
    {
        var code = B64(RandomNumberGenerator.GetBytes(32));
        var c = new Dictionary<string, string> { ["sub"] = Js.Str(user["id"])!, ["expires"] = DateTime.UtcNow.AddMinutes(5).Ticks.ToString() };
        foreach (var k in new[] { "client_id", "redirect_uri", "code_challenge", "code_challenge_method", "nonce", "scope" })
            if (q.TryGetValue(k, out var v) && v != "") c[k] = v;
        codes[code] = c;
        return Back(q, "code=" + code);
    }

    static IResult Back(Dictionary<string, string> q, string answer)
    {
        var uri = q.GetValueOrDefault("redirect_uri") ?? "/";
        if (q.TryGetValue("state", out var state)) answer += "&state=" + Uri.EscapeDataString(state);
        return Results.Redirect(uri + (q.GetValueOrDefault("response_mode") == "fragment" ? "#" : uri.Contains('?') ? "&" : "?") + answer);
    }

    static IResult Form(Dictionary<string, string> q, string? error)
    {
        var hidden = string.Concat(q.Where(p => p.Key != "email").Select(p => $"<input type=\"hidden\" name=\"{WebUtility.HtmlEncode(p.Key)}\" value=\"{WebUtility.HtmlEncode(p.Value)}\">"));
        var html = $"""
            <!DOCTYPE html><html><head><meta charset="utf-8"><title>Garmelin sign-in</title></head>
            <body style="font-family:sans-serif;max-width:420px;margin:80px auto">
            <h2>Garmelin Provider Portal</h2><p>Sign in with the email of your provider user.</p>
            <form method="post" action="authorize">{hidden}
            <label for="email">Email</label><br><input id="email" name="email" type="email" size="40" autofocus value="{WebUtility.HtmlEncode(q.GetValueOrDefault("email"))}">
            {(error == null ? "" : $"<p id=\"error\" style=\"color:#b00\">{error}</p>")}
            <p><button type="submit">Sign in</button></p></form></body></html>
            """;
        return Results.Content(html, "text/html");
    }

    static JsonObject Claims(JsonObject user, string issuer, string? clientId)
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var (first, last) = (Js.Str(user["firstName"]), Js.Str(user["lastName"]));
        return new JsonObject
        {
            ["iss"] = issuer, ["sub"] = Js.Str(user["id"]), ["aud"] = clientId, ["iat"] = now, ["nbf"] = now, ["exp"] = now + 3600, ["auth_time"] = now,
            ["email"] = Js.Str(user["email"]), ["preferred_username"] = Js.Str(user["email"]), ["name"] = $"{first} {last}", ["given_name"] = first, ["family_name"] = last
        };
    }

    string Sign(JsonObject payload)
    {
        var head = B64(Encoding.UTF8.GetBytes(new JsonObject { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = kid }.ToJsonString()));
        var body = B64(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        return $"{head}.{body}.{B64(key.SignData(Encoding.ASCII.GetBytes($"{head}.{body}"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))}";
    }

    /// <summary>The claims of a token this server signed and that has not expired, else null.</summary>
    public JsonObject? Verify(string token)
    {
        var parts = token.Split('.');
        if (parts.Length != 3) return null;
        try
        {
            if (!key.VerifyData(Encoding.ASCII.GetBytes($"{parts[0]}.{parts[1]}"), UnB64(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) return null;
            var claims = JsonNode.Parse(UnB64(parts[1]))!.AsObject();
            return (long)claims["exp"]! > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? claims : null;
        }
        catch (FormatException) { return null; }
    }
}
