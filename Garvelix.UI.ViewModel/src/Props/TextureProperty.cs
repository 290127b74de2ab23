/*
 * Holds a texture-type property whose value is a texture ID string, with a lazily resolved Texture
 * object and a matching database TextureItem. Every route that changes the value, including the
 * Texture and TextureItem setters, funnels into the TextureID setter, which clears the cached
 * Texture, raises notifications for all derived properties and, unless engine sync is suspended,
 * pushes the value to the API. EditCommand opens a texture picker whose results go straight to the
 * API.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Diagnostics;

using Garvelix.UI.Library.Commands;
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.Dialogs.Picker;

namespace Garvelix.UI.ViewModel.Props
{
    [DebuggerDisplay("Label = {Label}, TextureID = {TextureID}")]
    public class TextureProperty : BaseProperty
    {
        private Texture m_Texture;
        private string m_TextureID = string.Empty;

        public TextureProperty(IProperties owner, String propertyID, PropertyTypeID typeID,
            String label, PropertyGroup group, int sortOrder, bool hasValue, string textureID)
            : base(owner, propertyID, typeID, label, group, sortOrder, hasValue, true)
        {
            // Sync is suspended around the initial assignment, so constructing the property does
            // not send its own value back to the engine. Because m_TextureID starts empty, an
            // empty textureID changes nothing and the field stays empty, while null becomes
            // TextureManager.EmptyTextureID.
            SuspendEngineSync();
            TextureID = textureID;
            ResumeEngineSync();

            EditCommand = new DelegateCommand(ShowEditDialog);
        }


        public string TextureID
        {
            set
            {
                // Compares the raw incoming value before normalisation, so assigning blank text
                // while already holding EmptyTextureID still counts as a change and resends.
                if (m_TextureID != value)
                {
                    // Drops the cached Texture so the next read of Texture resolves the new ID.
                    m_Texture = null;

                    if (String.IsNullOrWhiteSpace(value))
                    {
                        m_TextureID = TextureManager.EmptyTextureID;
                    }
                    else
                    {
                        m_TextureID = value;
                    }

                    NotifyChanged("TextureID", "Texture", "TextureItem", "IsEmpty", "IsTexture", "IsColour");

                    if ((!IsEngineSyncSuspended) && ApiManager.IsInitialised)
                    {
                        // Reading Texture here reloads it from TextureManager; the ARGB colour is
                        // sent only for colour textures, otherwise 0.
                        bool isColour = Texture != null && Texture.IsColour;
                        ApiManager.SetTextureProperty(ID, isColour, m_TextureID, (isColour) ? Texture.Colour.Argb : 0);
                    }
                }
            }
            get
            {
                return m_TextureID;
            }
        }

        public Texture Texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = TextureManager.GetTexture(m_TextureID);
                }
                return m_Texture;
            }

            // If the assigned texture's ID differs, TextureID clears m_Texture again, so a later
            // read returns TextureManager's object for that ID; assigning null clears the cache
            // without touching TextureID.
            set
            {
                m_Texture = value;
                if (m_Texture != null)
                {
                    TextureID = m_Texture.TextureID;
                }
            }
        }

        public TextureItem TextureItem
        {
            get
            {
                // Linear search of the database for the item whose Location equals the ID; null
                // when none matches.
                return GarvelixViewModel.Instance.Database.TextureItems.FirstOrDefault(t => t.Location == m_TextureID);
            }
            set
            {
                if (value != null)
                {
                    TextureID = value.Location;
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                // Reads the cache field without the lazy load, so a texture not yet resolved
                // counts as empty.
                if(m_Texture == null || m_Texture.IsEmpty)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsTexture
        {
            get
            {
                return m_Texture != null && !m_Texture.IsColour;
            }
        }

        public bool IsColour
        {
            get
            {
                return m_Texture != null && m_Texture.IsColour;
            }
        }

        public ICommand EditCommand
        {
            get;
            private set;
        }


        private void ShowEditDialog()
        {
            if (Texture != null)
            {
                TexturePickerDialogData pickerDialogData = new TexturePickerDialogData(Texture.TextureID, Texture.IsColour, (Texture.IsColour) ? Texture.Colour.Argb : 0);
                // Picker results call the API directly instead of setting TextureID, so no local
                // notification is raised here.
                pickerDialogData.TexturePicked += (object sender, Library.EventArgs<string> e) => ApiManager.SetTextureProperty(ID, false, e.Value, 0u);
                pickerDialogData.ColourPicked += (object sender, Library.EventArgs<Media.Colour> e) => ApiManager.SetTextureProperty(ID, true, null, e.Value.Argb);
                pickerDialogData.ShowDialog(true);
            }
        }
    }
}
