// Stand-in for the Amplitude analytics service, which can't be had here: it sends nothing and
// prints each event with its properties.
using System;
using System.Collections.Generic;
using System.Linq;

public class Amplitude
{
    public static readonly Amplitude Instance = new Amplitude();

    public void init(string apiKey) => Console.WriteLine("analytics started");

    public void logEvent(string eventType, Dictionary<string, object> eventProperties)
    {
        Console.WriteLine("analytics " + eventType + ": " + string.Join(", ", eventProperties.Select(p => p.Key + " " + p.Value)));
    }
}
