// Stands in for the in-app browser plugin: opening a page prints its address.
using System;

public static class InAppBrowser
{
    public static void OpenURL(string url)
    {
        Console.WriteLine("in-app browser: {0}", url);
    }
}
