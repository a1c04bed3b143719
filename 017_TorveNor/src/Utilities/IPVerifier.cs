/*
 * Decides whether a client address may use the server. Local addresses pass first, then a license
 * check runs, then either the account's own allow list or the system-wide allow and deny lists
 * parsed from settings. Decisions are memoized per account-plus-IP in ACCOUNTIPCACHE and per
 * normalized IP in LOCALIPCACHE. The system lists live in static fields that a check builds lazily
 * and Initialize rebuilds, clearing the account cache. Other helpers tie a session to its stored
 * IP, list this host's IPv4 addresses through a one-minute cache, and pick the address cluster
 * peers should use. IPArrayList keeps masked 32-bit numbers and tests membership by binary search.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using TorveNor.LicensingCore;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities
{
    public class IPVerifier : IInitializable
    {
        private static Log LOG = new Log("Security");

        /// <summary>
        /// Parsed system-wide allow list; null means the setting is empty or not yet parsed, and
        /// either way the check skips it.
        /// </summary>
        public static IPList allowedIP;
        public static IPList deniedIP;

        /// <summary>
        /// Decisions keyed by account ID plus IP, or IP alone; only ProcessIPList and ClearCache
        /// empty it, so list changes reach callers only after one of those runs.
        /// </summary>
        static ConcurrentDictionary<string, bool> ACCOUNTIPCACHE = new ConcurrentDictionary<string, bool>();

        private static Regex ALLOWED_ENTRY = new Regex(@"^[0-9\.\-\|]*$");


        private IPVerifier()
        {
        }

        /// <summary>
        /// Check order: a local address returns true at once, then the license check, then the
        /// cache, then the account's own list if it has entries, and only otherwise the system
        /// allow and deny lists.
        /// </summary>
        internal static bool IPAddressIsAllowed(string ipAddressInQuestion, Account account)
        {
            if (IPIsLocalHost(ipAddressInQuestion))
            {
                return true;
            }

            ILicensePolicy lp = LicensePolicyRegistry.GetLicensePolicy();
            // A Personal-family or expired license throws for every non-local address; local
            // callers have already returned above.
            if ((lp.GetProductFamily() == ProductFamily.Personal || DateUtilities.Now() > lp.GetExpirationDate()))
            {
                LOG.Fatal(ServiceLayer.Constants.STORED_LICENSE_EXCEEDED_PERSONAL_LOG);
                throw new LicensePolicyExceededException(ServiceLayer.Constants.STORED_LICENSE_EXCEEDED_PERSONAL);
            }


            string licenseID;
            if (account != null)
            {
                licenseID = account.AccountID + ipAddressInQuestion;
            }
            else
            {
                licenseID = ipAddressInQuestion;
            }

            if (ACCOUNTIPCACHE.ContainsKey(licenseID))
            {
                return ACCOUNTIPCACHE[licenseID];
            }

            bool result = true;

            // A non-empty account list decides alone; the system allow and deny lists are never
            // consulted for that account.
            if (account != null && account.AllowedIPList != null && account.AllowedIPList.Count > 0)
            {
                LOG.Debug("Specific IP addresses are allowed by this account, so checking the account list to see if this address is permitted.");
                result = account.AllowedIPList.CheckNumber(ipAddressInQuestion);
                ACCOUNTIPCACHE[licenseID] = result;
                return result;
            }

            // Lazy build for when Initialize has not set the list; an empty setting leaves it
            // null.
            if (allowedIP == null && !String.IsNullOrEmpty(ServiceLayer.Settings.GetSettings().AllowedIPAddresses))
            {
                allowedIP = ProcessIPList(ServiceLayer.Settings.GetSettings().AllowedIPAddresses, new IPList());
            }

            if (deniedIP == null && !String.IsNullOrEmpty(ServiceLayer.Settings.GetSettings().DeniedIPAddresses))
            {
                deniedIP = ProcessIPList(ServiceLayer.Settings.GetSettings().DeniedIPAddresses, new IPList());
            }

            // With no allow list, result stays true, so every address is allowed unless the deny
            // list below matches it.
            if (allowedIP != null && allowedIP.Count > 0)
            {
                LOG.Debug("Specific IP addresses are allowed, so checking the system list to see if this address is permitted.");
                result = allowedIP.CheckNumber(ipAddressInQuestion);
            }

            if (deniedIP != null && deniedIP.Count > 0)
            {
                LOG.Debug("Specific IP addresses are denied, so checking the system list to see if this address is permitted.");
                // Deny wins: an address that appears on both lists ends up false.
                result = result && !deniedIP.CheckNumber(ipAddressInQuestion);
            }

            ACCOUNTIPCACHE[licenseID] = result;
            return result;
        }

        /// <summary>
        /// Returns false only when session locking is on and the stored session IP differs from the
        /// given one by exact string comparison; a missing session throws instead.
        /// </summary>
        internal static bool IPAdressIsAllowedForSession(string ipAddressInQuestion, SessionUserContext sessionUserContext)
        {

            if(ModuleSettingsAccessor<PortalSettings>.GetSettings().LockSessionToIPAddress)
            {
                SessionDataStorage sessionData = SessionService.GetInstance().GetSessionData(sessionUserContext.SessionId);
                if(sessionData == null)
                {
                    throw new LoggedException("Session not found.");
                }
                if(sessionData.IpAddress != ipAddressInQuestion)
                {
                    return false;
                }
            }
            

            return true;
        }

        /// <summary>
        /// REloads the processed allow and deny ip address lists.  This should be done when the settings file is changed.
        /// </summary>
        public void Initialize()
        {
            // An empty setting sets the list to null so checks skip it; otherwise a new list is
            // built and then swapped in.
            if (String.IsNullOrEmpty(ServiceLayer.Settings.GetSettings().AllowedIPAddresses))
            {
                allowedIP = null;
            }
            else
            {
                allowedIP = ProcessIPList(ServiceLayer.Settings.GetSettings().AllowedIPAddresses, new IPList());
            }

            if (String.IsNullOrEmpty(ServiceLayer.Settings.GetSettings().DeniedIPAddresses))
            {
                deniedIP = null;
            }
            else
            {
                deniedIP = ProcessIPList(ServiceLayer.Settings.GetSettings().DeniedIPAddresses, new IPList());
            }

            // Needed even though ProcessIPList clears the cache, because when both settings are
            // empty no list gets processed.
            ClearCache();
        }

        /// <summary>
        /// Entries are split on ';'. "a|b" goes to Add(a, b), "a-b" to AddRange(a, b), and anything
        /// else to Add. The target list is cleared first, so it ends up holding only this text's
        /// entries, and null text leaves it empty.
        /// </summary>
        public static IPList ProcessIPList(string listAsText, IPList listToModifiy)
        {
            listToModifiy.Clear();
            ACCOUNTIPCACHE.Clear();

            string[] ipArray = listAsText?.Split(';') ?? new string[0];
            foreach (var cur in ipArray)
            {
                // '|' is tested before '-'. A separator at index 0 does not count, so such an
                // entry falls through to the single Add, and only the first two split parts are
                // used.
                if (cur.IndexOf('|') > 0)
                {
                    string[] decompose = cur.Split('|');
                    listToModifiy.Add(decompose[0], decompose[1]);
                }
                else if (cur.IndexOf('-') > 0)
                {
                    string[] decompose = cur.Split('-');
                    listToModifiy.AddRange(decompose[0], decompose[1]);
                }
                else
                {
                    listToModifiy.Add(cur);
                }
            }
            return listToModifiy;
        }

        /// <summary>
        /// Accepts only digits, dots, hyphens and pipes, so it validates a single entry; a list
        /// joined with ';' fails, as does null or empty text.
        /// </summary>
        internal static bool CheckEntryForValidity(string allowedIP)
        {
            if (String.IsNullOrEmpty(allowedIP)) return false;
            return ALLOWED_ENTRY.IsMatch(allowedIP);
        }

        /// <summary>
        /// Filled once per process with the loopback names and every address DNS reports for this
        /// host; settingsBasedIPs is built from LoginPageAllowedIPs at the same moment and is not
        /// re-read afterwards.
        /// </summary>
        static List<string> addresses = new List<string>();
        static volatile bool addressesBuilt;
        static IPList settingsBasedIPs = new IPList();
        /// <summary>
        /// Per normalized IP results of IPIsLocalHost; no member of this class clears it.
        /// </summary>
        static ConcurrentDictionary<string, bool> LOCALIPCACHE = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Returns true IF either
        ///     1) the machine is pretending to be itself (e.g. localhost, 127.0.0.1, ::1)
        ///     2) the machine is pretending to be another of its public methods (e.g. machinename, external IP, etc...)
        ///     3) other specific IPs are allowed in the Settings.xml Login Page File
        /// 
        /// Otherwise, this returns false.  
        /// Only use this for secureing the login screen for internet facing installations.  This is an internal check (not a policed check) that
        /// should never be enforcement by the user.  It is to determine if the server should present a login screen or not.
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static bool IPIsLocalHost(string ip)
        {
            // Null or empty counts as local, so IPAddressIsAllowed lets it through.
            if (String.IsNullOrEmpty(ip))
            {
                return true;
            }

            LOG.Debug("Checking if IP is local: {0}", ip);

            // Parse URL Portions that we can
            IPEndPoint ipEndPoint;
            if (IPEndPoint.TryParse(ip, out ipEndPoint))
            {
                ip = ipEndPoint.Address.ToString();
            }
            else
            {
                Uri uri;
                if (Uri.TryCreate("http://" + ip, UriKind.Absolute, out uri))
                {
                    ip = uri.Host;
                }
            }

            bool result;
            if (LOCALIPCACHE.TryGetValue(ip, out result))
            {
                if (!result) LOG.Info("IP Address: " + ip + " is not local");
                return result;
            }

            // Double-checked locking: the volatile flag skips the lock once the list is built, and
            // the second test inside stops two threads from adding the addresses twice.
            if (!addressesBuilt)
            {
                lock (addresses)
                {
                    if (!addressesBuilt)
                    {
                        addresses.Add("::1");
                        addresses.Add("localhost");
                        addresses.Add("127.0.0.1");

                        string host = Dns.GetHostName();
                        if (host != null)
                        {
                            IPAddress[] addressList = Dns.GetHostEntry(host).AddressList;
                            if (addressList != null)
                            {
                                foreach (var cur in addressList)
                                {
                                    addresses.Add(cur.ToString());
                                }
                            }
                        }
                        

                        LOG.Debug("Checking settings files for secure IPs that can use the login method.");
                        if (!String.IsNullOrEmpty(ServiceLayer.Settings.GetSettings().LoginPageAllowedIPs))
                        {
                            LOG.Debug("Settings file has an ip setup [{0}]", ServiceLayer.Settings.GetSettings().LoginPageAllowedIPs);
                            settingsBasedIPs = IPVerifier.ProcessIPList(ServiceLayer.Settings.GetSettings().LoginPageAllowedIPs, settingsBasedIPs);
                            // The test here is evaluated only for the log message; the real result
                            // comes below.
                            LOG.Debug("Testing now yields: {0}", addresses.Contains(ip)  || settingsBasedIPs.CheckNumber(ip));
                        }                        
                        // Set last, so a thread that reads true without taking the lock finds both
                        // lists complete.
                        addressesBuilt = true;
                    }
                }
            }

            // Exact string match against the built names, or a CheckNumber hit in the
            // settings-based list.
            result = addresses.Contains(ip) || settingsBasedIPs.CheckNumber(ip);
            if (!result) LOG.Info("IP Address: " + ip + " is not local");
            LOCALIPCACHE[ip] = result;
            return result;
        }

        /// <summary>
        /// An empty setting throws or returns false depending on the flag; otherwise the result is
        /// whether the configured address belongs to this host.
        /// </summary>
        internal static bool ValidateClusterAddressableIPIsValid(bool errorOnEmptyClusterAddress)
        {
            string clusterAddressableIP = ServiceLayer.Settings.GetSettings().ClusterAddressableIP;
            if (String.IsNullOrEmpty(clusterAddressableIP))
            {
                if(errorOnEmptyClusterAddress)
                    throw new BusinessRuleException("You must specify a cluster addressable IP address in Settings.xml using <ClusterAddressableIP>.  This IP address is the address that other servers in the cluster can use to communicate with this server.");
                return false;
            }

            return IsIPAddressOnThisComputer(clusterAddressableIP);
        }

        private static bool IsIPAddressOnThisComputer(string ipAddressToEvaluate)
        {
            //This is a pretty convoluted ipAddressToEvaluate but should test if an ip address http://1.2.3.4:65000/ is real.
            System.Net.IPEndPoint endpoint = System.Net.IPEndPoint.Parse(ipAddressToEvaluate);
            
            LogConstants.SYSTEM.Debug("Testing ip to see if it is a local ip on this computer: {0}", ipAddressToEvaluate);
            foreach (var address in GetCurrentIps())
            {
                if (endpoint.Address.Equals(address))
                {
                    return true;
                }
            }           
            return false;
        }

        /// <summary>
        /// Constructed with a one-minute span; GetCurrentIps rebuilds the array whenever Value
        /// comes back null.
        /// </summary>
        static TimeBoundVariable<IPAddress[]> ipaddresses = new TimeBoundVariable<IPAddress[]>(TimeSpan.FromMinutes(1));

        public static IPAddress[] GetCurrentIps()
        {
            try
            {
                IPAddress[] ipCache = ipaddresses.Value;
                if (ipCache != null) return ipCache;

                // NOTE! This is caused a lot of headacheds & client confusion, trying calling this for form/web dispatching
                IPAddress[] build = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork && !ip.IsIPv6LinkLocal && !ip.IsIPv6Multicast && !ip.IsIPv6SiteLocal && !ip.IsIPv6Teredo).ToArray();
                ipaddresses.Value = build;

                return build;
            }
            catch (Exception thisException)
            {
                //Just to be safe, catch just in case we have a caching issue.
                LOG.Error(thisException,"An error occured trying to verify this hosts's IP Address. Using Local Only.");
                IPAddress ipAddressOfService = IPAddress.Parse("127.0.0.1");
                return new[] {ipAddressOfService};
            }
        }

        /// <summary>
        /// Clears only account decisions; the parsed lists and LOCALIPCACHE stay as they are.
        /// </summary>
        internal static void ClearCache()
        {
            ACCOUNTIPCACHE.Clear();
        }

        internal static string GetFirstOrClusterIP()
        {
            if (ValidateClusterAddressableIPIsValid(false))
            {
                return ServiceLayer.Settings.GetSettings().ClusterAddressableIP;
            }
            else
            {
                var firstIP = GetCurrentIps().FirstOrDefault();
                if (firstIP == null)
                {
                    return null;
                }

                return String.Format("{0}:{1}", firstIP.ToString(), ModuleSettingsAccessor<ClusteringSettings>.GetSettings().UseHttps ? ServiceLayer.Settings.GetSettings().HttpsPort : ServiceLayer.Settings.GetSettings().HttpPort);
            }
        }
    }


    /// <summary>
    /// Stores IP addresses as masked numbers
    /// and provides helper methods
    /// </summary>
    internal class IPArrayList
    {
        /// <summary>
        /// Sorted lazily: Add marks the list unsorted, and the next Check sorts once before binary
        /// searching.
        /// </summary>
        private bool isSorted = false;
        private ArrayList ipNumList = new ArrayList();
        private uint ipmask;

        public IPArrayList(uint mask)
        {
            ipmask = mask;
        }

        public void Add(uint IPNum)
        {
            isSorted = false;
            ipNumList.Add(IPNum & ipmask);
        }

        /// <summary>
        /// An empty list returns false without sorting.
        /// </summary>
        public bool Check(uint IPNum)
        {
            bool result = false;
            if (ipNumList.Count > 0)
            {
                if (!isSorted)
                {
                    ipNumList.Sort();
                    isSorted = true;
                }
                IPNum = IPNum & ipmask;
                if (ipNumList.BinarySearch(IPNum) >= 0)
                {
                    result = true;
                }
            }
            return result;
        }

        public void Clear()
        {
            ipNumList.Clear();
            isSorted = false;
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            foreach (uint ipnum in ipNumList)
            {
                if (result.Length > 0)
                {
                    result.Append("\r\n");
                }
                result.Append(((int)ipnum & 0xFF000000) >> 24).Append('.');
                result.Append(((int)ipnum & 0xFF0000) >> 16).Append('.');
                result.Append(((int)ipnum & 0xFF00) >> 8).Append('.');
                result.Append((int)ipnum & 0xFF);
            }
            return result.ToString();
        }

        public uint Mask
        {
            get
            {
                return ipmask;
            }
        }
    }
}
