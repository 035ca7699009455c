/*
 * Extracts the first lowercase GUID-shaped match in a link; uppercase GUIDs or no match make
 * Guid.Parse throw FormatException.
 */
using System;
using System.Text.RegularExpressions;

namespace Clients.ObneDex.Helpers
{
    public static class BonusLinkHelper
    {
        public const string HostPremium = "premium.obmeno.ru";
        public const string GuidPattern = "([a-z0-9]{8}-([a-z0-9]{4}-){3}[a-z0-9]{12})";

        public static Guid GetGuidFromLink(string link) => Guid.Parse(Regex.Match(link, GuidPattern).Value);
    }
}
