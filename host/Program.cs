/*
 * Starts the ABP module system from the host module, then blocks the main thread until Ctrl+C or
 * SIGTERM arrives. Both handlers cancel the default termination and only release the wait, so
 * leaving the using block disposes the bootstrapper and shuts the modules down.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Abp;

namespace WeOnlineApp.Host
{
    public static class Program
    {
        public static void Main()
        {
            using (var bootstrapper = AbpBootstrapper.Create<WeOnlineAppHostModule>())
            {
                bootstrapper.Initialize();
                Console.WriteLine("WeOnlineApp back end started; Ctrl+C or SIGTERM stops it.");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
                {
                    stop.Wait();
                }
                Console.WriteLine("WeOnlineApp back end stopping.");
            }
        }
    }
}
