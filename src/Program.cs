/*
 * Installs an add-in by stopping if a process named Revit is running, then downloading a zip into
 * memory and extracting it into the per-user Addins folder for 2027. Every exit goes through
 * Pause, whose return value becomes the exit code: 0 on success, 1 otherwise.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;

const string DownloadUrl = "https://downloads.vendor.example/revit/addin-install.zip";

Console.WriteLine("Blueprints AI - Revit Add-in Setup");
Console.WriteLine();

// ReadKey throws InvalidOperationException when input is redirected; swallowing it still returns
// the exit code.
int Pause(int exitCode)
{
    Console.WriteLine();
    Console.Write("Press any key to close...");
    try { Console.ReadKey(true); }
    catch (InvalidOperationException) { }
    return exitCode;
}

try
{
    if (Process.GetProcessesByName("Revit").Length > 0)
    {
        Console.WriteLine("Revit is running. Close all Revit windows, then run this setup again.");
        return Pause(1);
    }

    string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    string addinsDir = Path.Combine(appData, "Autodesk", "Revit", "Addins", "2027");
    // CreateDirectory succeeds if the folder already exists, so reruns are fine.
    Directory.CreateDirectory(addinsDir);

    Console.WriteLine("Downloading the latest add-in...");
    using HttpClient http = new() { Timeout = TimeSpan.FromSeconds(120) };
    // A set ADDIN_DOWNLOAD_URL overrides the built-in address; GetResult blocks until the whole
    // archive is in memory.
    byte[] zipBytes = http.GetByteArrayAsync(Environment.GetEnvironmentVariable("ADDIN_DOWNLOAD_URL") ?? DownloadUrl).GetAwaiter().GetResult();

    using ZipArchive archive = new(new MemoryStream(zipBytes));
    // overwrite: true - a re-run lays the updated files over the installed ones.
    archive.ExtractToDirectory(addinsDir, overwriteFiles: true);

    Console.WriteLine("Installed to " + addinsDir);
    Console.WriteLine();
    Console.WriteLine("Done. Start Revit 2027, choose \"Always Load\" when prompted,");
    Console.WriteLine("then click Connect on the Blueprints AI tab to pair with your account.");
    return Pause(0);
}
catch (HttpRequestException ex)
{
    Console.WriteLine("Download failed: " + ex.Message);
    Console.WriteLine("Check your internet connection and try again.");
    return Pause(1);
}
catch (Exception ex)
{
    Console.WriteLine("Install failed: " + ex.Message);
    return Pause(1);
}
