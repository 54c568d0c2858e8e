/*
 * Reads the app's settings from the "configuration" node of a JSON document into public fields.
 * Config.Init fills the name, version, encryption flag, raw power data, two keys and the Android
 * bundle list from named nodes, then creates empty lookup dictionaries. ParsePowerData and
 * ParseBundleSizes run afterwards to turn the raw power string and bundle array into those
 * dictionaries. Each one drops its raw source when done, so neither can be repeated without
 * another Init.
 */
using System;
using System.Collections.Generic;
using I2.Loc.SimpleJSON;

public class ApplicationConfiguration
{
    public ApplicationConfiguration.Config configuration;

    public ApplicationConfiguration()
    {

    }

    /// <summary>
    /// Replaces any previous Config; the nested node is looked up by the "configuration" key.
    /// </summary>
    public void Init(JSONNode jsonObject)
    {
        configuration = new ApplicationConfiguration.Config();
        configuration.Init(jsonObject["configuration"]);
    }

    public class Config : JSONNodeParser
    {
        private const string NAME_NODE_NAME = "name";
        private const string VERSION_NODE_NAME = "version";
        private const string GAME_SERVER_URL_NODE_NAME = "gameserverURL";
        private const string LEGOID_SERVER_URL_NODE_NAME = "legoidserverURL";
        private const string ASSET_BUNLDE_VERSION_NODE_NAME = "bundleversion";
        private const string DISPLAYED_NEWS_ITEM_NODE_NAME = "displayedNewsItem";
        private const string DISPLAYED_NEWS_ITEM_MIN_SPEC_NODE_NAME = "displayedNewsItemMinSpec";
        private const string DISPLAYED_VIDEO_ITEM_NODE_NAME = "displayedVideoItems";
        private const string DISPLAYED_VIDEO_ITEM_MIN_SPEC_NODE_NAME = "displayedVideoItemsMinSpec";
        private const string ENCRYPTED_NODE_NAME = "encrypted";
        private const string POWER_DATA_NODE_NAME = "gamedata";
        private const string FLURRY_IOS_DATA_NODE_NAME = "configdata1";
        private const string FLURRY_ANDROID_DATA_NODE_NAME = "configdata2";
        private const string CRITTERCISM_IOS_DATA_NODE_NAME = "configdata3";
        private const string CRITTERCISM_ANDROID_DATA_NODE_NAME = "configdata4";
        private const string USE_REVISION_NUMBER_NODE_NAME = "configdata4";
        private const string ANDROID_NAME = "Android";
        private const string IOS_NAME = "iOS";

        /// <summary>
        /// Defaults kept unless Init's parsing overwrites them.
        /// </summary>
        public string m_Name = "LegoNexoKnights";
        public string m_Version = "1.0.0";
        public string m_PowerData = string.Empty;
        public string m_FlurryApiKeyiOS = string.Empty;
        public string m_FlurryApiKeyAndroid = string.Empty;

        public bool m_Encrypted;
        public Dictionary<EPower, DateTime> m_ReleaseDateByPower;

        public JSONArray m_BundleData;
        public Dictionary<string, string> m_BundleDownloadSizes;

        public bool m_UseRevisionNumber;

        public Config()
        {

        }

        public void Init(JSONNode jsonObject)
        {
            ParseStringNodeValue(jsonObject, NAME_NODE_NAME, ref m_Name);
            ParseStringNodeValue(jsonObject, VERSION_NODE_NAME, ref m_Version);
            ParseBoolNodeValue(jsonObject, ENCRYPTED_NODE_NAME, ref m_Encrypted);
            ParseStringNodeValue(jsonObject, POWER_DATA_NODE_NAME, ref m_PowerData);
            ParseStringNodeValue(jsonObject, FLURRY_IOS_DATA_NODE_NAME, ref m_FlurryApiKeyiOS);
            ParseStringNodeValue(jsonObject, FLURRY_ANDROID_DATA_NODE_NAME, ref m_FlurryApiKeyAndroid);

            // Bundle size records are read from the node named Android; ParseBundleSizes later
            // turns them into m_BundleDownloadSizes.
            ParseJSonArrayNodes(jsonObject, ANDROID_NAME, ref m_BundleData);

            // Created empty here and filled only by the Parse methods, so those must run after
            // Init.
            m_ReleaseDateByPower = new Dictionary<EPower, DateTime>();
            m_BundleDownloadSizes = new Dictionary<string, string>();

            ParseBoolNodeValue(jsonObject, USE_REVISION_NUMBER_NODE_NAME, ref m_UseRevisionNumber);                
        }

        internal void ParsePowerData()
        {
            // Expected shape is comma-separated "power~fileTime" pairs, e.g. "2~100" maps power 2
            // to DateTime.FromFileTimeUtc(100). Non-numeric parts throw from int.Parse or
            // long.Parse, and an entry without "~" throws an index error.
            string[] data = m_PowerData.Split(new char[] { ',' });

            for (int i = 0; i < data.Length; i++)
            {
                string[] splittedData = data[i].Split('~');

                EPower power = (EPower)int.Parse(splittedData[0]);

                DateTime releaseDate;

                // A power seen earlier keeps its first date; later duplicates are skipped.
                if (m_ReleaseDateByPower.TryGetValue(power, out releaseDate))
                {
                    continue;
                }

                m_ReleaseDateByPower.Add(power, DateTime.FromFileTimeUtc(long.Parse(splittedData[1])));
            }

            // Released after parsing; Init must run again before this method can be called again.
            m_PowerData = null;
        }

        internal void ParseBundleSizes()
        {
            foreach (JSONNode bundleSizesRecord in m_BundleData)
            {
                // Each record is "name:size"; only the first two colon-separated parts are used, a
                // record without a colon throws, and a repeated name throws from Dictionary.Add.
                string[] splittedBundleSizes = bundleSizesRecord.Value.Split(":".ToCharArray());
                string name = splittedBundleSizes[0];
                string size = splittedBundleSizes[1];

                m_BundleDownloadSizes.Add(name, size);
            }

            m_BundleData = null;
        }
    }
}
