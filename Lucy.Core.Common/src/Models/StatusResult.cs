/*
 * Describes one transmitter status report: the status, product codes, an optional battery flag,
 * whether a product exists, and when the status was last received and last changed.
 */
using System;

namespace Lucy.Core.Common.Models
{
    public class StatusResult
    {
        public TransmitterStatus Status { get; set; }

        public string TransmitterProductCode { get; set; }

        public string GatewayProductCode { get; set; }

        public bool? IsBatteryFlat { get; set; }

        public bool HasProduct { get; set; }

        public DateTime? StatusLastReceivedDateTime { get; set; }

        public DateTime? StatusChangedDateTime { get; set; }
    }
}
