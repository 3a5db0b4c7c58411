/*
 * Error page model; it shows the request id only when one is set.
 */
using System;

namespace Sample.Models
{
    public class ErrorViewModel
    {
        public string RequestId { get; set; }

        public bool ShowRequestId => !String.IsNullOrEmpty(RequestId);
    }
}
