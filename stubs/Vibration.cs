// Stand-in for the Vibration plugin: there is no device, so it prints what it would do.
public static class Vibration
{
    public static void Vibrate(long milliseconds) => System.Console.WriteLine($"vibrate: {milliseconds} ms");
    public static void Vibrate(long[] pattern, int repeat) => System.Console.WriteLine($"vibrate: pattern {string.Join(" ", pattern)}");
}
