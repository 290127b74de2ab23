/*
 * Covers website availability and version checks, update lookup, login, easter egg URLs, online
 * prop and set catalogues, render pricing and licence activation. Catalogue getters fill a ref
 * Native struct and return bool, and they are keyed by categoryID or objectID rather than by an
 * index.
 */
using System.Collections.Generic;
using Garvelix.Services.Data.Prop;
using Garvelix.Services.Data.Preset;
using Item = Garvelix.Services.Data.Prop.Item;

namespace Garvelix.Services.Website
{
    /// <summary>
    /// Unknown at -1 sits outside the 0 to 4 codes, so it cannot be mistaken for Success.
    /// </summary>
    public enum ActivationRequestResult
    {
        Unknown = -1,
        Success = 0,
        CantFindDetails = 1,
        TooManyActivation = 2,
        CantGenerateFile = 3,
        NetworkError = 4
    };

    public interface IWebsiteService
    {
        bool IsAvailable();

        bool ValidateVersion();
        
        bool IsUpdateAvailable(string appVersion, out string URL);
        
        bool Login(string userName, string password);
 
        bool Logout();

        string GetEasterEggUrl(int eggID);
        
        IEnumerable<Category> OnlinePropCategories { get; }
        
        int GetNumOnlinePropCategories();

        bool GetOnlinePropCategory(int categoryID, ref Category.Native outCategory);

        IEnumerable<Item> OnlinePropItems { get; }

        int GetNumOnlinePropItems();
        
        bool GetOnlinePropItem(int objectID, ref Item.Native outItem);

        IEnumerable<CategoryItemLink> OnlinePropCategoryItemLinks { get; }

        int GetNumOnlinePropCategoryItemLinks();
        
        bool GetOnlinePropCategoryItemLink(int objectID, ref CategoryItemLink.Native outItem);

        IEnumerable<SceneCategory> OnlineSetCategories { get; }

        int GetNumOnlineSetCategories();
        
        bool GetOnlineSetCategory(int categoryID, ref Category.Native outCategory);

        IEnumerable<Item> OnlineSetItems { get; }

        int GetNumOnlineSetItems();
        
        bool GetOnlineSetItem(int objectID, ref Item.Native outItem);

        IEnumerable<CategoryItemLink> OnlineSetCategoryItemLinks { get; }

        int GetNumOnlineSetCategoryItemLinks();

        bool GetOnlineSetCategoryItemLink(int objectID, ref CategoryItemLink.Native outItem);
        
        /// <summary>
        /// Omitted trailing arguments default to not watermarked, licence level 0 and currency 0,
        /// so GetRenderCost(5000, 1920, 1080) prices an unwatermarked render at those defaults.
        /// </summary>
        float GetRenderCost(int durationInMilliseconds, int width, int height, bool watermarked = false, int licenceLevel = 0, int currency = 0);

        ActivationRequestResult RequestLicenceActivation(string activationKey, string macAddress, out string licenceData);
    }
}
