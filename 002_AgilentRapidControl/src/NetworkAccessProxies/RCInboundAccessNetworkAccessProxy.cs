/*
 * Two immutable data holders. The first is a request naming a target URI and an optional resource,
 * where a missing name becomes an empty string. The second is event data carrying the inbound
 * access response that has been closed.
 */
using System;

namespace Agilent.RapidControl.NetworkAccessProxies
{
    public class RCInboundAccessRequest
    {
        public RCInboundAccessRequest(Uri targetUrl, string optionalResourceName = null)
        {
            TargetUrl = targetUrl;
            ResourceName = optionalResourceName ?? string.Empty;
        }

        public string ResourceName { get; }
        public Uri TargetUrl { get; }
    }


    public class InboundAccessWasClosedEventArgs : EventArgs
    {
        public InboundAccessWasClosedEventArgs(IRCInboundAccessResponse invalidatedInboundAccessResponse)
        {
            InvalidatedInboundAccess = invalidatedInboundAccessResponse;
        }

        public IRCInboundAccessResponse InvalidatedInboundAccess { get; }
    }
}
