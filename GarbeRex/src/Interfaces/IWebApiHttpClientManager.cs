/*
 * Contract for producing HttpClient instances configured from an ApiRequiredInfo, with or without
 * authorization.
 */
using GarbeRex.Models;
using System.Net.Http;

namespace GarbeRex.Interfaces
{
    public interface IWebApiHttpClientManager
    {
        HttpClient DefaultClient(ApiRequiredInfo info);

        HttpClient AuthorizedClient(ApiRequiredInfo info);
    }
}
