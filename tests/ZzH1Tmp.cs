using System.Threading;
using EvleTra;
using OKConstants;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ZzH1Tmp
{
    readonly ITestOutputHelper o;
    public ZzH1Tmp(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Dbg()
    {
        Engine.Reset();
        UnityThreadHelper.EnsureHelper();
        var hub = NotificationCenter.Instance;
        var f = typeof(NotificationCenter).GetField("mainThreadId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        o.WriteLine("test " + Thread.CurrentThread.ManagedThreadId + " hubmain " + f.GetValue(hub));
        int socket = 0;
        var t = new Thread(() => { socket = Thread.CurrentThread.ManagedThreadId; });
        t.Start(); t.Join();
        o.WriteLine("socket " + socket);
    }
}
