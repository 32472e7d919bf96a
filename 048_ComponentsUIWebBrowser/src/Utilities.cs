/*
 * Builds XML command strings and sends them over comms. Browser actions (refresh, navigation,
 * scale, size, login, thumbnail) go to "htmlhost:command", while host launch, shutdown and
 * reassign requests go to "filewatcher:command". A static flag records whether a stand-alone host
 * was launched, and that flag gates reassignment. Launch messages carry a product/version string
 * built from settings.
 */
using System;
using System.Security;
using System.Text.RegularExpressions;
using FrameWork.Communication3.CLR;
using FrameWork.Versions.CLR;
using System.Xml;

namespace Components.UI.WebBrowser
{
    public static class Utilities
    {
        /// <summary>
        /// Set by LaunchStandAloneHost and cleared by ShutdownStandAloneHost or
        /// ReassignStandAloneHost, so only the first reassign after a launch is sent.
        /// </summary>
        private static bool m_standalone_running = false;

        /// <summary>
        /// Composite format string whose {0} takes a buffer index.
        /// </summary>
        public static readonly string PreviewImageDestination = "webbrowser|preview|bfr:{0}";
        /// <summary>
        /// Returns an empty string unless both the verbose name and the version are set. For
        /// example, "Foo Bar" with "Version 2-1 3" becomes "FooBar" and "2.13", giving
        /// "FooBar/2.13".
        /// </summary>
        public static string GetProductAndVersion()
        {
            string product = Access.Setting( "/product/verbose_name" );
            string version = Access.Setting("/product/version_id");

            string productAndVersion = "";

            if (!string.IsNullOrEmpty(product) && !string.IsNullOrEmpty(version))
            {
                product = product.Replace(" ", "");

                string productname = Access.Setting("/product/name");
                if (!String.IsNullOrEmpty(productname) && productname.Equals("vPCR_SW", StringComparison.OrdinalIgnoreCase))
                {
                    // For that one product name setting, the verbose name is cut at its first
                    // digit, e.g. "Name5000" becomes "Name"; a name without digits is unchanged.
                    int verbosIndex = product.IndexOfAny("0123456789".ToCharArray());
                    if (verbosIndex != -1)
                    {
                        product = product.Substring(0, verbosIndex);
                    }
                }

                version = version.Replace("-", ".").Replace(" ", "").Replace("version", "", StringComparison.OrdinalIgnoreCase);
                productAndVersion = product + "/" + version;
            }

            return productAndVersion;
        }

        public static bool IsValidUrl( string url )
        {
            return (Regex.IsMatch(url, "^(?:http|file|https)://.+"));
        }


        ///<summary> Refreshes the page </summary>
        public static void RefreshPage(int bufferIndex, bool useCache)
        {
            SendToHost(String.Format("<browser action=\"refresh\" id=\"{0}\" use_cache=\"{1}\" />", bufferIndex, useCache ? 1 : 0));
        }

        ///<summary> Requests that the browser goes forward a page </summary>
        public static void GoForward(int bufferIndex)
        {
            SendToHost(String.Format("<browser action=\"go_forward\" id=\"{0}\" />", bufferIndex));
        }

        ///<summary> Requests that the browser goes back a page </summary>
        public static void GoBack(int bufferIndex)
        {
            SendToHost(String.Format("<browser action=\"go_back\" id=\"{0}\" />", bufferIndex));
        }

        public static void SetScale(int bufferIndex, int level )
        {
            SendToHost(String.Format("<browser action=\"scale\" id=\"{0}\" level=\"{1}\" />", bufferIndex, level));
        }

        public static void SetViewSize(int bufferIndex, int width, int height, bool portrait)
        {
            SendToHost(String.Format("<browser action=\"size\" id=\"{0}\" width=\"{1}\" height=\"{2}\" portrait=\"{3}\" />", bufferIndex, width, height, portrait ? 1 : 0));
        }

        public static void SendCredentials(int bufferIndex, string name, string pass, bool was_canceled=false)
        {
            // EncodeName rewrites characters not allowed in XML names as _xHHHH_ sequences, so the
            // host receives both values in that encoded form.
            string escapedName = XmlConvert.EncodeName(name);
            string escapedPass = XmlConvert.EncodeName(pass);

            if (!was_canceled)
            {
                SendToHost(string.Format("<browser action=\"login\" id=\"{0}\" name=\"{1}\" pass=\"{2}\" />", bufferIndex, escapedName, escapedPass));
            }
            else
            {
                // A cancelled prompt still sends a login command, identified only by the id with
                // no name or pass attributes.
                SendToHost(string.Format("<browser action=\"login\" id=\"{0}\" />", bufferIndex));
            }
        }


        ///<summary> Makes the buffer regenerate the current thumbnail for itself </summary>
        public static void RequestUpdatedIcon(int bufferIndex)
        {
            SendToHost(String.Format("<generate_thumbnail id=\"{0}\" />", bufferIndex));
        }


        ///<summary> Payload string to send over comms to the html host </summary>
        public static void SendToHost(string payload)
        {
            // Every browser command funnels through here to the "htmlhost:command" destination.
            new Xml(payload).Send("htmlhost:command");
        }

        public static void LaunchStandAloneHost(string destination, string url = null, int width = 0, int height = 0, bool isPortrait = false, int scale = 100)
        {
            string message;

            var productVersion = GetProductAndVersion();
            
            if (string.IsNullOrEmpty(url))
            {
                // Without a URL, width, height, portrait and scale are left out of the message
                // entirely.
                message = $"<launch_html_host destination=\"{destination}\" product=\"{productVersion}\" />";
            }
            else
            {
                // The URL is escaped with SecurityElement.Escape so quotes and ampersands cannot
                // break the attribute.
                message = $"<launch_html_host destination=\"{destination}\" url=\"{SecurityElement.Escape(url)}\" width=\"{width}\" height=\"{height}\" is_portrait=\"{(isPortrait ? 1 : 0)}\" scale=\"{scale}\" product=\"{productVersion}\" />";
            }

            new Xml(message).Send("filewatcher:command");
            m_standalone_running = true;
        }

        public static void ShutdownStandAloneHost()
        {
            // Shutdown is expressed as a launch_html_host element with no attributes.
            new Xml("<launch_html_host />").Send("filewatcher:command");
            m_standalone_running = false;
        }

        public static void ReassignStandAloneHost(int bufferIndex)
        {
            if (!m_standalone_running)
            {
                return;
            }

            new Xml($"<reassign_html_host index=\"{bufferIndex}\" />").Send("filewatcher:command");
            m_standalone_running = false;
        }

        /// <summary>
        /// Nothing is sent for a null or empty URL; note that scale defaults to 0 here, unlike the
        /// stand-alone launch, which defaults to 100.
        /// </summary>
        public static void LaunchHtmlHost(string url, int index, int width = 0, int height = 0, bool isPortrait = false, int scale = 0)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            var productVersion = GetProductAndVersion();
            new Xml($"<launch_html_host_to_output url=\"{SecurityElement.Escape(url)}\" index=\"{index}\" width=\"{width}\" height=\"{height}\" is_portrait=\"{(isPortrait ? 1 : 0)}\" scale=\"{scale}\" product=\"{productVersion}\"/>").Send("filewatcher:command");
        }

        public static void ShutdownHtmlHost(int index) => new Xml($"<shutdown_html_host index=\"{index}\" />").Send("filewatcher:command");
    }
}
