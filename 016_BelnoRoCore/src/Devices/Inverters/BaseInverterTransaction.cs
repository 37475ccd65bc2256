/*
 * Base for inverter transactions: it fixes an ID at construction, keeps the last response in an
 * AtomicObject wrapper, and exposes retry and logging flags that subclasses may change, with
 * MustRetry starting true and AllowedToLog false.
 */
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Communication;

namespace BelnoRo.Core.Devices.Inverters
{
    public abstract class BaseInverterTransaction : ITransaction
    {
        private readonly AtomicObject<object> _lastResponse = new AtomicObject<object>();

        public bool MustRetry { get; protected set; } = true;

        protected BaseInverterTransaction(int id)
        {
            ID = id;
        }

        public int ID { get; }
        public object LastResponse {
            get { return _lastResponse.Value; }
            protected set { _lastResponse.Set(value); }
        }
        public bool AllowedToLog { get; protected set; } = false;
        public abstract string StatsString { get; }
        public abstract string LastResponseStatsString { get; }
    }
}
