/*
 * Holds the options for importing an ASE file and runs the import on request. Each option sits in
 * a NotifyMember created in the constructor, and each *Choices property supplies a labelled value
 * list that a view can offer for it. The three alpha-mapping booleans are also exposed as one
 * MapAlphaFlags value, built from them and split back into them on the fly. ImportCommand is
 * enabled once FileName holds non-whitespace text; running it passes every option to
 * ApiManager.ImportAse and closes the dialog, while CreateDialog asks the view-model's dialog
 * factory for the matching view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Choices;
using Garvelix.UI.ViewModel.View;
using Garvelix.Services.Api;
using Garvelix.Services;


namespace Garvelix.UI.ViewModel.Dialogs
{
    public class ImportAseDialogData : BaseDialogData
    {
        public ImportAseDialogData()
        {
            // Each NotifyMember is given this instance and a string equal to the name of the
            // property that wraps it.
            m_FileName = new NotifyMember<string>(this, "FileName");
            m_UseIDTexture = new NotifyMember<bool>(this, "UseIDTexture");
            m_UseAmbientOcclusion = new NotifyMember<bool>(this, "UseAmbientOcclusion");
            m_MapAlphaToOpacity = new NotifyMember<bool>(this, "MapAlphaToOpacity");
            m_MapAlphaToOpacityMask = new NotifyMember<bool>(this, "MapAlphaToOpacityMask");
            m_MapAlphaToEmissive = new NotifyMember<bool>(this, "MapAlphaToEmissive");
            m_IsTwoSided = new NotifyMember<bool>(this, "IsTwoSided");

            // Import and CanImport both ignore their string parameter and read the FileName
            // property instead.
            ImportCommand = new DelegateCommand<string>(Import, CanImport);
            HelpCommand = new DelegateCommand(LaunchHelp);
        }


        #region File Name
        /// <summary>
        /// FileName may hold null or whitespace; only CanImport and Import test it.
        /// </summary>
        public string FileName
        {
            get { return m_FileName.Value; }
            set { m_FileName.Value = value; }
        }

        private readonly NotifyMember<string> m_FileName;
        #endregion

        #region Use ID Texture
        public IEnumerable<BoolChoiceItem> UseIDTextureChoices
        {
            get
            {
                // A fresh array is built on every read, with the false entry first under the label
                // key ending in [0].
                return new BoolChoiceItem[]
                {
                    new BoolChoiceItem(Localise("VALUE_IDTEXTURES[0]"), false),
                    new BoolChoiceItem(Localise("VALUE_IDTEXTURES[1]"), true),
                };
            }
        }

        /// <summary>
        /// Gets or sets whether the special UV addresses should use the a special ID texture.
        /// </summary>
        public bool UseIDTexture
        {
            get { return m_UseIDTexture.Value; }
            set { m_UseIDTexture.Value = value; }
        }

        private readonly NotifyMember<bool> m_UseIDTexture;
        #endregion

        #region Map Alpha To...
        public IEnumerable<ChoiceItem<MapAlphaFlags>> MapAlphaToChoices
        {
            get
            {
                // The eight entries cover every combination of the three flags, and each entry's
                // position equals its flag value: position 5 is Opacity | Emissive, that is 0x1 |
                // 0x4 = 0x5.
                return new ChoiceItem<MapAlphaFlags>[]
                {
                    new ChoiceItem<MapAlphaFlags>(Localise("VALUE_MAPALPHA[0]"), MapAlphaFlags.None),
                    new ChoiceItem<MapAlphaFlags>(Localise("VALUE_MAPALPHA[1]"), MapAlphaFlags.Opacity),
                    new ChoiceItem<MapAlphaFlags>(Localise("VALUE_MAPALPHA[2]"), MapAlphaFlags.OpacityMask),
                    new ChoiceItem<MapAlphaFlags>(Localise("VALUE_MAPALPHA[3]"), MapAlphaFlags.Opacity | MapAlphaFlags.OpacityMask),
                    new ChoiceItem<MapAlphaFlags>(Localise("VALUE_MAPALPHA[4]"), MapAlphaFlags.Emissive),
                    new ChoiceItem<MapAlphaFlags>(Localise("VALUE_MAPALPHA[5]"), MapAlphaFlags.Opacity | MapAlphaFlags.Emissive),
                    new ChoiceItem<MapAlphaFlags>(Localise("VALUE_MAPALPHA[6]"), MapAlphaFlags.OpacityMask | MapAlphaFlags.Emissive),
                    new ChoiceItem<MapAlphaFlags>(Localise("VALUE_MAPALPHA[7]"), MapAlphaFlags.Opacity | MapAlphaFlags.OpacityMask | MapAlphaFlags.Emissive),
                };
            }
        }

        /// <summary>
        /// Gets or sets which properties of the material the alpha channel should map to.
        /// </summary>
        public MapAlphaFlags MapAlphaTo
        {
            // There is no backing field, so the value is rebuilt from the three booleans on each
            // read: with Opacity and Emissive on and OpacityMask off, the result is 0x1 | 0x4 =
            // 0x5.
            get
            {
                MapAlphaFlags mapAlphaTo = MapAlphaFlags.None;
                mapAlphaTo |= MapAlphaToOpacity ? MapAlphaFlags.Opacity : MapAlphaFlags.None;
                mapAlphaTo |= MapAlphaToOpacityMask ? MapAlphaFlags.OpacityMask : MapAlphaFlags.None;
                mapAlphaTo |= MapAlphaToEmissive ? MapAlphaFlags.Emissive : MapAlphaFlags.None;
                return mapAlphaTo;
            }
            // Every boolean is written, so 0x3 turns Opacity and OpacityMask on and Emissive off;
            // flags absent from the value are cleared, not left as they were, and bits outside the
            // three defined flags are ignored.
            set
            {
                MapAlphaToOpacity = value.HasFlag(MapAlphaFlags.Opacity);
                MapAlphaToOpacityMask = value.HasFlag(MapAlphaFlags.OpacityMask);
                MapAlphaToEmissive = value.HasFlag(MapAlphaFlags.Emissive);
            }
        }


        /// <summary>
        /// Gets or sets whether the alpha channel of the texture should determine the visibility (or opacity) of the mesh.
        /// </summary>
        public bool MapAlphaToOpacity
        {
            get { return m_MapAlphaToOpacity.Value; }
            set { m_MapAlphaToOpacity.Value = value; }
        }

        private readonly NotifyMember<bool> m_MapAlphaToOpacity;

        /// <summary>
        /// Gets or sets whether the alpha channel of the texture should map to the 'opacity mask' property of a material.
        /// </summary>
        public bool MapAlphaToOpacityMask
        {
            get { return m_MapAlphaToOpacityMask.Value; }
            set { m_MapAlphaToOpacityMask.Value = value; }
        }

        private readonly NotifyMember<bool> m_MapAlphaToOpacityMask;

        /// <summary>
        /// Gets or sets whether the alpha channel of the texture should map to the emissive property of a material.
        /// </summary>
        public bool MapAlphaToEmissive
        {
            get { return m_MapAlphaToEmissive.Value; }
            set { m_MapAlphaToEmissive.Value = value; }
        }
        private readonly NotifyMember<bool> m_MapAlphaToEmissive;

        /// <summary>
        /// Distinct power-of-two values let the options combine with | and be tested with HasFlag
        /// without overlapping.
        /// </summary>
        [Flags]
        public enum MapAlphaFlags
        {
            None = 0x0,
            Opacity = 0x1,
            OpacityMask = 0x2,
            Emissive = 0x4,
        }
        #endregion


        #region Ambient Occlusion
        public IEnumerable<BoolChoiceItem> UseAmbientOcclusionChoices
        {
            get
            {
                // Same two-entry pattern as UseIDTextureChoices: false first, then true, under the
                // occlusion label keys.
                return new BoolChoiceItem[]
                {
                    new BoolChoiceItem(Localise("VALUE_OCCLUSION[0]"), false),
                    new BoolChoiceItem(Localise("VALUE_OCCLUSION[1]"), true),
                };
            }
        }

        /// <summary>
        /// Gets or sets whether the ambient occlusion texture should be used.
        /// </summary>
        public bool UseAmbientOcclusion
        {
            get { return m_UseAmbientOcclusion.Value; }
            set { m_UseAmbientOcclusion.Value = value; }
        }

        private readonly NotifyMember<bool> m_UseAmbientOcclusion;
        #endregion

        #region Two sided
        public IEnumerable<BoolChoiceItem> IsTwoSidedChoices
        {
            get
            {
                return new BoolChoiceItem[]
                {
                    new BoolChoiceItem(Localise("VALUE_TWOSIDED[0]"), false),
                    new BoolChoiceItem(Localise("VALUE_TWOSIDED[1]"), true),
                };
            }
        }

        /// <summary>
        /// Gets or sets whether the mesh should be two sided.
        /// </summary>
        public bool IsTwoSided
        {
            get { return m_IsTwoSided.Value; }
            set { m_IsTwoSided.Value = value; }
        }

        private readonly NotifyMember<bool> m_IsTwoSided;
        #endregion


        #region Import Command
        public ICommand ImportCommand
        {
            get;
            private set;
        }

        public ICommand HelpCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// The command stays disabled while FileName is null, empty or only whitespace.
        /// </summary>
        private bool CanImport(string fileName)
        {
            return !String.IsNullOrWhiteSpace(FileName);
        }

        private void Import(string fileName)
        {
            // Repeats the CanImport test, so a direct Execute with a blank name does nothing and
            // leaves the dialog open.
            if (!String.IsNullOrWhiteSpace(FileName))
            {
                // When the API is not initialised the import is skipped, but the dialog still
                // closes below.
                if (ApiManager.IsInitialised)
                {
                    // The three alpha booleans go over separately; the combined MapAlphaTo value
                    // is not used here.
                    ApiManager.ImportAse(FileName, UseIDTexture, UseAmbientOcclusion, MapAlphaToOpacity, MapAlphaToOpacityMask, MapAlphaToEmissive, IsTwoSided);
                }
                CloseDialog();
            }
        }
        #endregion

        private void LaunchHelp()
        {
            // Opens one of two help pages in an external process, chosen by the view-model's
            // language flag.
            if (GarvelixViewModel.Instance.IsChinese)
            {
                Process.Start("http://www.help-site-cn.example/Info/92/3D-asset-guidelines");
            }
            else
            {
                Process.Start("http://www.help-site.example/Info/92/3D-asset-guidelines");
            }
        }

        /// <summary>
        /// Only prefixes the key with the dialog's section tag, so VALUE_OCCLUSION[0] becomes
        /// [UIImportAseDialog]VALUE_OCCLUSION[0]; no lookup happens here.
        /// </summary>
        private string Localise(string text)
        {
            return "[UIImportAseDialog]" + text;
        }

        /// <summary>
        /// Supplies the view for this data by handing this instance to the dialog factory of the
        /// object GetVM returns.
        /// </summary>
        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateImportAseDialog(this);
        }
    }
}
