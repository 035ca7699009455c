/*
 * Operations of the premium service client, each returning the RestSharp response so callers check
 * status and data themselves. Status lookups and history writes each have two overloads, keyed by
 * a client Guid or by a string code.
 */
using System;
using Clients.ObneDex.Base;
using Clients.ObneDex.Models;
using Clients.ObneDex.ResponceContent;
using RestSharp;

namespace Clients.ObneDex.Interfaces
{
    public interface IPremiumClient
    {
        RestResponse<PremiumStatusResponceContent> GetPremiumStatus(Guid clientId);
        RestResponse<PremiumStatusResponceContent> GetPremiumStatus(string code);
        RestResponse<LocationDataResponceContent> GetLocationData(string locationId);
        RestResponse SetHistoryItem(Guid clientId,
            string locationId,
            Guid orderId,
            DateTime payTime,
            Preference[] preferences);
        RestResponse SetHistoryItem(string code,
            string locationId,
            Guid orderId,
            DateTime payTime,
            Preference[] preferences);
    }
}
