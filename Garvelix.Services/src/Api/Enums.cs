/*
 * Declares the integer enumerations of the Api namespace, covering actor, block and track kinds,
 * direction and preparation modes, error codes, licences, content-pack states, property kinds,
 * recording states and texture formats. Every member has an explicit number, so moving or
 * inserting members does not change the number of any existing member. Casting an int that matches
 * no member still yields a value of the enum type, with no named member.
 */
using System;

namespace Garvelix.Services.Api
{
    /// <summary>
    /// Numbered from 0 to 53 without gaps; default(ActorTypeID) is None.
    /// </summary>
    public enum ActorTypeID
    {
        None = 0,
        Character = 1,
        Camera = 2,
        Environment = 3,
        Light = 4,
        Prop = 5,
        Backdrop = 6,
        Effect = 7,
        SoundTrack = 8,
        CameraTrack = 9,
        TrackedInterfaceWrapper = 10,
        Group = 11,
        Cloth = 12,
        StaticMesh = 13,
        SkeletalMesh = 14,
        CuePointTrack = 15,
        LocomotionGuide = 16,
        ImportedProp = 17,
        PropertyCatalogueProviderWrapper = 18,
        RotationPoint = 19,
        EffectAttachment = 20,
        CompositeSkeletalMesh = 21,
        ApexClothing = 22,
        MorphShape = 23,
        Texture2D = 24,
        TextureMovie = 25,
        Sound = 26,
        Track = 27,
        TrackBlock = 28,
        ImportedCharacter = 29,
        ImportedStaticMesh = 30,
        Actor = 31,
        Wall = 32,
        Hat = 33,
        CameraDirection = 34,
        BasicState = 35,
        CharacterItem = 36,
        CharacterSet = 37,
        CharacterEdit = 38,
        CharacterClothingStyle = 39,
        CharacterHairStyle = 40,
        CharacterHatStyle = 41,
        CharacterEyewearStyle = 42,
        CharacterBreastSize = 43,
        CharacterOutfit = 44,
        Tatoo = 45,
        Skin = 46,
        Headwear = 47,
        Bottomwear = 48,
        Chestwear = 49,
        EyeFeature = 50,
        AccessoryFeature = 51,
        BodyFeature = 52,
        Jewelry = 53
    };

	/// <summary>
	/// Members 0 to 11 have the same names and numbers as the first twelve members of TrackTypeID.
	/// </summary>
	public enum BlockTypeID
    {
        None = 0,
        Camera = 1,
        CharacterAction = 2,
        CharacterMove = 3,
        CuePoint = 4,
        EyeDirection = 5,
        EyeSize = 6,
        HeadDirection = 7,
		ObjectMove = 8,
		Property = 9,
		Sound = 10,
		Speech = 11
	};

	/// <summary>
	/// default(ContentPackInstalledState) is NotInstalled.
	/// </summary>
	public enum ContentPackInstalledState
	{
		NotInstalled = 0,
		Installing = 1,
		Installed = 2,
		ToBeUninstalled = 3
	};

	public enum ContentPackLicence
	{
		Available = 0,
		Error = 1,
		RequiresPlayPlus = 2,
        RequiresLicence = 3,
        CPL_ROYALTY = 4
	};

	public enum ContentPackUpdateState
	{
		UpToDate = 0,
		Available = 1,
		RequiresNewVersion = 2
	};

	/// <summary>
	/// The numbers here are not the same as those of DirectMode, even where the names overlap.
	/// </summary>
	public enum DirectAction
    {
        None = 0,
        Standard = 1,
        Movement = 2,
        Property = 3,
        Action = 4,
        Dialogue = 5,
        Eyes = 6
	};

	public enum DirectLevel
    {
        None = 0,
        Prepare = 1,
        Direct = 2
	};

	/// <summary>
	/// Dialogue is 1 here but 2 in PrepareMode, and CharacterActions onward share numbers with
	/// PrepareMode only from 4 to 9, so values cannot be cast from one enum to the other.
	/// </summary>
	public enum DirectMode
    {
        None = 0,
        Dialogue = 1,
        SoundEffects = 2,
        CameraCuts = 3,
        CharacterActions = 4,
        CharacterMovement = 5,
        CharacterProperties = 6,
        CameraMovement = 7,
        ObjectMovement = 8,
        ObjectProperties = 9,
        Eyes = 10
	};

