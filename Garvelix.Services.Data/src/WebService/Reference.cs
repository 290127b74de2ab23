//------------------------------------------------------------------------------
// The client of the website's SOAP service ApplicationService, in the form "Add Web Reference"
// generates, with the methods and data members WebserviceHandler uses. The service's address is
// read from the program's .config: <appSettings> key "WebService.ApplicationService".
//------------------------------------------------------------------------------

namespace WebService
{
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// Each method sends a document-style SOAP request through Invoke, named by the method's own
    /// name, with its in-parameters in an object array. The reply comes back as an object array:
    /// index 0 holds the return value, and the following indices hold the out-parameters in
    /// declaration order. A reply whose types differ from the casts throws at the cast. A missing
    /// value cast to bool, int or DateTime also throws, since null can't be unboxed to a value
    /// type.
    /// </summary>
    [WebServiceBinding(Name = "ApplicationServiceSoap", Namespace = "http://tempuri.org/")]
    public class ApplicationService : SoapHttpClientProtocol
    {
        /// <summary>
        /// The key is looked up at each construction, which opens the configuration file again. A
        /// changed file is therefore picked up by the next instance, not by one that already
        /// exists.
        /// </summary>
        public ApplicationService()
        {
            // Read from the .config file itself: under Mono, System.Web.Services sets its own
            // configuration system in place of the program's, and AppSettings comes out empty.
            System.Configuration.KeyValueConfigurationElement urlSetting = System.Configuration.ConfigurationManager
                .OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).AppSettings.Settings["WebService.ApplicationService"];
            // A missing key raises no error here; Url is simply not assigned.
            if ((urlSetting != null))
            {
                this.Url = urlSetting.Value;
            }
        }

