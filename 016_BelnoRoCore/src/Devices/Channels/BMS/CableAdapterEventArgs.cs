/*
 * Wraps a BMS response for event handlers and exposes it as ISBSResponse when it is one; otherwise
 * SbsResponse is null. The implicit bool conversion lets a handler test the args directly for
 * Success.
 */
using System;

namespace BelnoRo.Core.Devices.Channels.BMS
{
    public class CableAdapterEventArgs : EventArgs
    {
        public IBMSResponse Response { get; private set; }
        public ISBSResponse SbsResponse { get; private set; }
        public bool Success => Response.Success;

        public static implicit operator bool(CableAdapterEventArgs args) => args.Success;

        public static CableAdapterEventArgs Create(IBMSResponse response)
        {
            var instance = new CableAdapterEventArgs();
            instance.Response = response;
            instance.SbsResponse = response as ISBSResponse;
            return instance;
        }
    }
}
