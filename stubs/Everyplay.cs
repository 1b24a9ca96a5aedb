// Stand-in for the Everyplay replay-recording plug-in: prints what it would record, records nothing.
using System;

public static class Everyplay
{
    public static void StartRecording() { Console.WriteLine("Everyplay: recording started"); }
    public static void StopRecording() { Console.WriteLine("Everyplay: recording stopped"); }
    public static void SetMetadata(string key, object value) { Console.WriteLine("Everyplay: " + key + " = " + value); }
}
