/*
 * Keeps disposable subscriptions handed in through add, and disposes all of them in DisconnectAll
 * before emptying the list.
 */
using System;
using System.Collections.Generic;

public class ConnectionCollector
{
    List<IDisposable> connections = new List<IDisposable>();

    // Keeps a subscription until DisconnectAll.
    public IDisposable add
    {
        set { connections.Add(value); }
    }

    public void DisconnectAll()
    {
        foreach (var c in connections)
            c.Dispose();
        connections.Clear();
    }
}
