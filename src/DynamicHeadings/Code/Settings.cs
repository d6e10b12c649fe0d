/*
 * Reads maximumLength and cacheExpiry from the dynamicHeadings section once, when the type
 * initializes. It starts from 100 characters and 120 minutes and replaces either value when its
 * attribute is non-empty. The handler uses the length to cut heading text and the expiry as
 * absolute cache minutes. A non-numeric value makes Int32.Parse throw during initialization.
 */
using System;
using System.Configuration;
using RenmeRen.DynamicHeadings.Configuration;

namespace RenmeRen.DynamicHeadings.Configuration
{
    static internal class Settings
    {
        private static int _maximumLength;
        private static int _cacheExpiry;

        static Settings()
        {

            _maximumLength = 100;
            _cacheExpiry = 120;

            DynamicHeadingsConfig configSection = (DynamicHeadingsConfig)ConfigurationManager.GetSection("dynamicHeadings");
            string maximumLengthSetting = configSection.MaximumLength;
            if (maximumLengthSetting != string.Empty)
            {
                _maximumLength = Int32.Parse(maximumLengthSetting);
            }

            string cacheExpirySetting = configSection.CacheExpiry;
            if (cacheExpirySetting != string.Empty)
            {
                _cacheExpiry = Int32.Parse(cacheExpirySetting);
            }
        }

        public static int MaximumLength
        {
            get { return _maximumLength; }
        }
        public static int CacheExpiry
        {
            get { return _cacheExpiry; }
        }
    }
}
