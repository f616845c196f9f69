/*
 * Keeps help-page samples in a case-insensitive dictionary stored in the configuration's
 * Properties under one key and created on first use, so SetSampleForMediaType and the help
 * controller share it.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Web.Http;

namespace AlsaTia.Areas.HelpPage
{
    public static class HelpPageConfigurationExtensions
    {
        public static void SetSampleForMediaType(this HttpConfiguration config, object sample, MediaTypeHeaderValue mediaType)
        {
            // A second sample for the same media type name, in any case, replaces the first.
            config.GetSamples()[mediaType.MediaType] = sample;
        }

        /// <summary>
        /// The samples set for each media type, keyed by the media type's name.
        /// </summary>
        public static ConcurrentDictionary<string, object> GetSamples(this HttpConfiguration config)
        {
            return (ConcurrentDictionary<string, object>)config.Properties.GetOrAdd("HelpPageSamples",
                k => new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase));
        }
    }
}
