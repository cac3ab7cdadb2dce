/*
 * Sits in each HttpClient that WebApiHttpClientManager builds, passing requests to the inner
 * handler and turning a 403 Forbidden response into UnauthorizedAccessException; every other
 * response, 401 included, comes back unchanged.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace GarbeRex.Utilities
{
    public class RefreshTokenHttpDelegationHandler : DelegatingHandler
    {
        public RefreshTokenHttpDelegationHandler(HttpMessageHandler innerHandler)
        : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                HttpResponseMessage httpResponseMessage = await base.SendAsync(request, cancellationToken);
                if (httpResponseMessage.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException();
                }

                return httpResponseMessage;
            }
            catch (Exception ex)
            {
                // Exceptions from the inner handler and the one raised above all propagate to the
                // HttpClient call.
                throw ex;
            }
        }
    }
}
