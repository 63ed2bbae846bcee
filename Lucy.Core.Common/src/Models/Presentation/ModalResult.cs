/*
 * Carries a modal's outcome back to the screen that opened it: how it closed, an optional message,
 * the resulting payload, and the payload the modal started from.
 */
using System;

namespace Lucy.Core.Common.Models.Presentation
{
    public class ModalResult
    {
        public ModalResult(ModalCloseType closeType, string message = null, object model = null, object originalPayload = null)
        {
            CloseType = closeType;
            Message = message;
            Payload = model;
            OriginalPayload = originalPayload;
        }

        public ModalCloseType CloseType { get; set; }

        public string Message { get; set; }

        public object Payload { get; set; }

        public object OriginalPayload { get; set; }

        /// <summary>
        /// Left null by the constructor; only a direct assignment sets it.
        /// </summary>
        public Exception Exception { get; set; }
    }
}
