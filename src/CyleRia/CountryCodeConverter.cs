/*
 * Turns a region code such as "GB" into the region's display name. If that lookup throws, it falls
 * back to a culture's English name, so "en" gives "English". It returns an empty string when both
 * lookups throw.
 */
using System;
using Utilizr.Logging;
using System.Timers;
using Utilizr;

namespace CyleRia
{
    public static class CountryCodeConverter
    {
        public static string CodeToCountry(string code)
        {
            try
            {
                var ri = new System.Globalization.RegionInfo(code);
                return ri.DisplayName;
            }
            catch (Exception)
            {
                try
                {
                    var ci = new System.Globalization.CultureInfo(code);
                    return ci.EnglishName;
                }
                catch (Exception)
                { }
            }

            return string.Empty;
        }
    }
}
