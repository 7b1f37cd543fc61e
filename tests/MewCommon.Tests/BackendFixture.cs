/*
 * Binds port 0 so the OS picks a free loopback port, then releases it and runs the stub's entry
 * point on a background thread, which does not keep the test process alive; the constructor
 * returns only once listing apps succeeds.
 */
using MewCommon.Entity;
using MewCommon.Restful;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;

namespace MewCommon.Tests
{
    /// <summary>
    /// Starts the stand-in back end (stubs/BackendStub) in this process on a free loopback port and
    /// points Service.BaseUrl at it.
    /// </summary>
    public class BackendFixture
    {
        public BackendFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Service.BaseUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();

            var main = Assembly.Load("BackendStub").EntryPoint;
            new Thread(() => main.Invoke(null, new object[] { new[] { "--urls", Service.BaseUrl } })) { IsBackground = true }.Start();
            // Up to 100 failed tries, 100 ms apart, are retried; the next failure escapes and
            // fails the fixture.
            for (int i = 0; ; i++)
            {
                try
                {
                    AppService.GetAll().Wait();
                    return;
                }
                catch when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
