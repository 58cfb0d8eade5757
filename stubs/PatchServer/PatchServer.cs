// Stand-in for the game's patch server (serves ServerVersion.txt and the patch zips from this machine).
using System.IO.Compression;
using System.Net;

/// <summary>
/// Serves, like the GitHub-hosted patch server the game uses:
///   GET /WJMAX_PatchServer/raw/server/ServerVersion.txt    -> &lt;root&gt;/ServerVersion.txt
///   GET /WJMAX_PatchServer/archive/refs/heads/{name}.zip  -> zip of &lt;root&gt;/patches/{name}/ made on the fly,
///       with the top folder "WJMAX_PatchServer-{name}/" as first entry and each folder's entry before its files.
/// Anything else is 404.
/// </summary>
public sealed class PatchServer : IDisposable
{
    private const string VersionPath = "/WJMAX_PatchServer/raw/server/ServerVersion.txt";
    private const string ZipPrefix = "/WJMAX_PatchServer/archive/refs/heads/";

    private readonly HttpListener listener = new HttpListener();
    private readonly string root;

    /// <summary>The www folder beside this project (found by walking up from the build output).</summary>
    public static string DefaultRoot
    {
        get
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                foreach (var candidate in new[] { Path.Combine(dir.FullName, "www"), Path.Combine(dir.FullName, "stubs", "PatchServer", "www") })
                {
                    if (File.Exists(Path.Combine(candidate, "ServerVersion.txt")))
                        return candidate;
                }
            }
            throw new DirectoryNotFoundException("www/ServerVersion.txt not found above " + AppContext.BaseDirectory);
        }
    }

    public string Url { get; }

    public PatchServer(string root, int port)
    {
        this.root = Path.GetFullPath(root);
        Url = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; } // listener stopped
            _ = Task.Run(() => Handle(context));
        }
    }

    private void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
        byte[] body = null;
        string type = null;
        try
        {
            if (request.HttpMethod == "GET" && path == VersionPath)
            {
                var file = Path.Combine(root, "ServerVersion.txt");
                if (File.Exists(file)) { body = File.ReadAllBytes(file); type = "text/plain; charset=utf-8"; }
            }
            else if (request.HttpMethod == "GET" && path.StartsWith(ZipPrefix) && path.EndsWith(".zip"))
            {
                string name = path.Substring(ZipPrefix.Length, path.Length - ZipPrefix.Length - 4);
                string folder = Path.Combine(root, "patches", name);
                if (name.Length > 0 && !name.Contains('/') && !name.Contains('\\') && !name.Contains("..") && Directory.Exists(folder))
                {
                    body = BuildZip(folder, "WJMAX_PatchServer-" + name + "/");
                    type = "application/zip";
                }
            }

            response.StatusCode = body == null ? 404 : 200;
            body ??= System.Text.Encoding.UTF8.GetBytes("404: Not Found");
            response.ContentType = type ?? "text/plain; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
        catch (Exception e)
        {
            Console.WriteLine($"error on {path}: {e.Message}");
        }
        finally
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {request.HttpMethod} {path} -> {response.StatusCode} ({body?.Length ?? 0} bytes)");
            try { response.Close(); } catch (Exception) { }
        }
    }

    /// <summary>Zip of a folder, every folder's directory entry written before its files ('/' separators).</summary>
    public static byte[] BuildZip(string folder, string top)
    {
        using var memory = new MemoryStream();
        using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
            AddFolder(zip, folder, top);
        return memory.ToArray();
    }

    private static void AddFolder(ZipArchive zip, string folder, string entryName)
    {
        zip.CreateEntry(entryName);
        foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
            zip.CreateEntryFromFile(file, entryName + Path.GetFileName(file), CompressionLevel.Optimal);
        foreach (var sub in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
            AddFolder(zip, sub, entryName + Path.GetFileName(sub) + "/");
    }

    public void Dispose()
    {
        try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8750;
        string root = args.Length > 1 ? Path.GetFullPath(args[1]) : DefaultRoot;
        using var server = new PatchServer(root, port);
        Console.WriteLine($"Patch server on {server.Url} serving {root}");
        Thread.Sleep(Timeout.Infinite);
    }
}
