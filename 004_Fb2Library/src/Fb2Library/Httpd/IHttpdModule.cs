/*
 * Contract for a server module that can be started and stopped and raises an event when its
 * started state changes.
 */
using System;

namespace Fb2Library.Httpd
{
    public interface IHttpdModule
    {
        bool IsStarted { get; }

        event EventHandler IsStartedChanged;

        void Start();

        void Stop();
    }
}