	/// <summary>
	/// None is 0, so a default ErrorID means no error.
	/// </summary>
	public enum ErrorID
    {
        None = 0,
        OutOfMemory = 1,
        UnknownFormat = 2,
        FutureFileFormat = 3,
        FileInUse = 4,
        DeletionFailure = 5,
        UnexpectedEndOfFile = 6,
        Cancelled = 7,
        FileNotFound = 8,
        ObjectNotFound = 9,
        Crowded = 10,
        ConnectionError = 11,
        LoginFailed = 12,
        InvalidSettings = 13,
        VideoUploadFailure = 14,
        TooManyCameras = 15,
        BadlyFormedCollisionMesh = 16,
        LargePrebuiltSet = 17,
        ImportInPrebuiltSet = 18,
        NonConvexMeshElement = 19,
        PackageItemNotFound = 20,
        MissingData = 21,
        IncorrectDataRemoved = 22,
        FaceFXFail = 23,
        FailedToLoadObject = 24,
        PropertyMismatch = 25,
        DefaultPropertyMismatch = 26,
        OldPropertyMismatch = 27,
        OldDefaultPropertyMismatch = 28,
        ImportedObjectSizeTooSmallOrBrokenCollisionMesh = 29,
        ImportedObjectSizeTooBigOrOutOfBounds = 30,
        DownloadFailed = 31,
        DecompressionFailed = 32,
        ObjectFellOutsideWorld = 33,
        MissingBodySetup = 34,
        MissingFromDatabase = 35,
        ConvexMeshElement = 36,
        SocketMissing = 37,
        NameInUse = 38,
        NameIllegal = 39,
        NotEnoughRoomForLocomotion = 40,
        VideoUploadRequiredFieldMissing = 41,
        VideoUploadInvalidFieldFormat = 42,
        VideoUploadInvalidValue = 43,
        VideoUploadInvalidCharacter = 44,
        VideoUploadTooLong = 45,
        VideoUploadTooShort = 46,
        VideoUploadCancelled = 47,
        CantFindContentLicense = 48,
        ContentRequiresPlayPlus = 49,            
        UserCancelledContentPackDownload = 50,
        FeatureNotLicenced = 51,
        CannotCreateTemporaryFile = 52,
		InvalidServerResponse = 53,
        RenderPaymentFailed = 54,
        UnimplementedFeature = 55,
        Info_Message = 56,
        ENCODER = 57
    };

    /// <summary>
    /// No member is named None, so default(FeatureTypeID) is ImportCharacter.
    /// </summary>
    public enum FeatureTypeID
    {
        ImportCharacter = 0,
        ImportObject = 1,
        ImportLight = 2,
        ImportCamera = 3,
        AdvancedRendering = 4,
        NineCameras = 5,
        UnlimitedCameras = 6,
        LargeScreenshot = 7,
        HoldingObjects = 8,
        ImportAttachments = 9,
        Import_Ase = 10,
        Import_CollisionObject = 11,
        Import_CollisionGeometry = 12,
        Import_FBX = 13,
        UnknownCharacter = 14,
        CharacterCustomisation = 15,
        FbxImport = 16
	};

	public enum LicenceActivationResult
	{
		ErrorCode = 0,
		ErrorWrite = 1,
		ErrorLicence = 2,
		Sidegrade = 3,
		Upgrade = 4
	};

    public enum LicenceTypeID
    {
        /// <summary>
        /// Unlike the other enums, None is -1 here, so default(LicenceTypeID), which is 0, is Play
        /// rather than None.
        /// </summary>
        None = -1,
        Play = 0,
        PlayPlus = 1,
        Publish = 2,
        Pro = 3,
        Lordevel = 4,
        LID_CLASSROOM_LICENCE = 5
	};

	/// <summary>
	/// default(LocomotionMode) is Normal.
	/// </summary>
	public enum LocomotionMode
    {
        Normal = 0,
        Walk = 1,
        Run = 2,
        Teleport = 3
	};

	public enum PrepareMode
    {
        None = 0,
        Audio = 1,
        Dialogue = 2,
        SoundEffects = 3,
        CharacterActions = 4,
        CharacterMovement = 5,
        CharacterProperties = 6,
        CameraMovement = 7,
        ObjectMovement = 8,
        ObjectProperties = 9
	};

	public enum PropertyTypeID
    {
        None = 0,
        Bool = 1,
        Buttons = 2,
        Choice = 3,
        Colour = 4,
        Float = 5,
        RenderLayer = 6,
        Rotator = 7,
        Scale = 8,
        Sound = 9,
        String = 10,
        Texture = 11,
        Time = 12,
        Translation = 13,
		Void = 14
	};

	/// <summary>
	/// What Record records. The engine's number for it cannot be read from this code.
	/// </summary>
	public enum RecordAction
	{
		/// <summary>
		/// All is the only member, so default(RecordAction) is All.
		/// </summary>
		All = 0
	};

	/// <summary>
	/// default(RecordingTypeID) is Stop.
	/// </summary>
	public enum RecordingTypeID
    {
        Stop = 0,
        Play = 1,
        Record = 2,
        Video = 3
	};

	/// <summary>
	/// Numbers start at 2 and skip 3 and 4, so default(TextureFormat), which is 0, matches no
	/// member.
	/// </summary>
	public enum TextureFormat
	{
		A8R8G8B8 = 2,
		Dxt1 = 5,
		Dxt3 = 6,
		Dxt5 = 7
	};

	/// <summary>
	/// Extends the BlockTypeID numbering with members 12 to 16.
	/// </summary>
	public enum TrackTypeID
    {
        None = 0,
        Camera = 1,
        CharacterAction = 2,
        CharacterMove = 3,
        CuePoint = 4,
        EyeDirection = 5,
        EyeSize = 6,
        HeadDirection = 7,
        ObjectMove = 8,
        Property = 9,
        Sound = 10,
        Speech = 11,
        Experssion = 12,
        Accessory = 13,
        Vertex = 14,
        FacialAnimation = 15,
        FacialAnimation2 = 16
    };
}
