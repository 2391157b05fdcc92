// Stand-in for the phone: plays Android's part. It creates the app's own MainApplication and
// MainActivity, prints the page the app shows, and keeps the main thread running until Ctrl+C
// (or stops at once with --once). Usage: dotnet run --project stubs/Phone -- [--server URL] [--once]
using Android;
using Android.Runtime;
using ValviRel.Mobile;
using ValviRel.Mobile.Helpers;

var server = args.SkipWhile(a => a != "--server").Skip(1).FirstOrDefault();
if (server != null)
    WebHelper.BaseAddress = server;

new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
AndroidHost.Launch(new MainActivity());
await AndroidHost.WaitForIdleAsync();
Console.Write(AndroidHost.Describe());

if (!args.Contains("--once"))
{
    var stop = new TaskCompletionSource();
    Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.TrySetResult(); };
    await stop.Task;
}
AndroidHost.Stop();
