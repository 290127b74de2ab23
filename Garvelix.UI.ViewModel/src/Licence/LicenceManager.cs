/*
 * Licence state mirrored from the engine: the constructor subscribes to
 * ApiManager.OnLicenceChanged, and each callback overwrites every licence field and then raises
 * LicenceChanged. Until the first callback, the strings are null and TypeID has its default value.
 * The auto-property setters raise no property notifications, so listeners rely on LicenceChanged.
 */
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.State;
using System;
using System.Linq;

namespace Garvelix.UI.ViewModel.Licence
{
    public class LicenceManager : BaseNotify
    {
        #region Construction

        public LicenceManager()
        {
            ApiManager.OnLicenceChanged += ApiManager_OnLicenceChanged;
        }

        #endregion

        #region Properties

        public LicenceTypeID TypeID { get; private set; }

        /// <summary>
        /// Defined as the complement of IsPlayPlus, so every licence type other than PlayPlus
        /// counts as Play.
        /// </summary>
        public bool IsPlay { get { return !IsPlayPlus; } }

        public bool IsPlayPlus { get { return TypeID == LicenceTypeID.PlayPlus; } }

        public string UserName { get; private set; }

        public string StartDate { get; private set; }

        public string EndDate { get; private set; }

        public string IssuedDate { get; private set; }

        public string LicenceType { get; private set; }

        public string Comment { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns an empty string when UserName is null or blank. Otherwise it appends each date
        /// only if that date is not blank, giving for example "Licensed to NAME, valid until END"
        /// when only the end date is set.
        /// </summary>
        public override string ToString()
        {
            var summary = string.Empty;

            if (!string.IsNullOrWhiteSpace(UserName))
            {
                summary = string.Format("Licensed to {0}{1}{2}", UserName
                    , string.IsNullOrWhiteSpace(StartDate) ? "" : string.Format(", valid from {0}", StartDate)
                    , string.IsNullOrWhiteSpace(EndDate) ? "" : string.Format(", valid until {0}", EndDate));
            }

            return summary;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// All fields are assigned before the event is raised, so listeners see one consistent set
        /// of values.
        /// </summary>
        void ApiManager_OnLicenceChanged(bool initial, LicenceTypeID typeID, string userName, string startDate, string issuedDate, string endDate, string licenceType, string comment)
        {
            TypeID = typeID;
            UserName = userName;
            StartDate = startDate;
            IssuedDate = issuedDate;
            EndDate = endDate;
            LicenceType = licenceType;
            Comment = comment;
            LicenceChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Events

        /// <summary>
        /// The empty delegate lets the handler raise the event without checking for subscribers.
        /// </summary>
        public event EventHandler LicenceChanged = delegate { };

        #endregion
    }
}
