// Stand-in for the NativeShare plug-in: prints what would be shared.
using System;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        Console.WriteLine("[share] " + body + (string.IsNullOrEmpty(filePath) ? "" : " | file: " + filePath) + (string.IsNullOrEmpty(url) ? "" : " | url: " + url));
    }
}
