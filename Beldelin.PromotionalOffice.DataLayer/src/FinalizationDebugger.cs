/*
 * Records the creation time, thread and stack in an InvokedFinalizerException and writes that
 * record to trace output only if the object is finalized rather than disposed.
 */
using System;
using System.Diagnostics;

namespace Beldelin.PromotionalOffice.DataLayer
{
    public sealed class FinalizationDebugger : IDisposable
    {
        private InvokedFinalizerException _exc;
        private object _obj;

        public FinalizationDebugger(object obj)
        {
            _exc = new InvokedFinalizerException();
            _obj = obj;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        ~FinalizationDebugger()
        {
            Trace.WriteLine(_exc.ToString());
        }
    }
}
