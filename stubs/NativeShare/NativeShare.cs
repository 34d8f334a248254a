// Stand-in for the NativeShare plug-in (the device's share sheet): it prints what it is given.
using System;

public class NativeShare
{
    public void Share(string body, string filePath, string url, string subject)
    {
        Console.WriteLine("Compartir: " + subject + " | " + body + " | " + url);
    }
}
