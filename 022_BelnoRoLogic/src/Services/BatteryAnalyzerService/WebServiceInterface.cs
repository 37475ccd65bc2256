// Stands in for the generated client of the statistics web service (namespace
// BatteryAnalyzerService). No such server can be reached from here, so every upload fails as it
// does on a machine that is offline; StoreStatistics swallows the failure.
using System;
using System.Net;

namespace BelnoRo.Logic.BatteryAnalyzerService
{
    public class WebServiceInterface : IDisposable
    {
        private bool _disposed;

        public void Send(MeasurementData data)
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(WebServiceInterface));
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            throw new WebException("The statistics service can't be reached", WebExceptionStatus.ConnectFailure);
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }
}
