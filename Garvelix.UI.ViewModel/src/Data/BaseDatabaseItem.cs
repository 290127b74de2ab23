/*
 * Holds the ID, label and icon shared by database items, and turns a content pack licence value
 * into two availability flags. ID, Label and Icon live in NotifyMember fields created in the
 * constructor. The two flags are plain properties, so NotifyLicenceType sets them and then raises
 * change notifications for both and for the derived IsUnavailable. The licence decision also reads
 * the licence held by GarvelixViewModel.Instance at the moment of the call.
 */
using System;
using Garvelix.UI.Library;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Data
{
    [System.Diagnostics.DebuggerDisplay("Label = {Label}, ID = {ID}")]
    public abstract class BaseDatabaseItem : BaseNotify
    {
        #region Members
        private NotifyMember<Int32> m_ID;
        private NotifyMember<String> m_Label;
        private NotifyMember<String> m_Icon;
        #endregion Members

        #region Constructors
        public BaseDatabaseItem()
        {
            // ID starts at -1, and Label and Icon start as empty strings rather than null, so the
            // getters return a value before anything is assigned.
            m_ID = new NotifyMember<Int32>(this, "ID", -1);
            m_Label = new NotifyMember<String>(this, "Label", String.Empty);
            m_Icon = new NotifyMember<String>(this, "Icon", String.Empty);
        }
        #endregion Constructors

        #region Properties
        public Int32 ID
        {
            get
            {
                return m_ID.Value;
            }
            set
            {
                m_ID.Value = value;
            }
        }
        public String Label
        {
            get
            {
                return m_Label.Value;
            }
            set
            {
                m_Label.Value = value;
            }
        }
        public String Icon
        {
            get
            {
                return m_Icon.Value;
            }
            set
            {
                m_Icon.Value = value;
            }
        }
        /// <summary>
        /// These auto-properties raise no change notification when set, which is why
        /// NotifyLicenceType announces them itself.
        /// </summary>
        public Boolean IsPlayPlusRequired { get; set; }
        public Boolean IsLicenceRequired { get; set; }
        public Boolean IsUnavailable
        {
            get
            {
                // Computed on each read with no backing member, so its notification has to be
                // raised by hand wherever either flag changes.
                return IsPlayPlusRequired || IsLicenceRequired;
            }
        }
        #endregion Properties

        #region Methods
        internal void NotifyLicenceType(ContentPackLicence type)
        {
            switch (type)
            {
                // An available pack clears both flags, which makes IsUnavailable false.
                case ContentPackLicence.Available:
                    IsPlayPlusRequired = false;
                    IsLicenceRequired = false;
                    break;
                case ContentPackLicence.RequiresLicence:
                    // Example: with a classroom licence this gives PlayPlus false and Licence
                    // true; with any other licence type both are true. IsUnavailable is true
                    // either way.
                    IsPlayPlusRequired = (GarvelixViewModel.Instance.Licence.TypeID != LicenceTypeID.LID_CLASSROOM_LICENCE);
                    IsLicenceRequired = true;
                    break;
                case ContentPackLicence.RequiresPlayPlus:
                case ContentPackLicence.CPL_ROYALTY:
                // RequiresPlayPlus, CPL_ROYALTY and any unlisted value all fall through to
                // PlayPlus only.
                default:
                    IsPlayPlusRequired = true;
                    IsLicenceRequired = false;
                    break;
            }

            // Raised only after both flags are set, so a listener reading IsUnavailable sees the
            // final pair.
            NotifyChanged(() => IsPlayPlusRequired);
            NotifyChanged(() => IsLicenceRequired);
            NotifyChanged(() => IsUnavailable);
        }
        #endregion Methods
    }
}
