// Stands in for the SMTP relay the app sends mail through: STARTTLS (a self-signed certificate made at first
// start in the data folder), AUTH PLAIN/LOGIN against the configured account, and each accepted message
// written as an .eml file into the mail folder.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Servers;

public sealed class SmtpStandIn
{
    public const string CertificateSubject = "CN=ALLALIO SMTP stand-in";

    private readonly TcpListener _listener;
    private readonly X509Certificate2 _certificate;
    private readonly string _mailFolder, _userName, _password;

    public SmtpStandIn(int port, X509Certificate2 certificate, string mailFolder, string userName, string password)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _certificate = certificate;
        _mailFolder = mailFolder;
        _userName = userName;
        _password = password;
        Directory.CreateDirectory(mailFolder);
    }

    /// <summary>Loads the certificate from the data folder, making it on first start (valid for 127.0.0.1 and localhost).</summary>
    public static X509Certificate2 LoadOrCreateCertificate(string file)
    {
        if (!File.Exists(file))
        {
            using var rsa = RSA.Create(2048);
            // Each certificate gets a name of its own, so a client finds the right one among those of other stand-in servers.
            var request = new CertificateRequest($"{CertificateSubject} {Guid.NewGuid():N}", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
            File.WriteAllBytes(file, made.Export(X509ContentType.Pfx));
        }
        return X509CertificateLoader.LoadPkcs12FromFile(file, null);
    }

    /// <summary>
    /// The start step that lets mail clients of this user account trust the stand-in: puts the certificate
    /// (public part) in the user's trusted root store. Earlier ones stay: other stand-in servers of this user (with
    /// other data folders) may still be running.
    /// </summary>
    public static void Trust(X509Certificate2 certificate)
    {
        using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        if (store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count == 0)
            store.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
    }

    public void Start()
    {
        _listener.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; } // stopped
                _ = Task.Run(() => Serve(client));
            }
        });
    }

    public void Stop() => _listener.Stop();

    private async Task Serve(TcpClient client)
    {
        using var _ = client;
        Stream stream = client.GetStream();
        var reader = new StreamReader(stream, Encoding.UTF8);
        var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
        bool tls = false, authenticated = false;
        string? from = null;
        var to = new List<string>();
        try
        {
            await writer.WriteLineAsync("220 127.0.0.1 ESMTP stand-in ready");
            while (await reader.ReadLineAsync() is { } line)
            {
                var verb = line.Split(' ')[0].ToUpperInvariant();
                var argument = line.Length > verb.Length ? line[(verb.Length + 1)..] : "";
                switch (verb)
                {
                    case "EHLO":
                        // AUTH is offered only inside TLS.
                        await writer.WriteLineAsync(tls ? "250-127.0.0.1\r\n250-AUTH PLAIN LOGIN\r\n250 HELP" : "250-127.0.0.1\r\n250-STARTTLS\r\n250 HELP");
                        break;
                    case "HELO":
                        await writer.WriteLineAsync("250 127.0.0.1");
                        break;
                    case "STARTTLS":
                        await writer.WriteLineAsync("220 2.0.0 Ready to start TLS");
                        var ssl = new SslStream(stream);
                        await ssl.AuthenticateAsServerAsync(_certificate);
                        stream = ssl;
                        reader = new StreamReader(stream, Encoding.UTF8);
                        writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                        tls = true;
                        break;
                    case "AUTH":
                        if (!tls) { await writer.WriteLineAsync("538 5.7.11 Encryption required"); break; }
                        authenticated = await Authenticate(argument, reader, writer);
                        await writer.WriteLineAsync(authenticated ? "235 2.7.0 Authentication successful" : "535 5.7.8 Authentication credentials invalid");
                        break;
                    case "MAIL":
                        if (!authenticated) { await writer.WriteLineAsync("530 5.7.0 Authentication required"); break; }
                        from = Address(argument);
                        to.Clear();
                        await writer.WriteLineAsync("250 2.1.0 OK");
                        break;
                    case "RCPT":
                        if (from == null) { await writer.WriteLineAsync("503 5.5.1 MAIL first"); break; }
                        to.Add(Address(argument));
                        await writer.WriteLineAsync("250 2.1.5 OK");
                        break;
                    case "DATA":
                        if (to.Count == 0) { await writer.WriteLineAsync("503 5.5.1 RCPT first"); break; }
                        await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                        var message = new StringBuilder();
                        while (await reader.ReadLineAsync() is { } data && data != ".")
                            message.Append(data.StartsWith("..") ? data[1..] : data).Append("\r\n");
                        var file = Path.Combine(_mailFolder, $"{DateTime.UtcNow:yyyyMMdd-HHmmssfff}-{Guid.NewGuid():N}.eml");
                        await File.WriteAllTextAsync(file, message.ToString());
                        Console.WriteLine($"[SMTP] message from {from} to {string.Join(", ", to)} saved as {file}");
                        from = null;
                        to.Clear();
                        await writer.WriteLineAsync("250 2.0.0 OK queued");
                        break;
                    case "RSET":
                        from = null;
                        to.Clear();
                        await writer.WriteLineAsync("250 2.0.0 OK");
                        break;
                    case "NOOP":
                        await writer.WriteLineAsync("250 2.0.0 OK");
                        break;
                    case "QUIT":
                        await writer.WriteLineAsync("221 2.0.0 Bye");
                        return;
                    default:
                        await writer.WriteLineAsync("502 5.5.2 Command not recognized");
                        break;
                }
            }
        }
        catch (Exception ex) when (ex is IOException or System.Security.Authentication.AuthenticationException)
        {
            // the client went away
        }
    }

    private async Task<bool> Authenticate(string argument, StreamReader reader, StreamWriter writer)
    {
        var parts = argument.Split(' ', 2);
        var mechanism = parts[0].ToUpperInvariant();
        string? initial = parts.Length > 1 ? parts[1] : null;
        if (mechanism == "PLAIN")
        {
            if (initial == null) { await writer.WriteLineAsync("334 "); initial = await reader.ReadLineAsync(); }
            var fields = Decode(initial).Split('\0');
            return fields.Length == 3 && fields[1] == _userName && fields[2] == _password;
        }
        if (mechanism == "LOGIN")
        {
            if (initial == null) { await writer.WriteLineAsync("334 VXNlcm5hbWU6"); initial = await reader.ReadLineAsync(); }
            var user = Decode(initial);
            await writer.WriteLineAsync("334 UGFzc3dvcmQ6");
            var password = Decode(await reader.ReadLineAsync());
            return user == _userName && password == _password;
        }
        return false;
    }

    private static string Decode(string? base64)
    {
        try { return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? "")); }
        catch (FormatException) { return ""; }
    }

    // "FROM:<a@b.c> SIZE=12" → "a@b.c"
    private static string Address(string argument)
    {
        var start = argument.IndexOf('<');
        var end = argument.IndexOf('>', start + 1);
        return start >= 0 && end > start ? argument[(start + 1)..end] : argument[(argument.IndexOf(':') + 1)..].Trim();
    }
}