        /// <summary>
        /// Sends only the version and gets four values back, the same set MessageForm.SetData takes
        /// after the version. For a reply of false, true, a date and a link, the method returns
        /// false and sets mandatory to true. SetData then reports the version as out of date, adds
        /// the required-update sentence and disables Continue, leaving Close as the only way out.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ValidatedVersion")]
        public bool ValidatedVersion(string version, out bool mandatory, out DateTime releaseDate, out string url)
        {
            object[] results = this.Invoke("ValidatedVersion", new object[] { version });
            mandatory = ((bool)(results[1]));
            releaseDate = ((DateTime)(results[2]));
            url = ((string)(results[3]));
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The reply carries the flag first, then url. url is assigned before the return, so it is
        /// set after any successful call, even when the flag is false.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/IsNewVersionAvailable")]
        public bool IsNewVersionAvailable(string appVersion, out string url)
        {
            object[] results = this.Invoke("IsNewVersionAvailable", new object[] { appVersion });
            url = ((string)(results[1]));
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Both strings go out as plain SOAP parameters and only a bool comes back. Nothing from
        /// the reply is kept on this object.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/LoginFunction")]
        public bool LoginFunction(string userName, string password)
        {
            object[] results = this.Invoke("LoginFunction", new object[] { userName, password });
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Sends an empty parameter array; the result is the reply's first element.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/LogoffFunction")]
        public bool LogoffFunction()
        {
            object[] results = this.Invoke("LogoffFunction", new object[0]);
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The int is sent as it is. The result is the reply's single string, which may be null,
        /// because casting null to string doesn't throw.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetEasterEggURL")]
        public string GetEasterEggURL(int easterEggID)
        {
            object[] results = this.Invoke("GetEasterEggURL", new object[] { easterEggID });
            return ((string)(results[0]));
        }

        /// <summary>
        /// GetOnlinePropData and GetOnlineSetData both return OnlineData, so either reply arrives
        /// as the same three arrays of categories, items and category links.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetOnlinePropData")]
        public OnlineData GetOnlinePropData()
        {
            object[] results = this.Invoke("GetOnlinePropData", new object[0]);
            return ((OnlineData)(results[0]));
        }

        [SoapDocumentMethod("http://tempuri.org/GetOnlineSetData")]
        public OnlineData GetOnlineSetData()
        {
            object[] results = this.Invoke("GetOnlineSetData", new object[0]);
            return ((OnlineData)(results[0]));
        }

        /// <summary>
        /// The result is the reply's whole array, so a caller must allow for null or an empty array
        /// before iterating. Each pack carries its own IsVisible flag alongside the includeHidden
        /// switch sent up.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetContentPacks")]
        public ApplicationContentPack[] GetContentPacks(bool includeHidden)
        {
            object[] results = this.Invoke("GetContentPacks", new object[] { includeHidden });
            return ((ApplicationContentPack[])(results[0]));
        }

        /// <summary>
        /// Each PaymentItem gives a width, height, licence level and watermark setting, with one
        /// cost per minute for each currency. The three cost fields follow the order of the
        /// Currency enum: Sterling 0, Dollars 1, Euros 2.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetPaymentInformation")]
        public PaymentInformation GetPaymentInformation()
        {
            object[] results = this.Invoke("GetPaymentInformation", new object[0]);
            return ((PaymentInformation)(results[0]));
        }

        /// <summary>
        /// The result code comes from results[0] and the licence text from results[1]. Unlike
        /// soapPort.CheckActivationCode, the out-parameter comes last in this signature, though it
        /// is still the reply's second element.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetLicenceFile")]
        public int GetLicenceFile(string activationKey, string macAddress, out string licenceData)
        {
            object[] results = this.Invoke("GetLicenceFile", new object[] { activationKey, macAddress });
            licenceData = ((string)(results[1]));
            return ((int)(results[0]));
        }
    }

    /// <summary>
    /// XmlSerializer maps each public field to an element of the same name in the type's XML
    /// namespace. Renaming a field here therefore changes which element is read from the reply, and
    /// the same holds for every data class below.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class OnlineData
    {
        public ApplicationPropCategory[] Categories;
        public ApplicationPropItem[] Items;
        public ApplicationPropCategoryLink[] CategoryLinks;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class PaymentInformation
    {
        public PaymentItem[] items;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class PaymentItem
    {
        public int Width;
        public int Height;
        /// <summary>
        /// LicenceLevel is a plain int; the LicenceLevels enum names only 0, as Standard.
        /// </summary>
        public int LicenceLevel;
        public bool Watermarked;
        public float CostPerMinuteSterling;
        public float CostPerMinuteDollars;
        public float CostPerMinuteEuros;
    }

    /// <summary>
    /// IsVisible is a bool here, while most other data classes declare IsVisible as an int.
    /// XmlSerializer parses each by its declared type, so the field's type must match the form the
    /// reply uses.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationContentPack
    {
        public int PackageID;
        public string Name;
        public string MD5Key;
        public string IconLocation;
        public string PackageFile;
        public string RequiredVersion;
        public bool IsVisible;
    }

    /// <summary>
    /// Holds four arrays of named classes and four arrays of the short-named classes below. Each
    /// field is read from the element of the same name.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationCharacterData
    {
        public ApplicationCharacterStyle[] CharacterStyles;
        public ApplicationCharacterProfile[] CharacterProfiles;
        public ApplicationAnimationButtons[] AnimationButtons;
        public ApplicationCharacterCategory[] CharacterCategories;
        public ANCI[] CI;
        public ANCP[] CP;
        public ANCM[] CM;
        public ANCG[] CG;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationCharacterStyle
    {
        public int CharacterID;
        public string CharacterStyleName;
        public string IconLocation;
        public string AnimSet;
        public string AnimTreeTemplate;
        public string BasePackageLocation;
        public string BasePackageName;
        public string BaseSkeletalMesh;
        public string MorphSet;
        public int MorphemeNetworkID1;
        public int MorphemeNetworkID2;
        public int MorphemeNetworkID3;
        public int MorphemeNetworkID4;
        public int AnimationSkeletonID;
        public int ReactAnimationCategory;
        /// <summary>
        /// IsVisible is an int here; a value in the reply that isn't a whole number fails to
        /// deserialize.
        /// </summary>
        public int IsVisible;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationCharacterProfile
    {
        public int ID;
        public int CharacterStyleID;
        public string Name;
        public string Profile;
        public int IsVisible;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationAnimationButtons
    {
        public int ID;
        public int SkeletonID;
        public string AnimationDetails;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationCharacterCategory
    {
        public int CategoryID;
        public int CharacterID;
        public int MorphemeAnimationID;
        public string Name;
        public int Type;
        public int SortOrder;
        public int IsVisible;
        public int ParentCategoryID;
        public float RandomisationChance;
    }

    /// Character item
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ANCI
    {
        public int CHI;
        public int CTI;
        public int IID;
        public int MID;
        public int T;
        public string SN;
        public int SO;
        public int V;
    }

    /// Character item profile
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ANCP
    {
        public int IID;
        public string N;
        public string P;
    }

    /// Character item mesh
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ANCM
    {
        public int MID;
        public string IL;
        public string L;
        /// <summary>
        /// Six ANV fields, each an object of three floats. A missing element leaves its field null
        /// rather than a zero vector.
        /// </summary>
        public ANV MnL;
        public ANV MxL;
        public ANV MnR;
        public ANV MxR;
        public ANV MnS;
        public ANV MxS;
    }

    /// Vector of a character item mesh
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ANV
    {
        public float X;
        public float Y;
        public float Z;
    }

    /// Character item group
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ANCG
    {
        public int ID;
        public int GID;
        public int T;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationData
    {
        /// <summary>
        /// Ten arrays. The first three use the same element types as OnlineData under different
        /// field names, so those classes serve both replies.
        /// </summary>
        public ApplicationPropCategory[] PropCategories;
        public ApplicationPropItem[] PropItems;
        public ApplicationPropCategoryLink[] PropCategoryItemLinks;
        public ApplicationTextureCategory[] TextureCategories;
        public ApplicationTextureItem[] TextureItems;
        public ApplicationSoundEffectCategory[] SoundCategories;
        public ApplicationSoundEffectItem[] SoundItems;
        public ApplicationPreset[] Presets;
        public ApplicationPresetSceneCategory[] PresetSceneCategories;
        public ApplicationPresetSceneItem[] PresetSceneItems;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationPropCategory
    {
        public int CategoryID;
        public string Name;
        public int ParentCategoryID;
        public int IsVisible;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationPropItem
    {
        public int ItemID;
        public string Name;
        public string ItemLocation;
        public string IconLocation;
        public string DefaultProfile;
        public bool bCanBeStoodOn;
        public bool bFloatsInAir;
        public bool bIsVisible;
        public int SortOrder;
        public int LegalRotator;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationPropCategoryLink
    {
        public int CategoryID;
        public int PropID;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationTextureCategory
    {
        public int CategoryID;
        public string Name;
        public int ParentCategoryID;
        public int IsVisible;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationTextureItem
    {
        public int TextureID;
        public int CategoryID;
        public string Name;
        public string TextureLocation;
        public string IconLocation;
        public int IsVisible;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationSoundEffectCategory
    {
        public int CategoryID;
        public string Name;
        public int ParentCategoryID;
        public int Type;
        public int IsVisible;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationSoundEffectItem
    {
        public int SoundID;
        public int CategoryID;
        public string Name;
        public string ItemLocation;
        public int IsVisible;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationPreset
    {
        public int PresetID;
        public string Name;
        public int ObjectTypeID;
        public string Profile;
        public int SortOrder;
        public int IsVisible;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationPresetSceneCategory
    {
        public int CategoryID;
        public string Name;
        public int IsVisible;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationPresetSceneItem
    {
        public int ID;
        public int CategoryID;
        public string Name;
        public string Filename;
        public int IsVisible;
    }

    /// <summary>
    /// Six arrays holding no object references to each other; they share int fields such as
    /// CategoryID, StateID and AnimationItemID.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationAnimationSystemData
    {
        public ApplicationAnimationCategory[] AnimationCategories;
        public ApplicationAnimationItem[] AnimationItems;
        public ApplicationAnimationState[] AnimationStates;
        public ApplicationAnimationKeepAliveState[] KeepAliveStates;
        public ApplicationAnimationItemDetails[] AnimItemDetails;
        public ApplicationAnimationMood[] Moods;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationAnimationCategory
    {
        public int CategoryID;
        public int SkeletonID;
        public string IconName;
        public int MoodID;
        public string Name;
        public int SortOrder;
        public int RequestType;
        public bool IsVisible;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationAnimationItem
    {
        public int ID;
        public int CategoryID;
        public int SkeletonID;
        public string Name;
        public int SortOrder;
        public bool IsVisible;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationAnimationState
    {
        public int ID;
        public int SkeletonID;
        public string Name;
        public string IconName;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationAnimationKeepAliveState
    {
        public int AnimationItemID;
        public int MoodID;
        public int StateID;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationAnimationItemDetails
    {
        public int ID;
        public int AnimationID;
        public string InternalName;
        public int StateID;
        public int NumberOfLoops;
        public bool ReturnToIdle;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ApplicationAnimationMood
    {
        public int ID;
        public int SkeletonID;
        public int AnimationMoodID;
        public string Name;
        public string IconName;
        public int HasLocomotion;
    }
}
