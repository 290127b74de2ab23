/*
 * Implements the website service for one region, where almost every query returns a fixed "nothing
 * available" answer: empty sequences, zero counts, false lookups, empty strings and a negative
 * render cost. Only licence activation does real work, by calling a SOAP client. That client is
 * created in Create, so instances made any other way have no client to call. Every other member
 * ignores its arguments and keeps no state.
 */
using System.Collections.Generic;

using Garvelix.Services.Website;

using Garvelix.Services.Data.Preset;
using Garvelix.Services.Data.Prop;

namespace Garvelix.Services.Data
{
    public class GarvelixChinaService : IWebsiteService
    {
        //========================================================================================

        public static GarvelixChinaService Create()
        {
            // Create is the only place that attaches the SOAP client, so a new instance can reach
            // the activation service straight away.
            GarvelixChinaService instance = new GarvelixChinaService();
            instance.m_Client = new GarvelixCNService.soapPortClient();

            return instance;
        }

        /// <summary>
        /// Generated SOAP port client. It is set in Create and read only by
        /// RequestLicenceActivation.
        /// </summary>
        private GarvelixCNService.soapPortClient m_Client;

        //========================================================================================

        public bool IsAvailable()
        {
            // Reports the service as available regardless of connectivity, and ValidateVersion
            // below likewise always passes.
            return true;
        }

        public bool ValidateVersion()
        {
            return true;
        }

        public bool IsUpdateAvailable(string appVersion, out string URL)
        {
            // The out parameter must be assigned on every path; an empty URL paired with false
            // tells the caller no update exists.
            URL = "";
            return false;
        }

        public bool Login(string userName, string password)
        {
            // Login always fails, and Logout likewise returns false.
            return false;
        }
        
        public bool Logout()
        {
            return false;
        }

        //========================================================================================

        public string GetEasterEggUrl(int easterEggID)
        {
            return "";
        }

        //========================================================================================

        public IEnumerable<Prop.Category> OnlinePropCategories
        {
            get
            {
                // A bare yield break makes this iterator an empty sequence, which matches the
                // count of 0 and the lookups below that return false.
                yield break;
            }
        }

        public int GetNumOnlinePropCategories()
        {
            return 0;
        }
        /// <summary>
        /// Returns false without touching outCategory, so the caller's struct keeps whatever it
        /// held before.
        /// </summary>
        public bool GetOnlinePropCategory(int propCategory, ref Prop.Category.Native outCategory)
        {
            return false;
        }
        public IEnumerable<Prop.Item> OnlinePropItems
        {
            get
            {
                yield break;
            }
        }

        public int GetNumOnlinePropItems()
        {
            return 0;
        }

        public bool GetOnlinePropItem(int propItem, ref Prop.Item.Native outItem)
        {
            return false;
        }
        public IEnumerable<Prop.CategoryItemLink> OnlinePropCategoryItemLinks
        {
            get
            {
                yield break;
            }
        }

        public int GetNumOnlinePropCategoryItemLinks()
        {
            return 0;
        }

        public bool GetOnlinePropCategoryItemLink(int propItem, ref Prop.CategoryItemLink.Native outLink)
        {
            return false;
        }

        public IEnumerable<SceneCategory> OnlineSetCategories
        {
            get
            {
                yield break;
            }
        }

        public int GetNumOnlineSetCategories()
        {
            return 0;
        }
        public bool GetOnlineSetCategory(int propCategory, ref Prop.Category.Native outCategory)
        {
            return false;
        }
        public IEnumerable<Prop.Item> OnlineSetItems
        {
            get
            {
                yield break;
            }
        }

        public int GetNumOnlineSetItems()
        {
            return 0;
        }

        public bool GetOnlineSetItem(int setItem, ref Prop.Item.Native outItem)
        {
            return false;
        }
        public IEnumerable<Prop.CategoryItemLink> OnlineSetCategoryItemLinks
        {
            get
            {
                yield break;
            }
        }

        public int GetNumOnlineSetCategoryItemLinks()
        {
            return 0;
        }
        public bool GetOnlineSetCategoryItemLink(int setItem, ref Prop.CategoryItemLink.Native outItem)
        {
            return false;
        }

        //========================================================================================

        public float GetRenderCost(int durationInMilliseconds, int width, int height, bool watermarked = false, int licenceLevel = 0, int currency = 0)
        {
            // Returns -1 for any duration, size, watermark, licence level or currency, so callers
            // get a negative value rather than a price.
            return -1.0f;
        }

        public ActivationRequestResult RequestLicenceActivation(string activationKey, string macAddress, out string licenceData)
        {
            try
            {
                // The service fills licenceData through its out parameter, and its result code is
                // cast straight to ActivationRequestResult.
                return (ActivationRequestResult)m_Client.CheckActivationCode(out licenceData, activationKey, macAddress);
            }
            catch
            {
                // Any exception, whether a network failure, a SOAP fault or a missing client,
                // becomes CantFindDetails with empty licence data, because the out parameter must
                // still be assigned.
                licenceData = "";
                return ActivationRequestResult.CantFindDetails;
            }
        }
        
        //========================================================================================
    }
}
