/*
 * Backs a dialog in which the user picks either a texture or a colour, and reports each choice
 * through the TexturePicked or ColourPicked event. Textures are grouped into three built-in
 * categories (in-use, recent, cameras) plus the database's categories. Changing the selected
 * category rebuilds Textures and reselects the last chosen texture ID if the new list contains it.
 * Colour changes are tracked both when the Colour object is replaced and when its own properties
 * change. Imported textures go into a static cache that every instance shares.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Dialogs.File;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.View;



namespace Garvelix.UI.ViewModel.Dialogs.Picker
  {
  public class TexturePickerDialogData : BaseDialogData
    {
    public TexturePickerDialogData (string textureID, Boolean isColour = false, UInt32 colour = 0x00)
      {
      // The sync calls pass null, so they only fill the lists; the initial texture is set further
      // down from textureID.
      InUseCategory = new TextureCategory { Label = "[UITexturePickerDialog]CATEGORY_IN_USE", IsSelected = true };
      SyncInUseCategory (null);

      RecentCategory = new TextureCategory { Label = "[UITexturePickerDialog]CATEGORY_RECENT" };
      SyncRecentCategory (null);

      CamerasCategory = new TextureCategory { Label = "[UITexturePickerDialog]CATEGORY_CAMERAS" };
      SyncCameraCategory (null);

      // IsColour is not stored separately; it is the inverse of this member, so both names are
      // given here.
      m_IsTexture = new NotifyMember<Boolean> (this, "IsTexture", !isColour, "IsColour");
      m_OldColour = new NotifyMember<Colour> (this, "OldColour", new Colour (colour));
      m_Colour    = new NotifyMember<Colour> (this, "Colour",    new Colour (colour));
      m_Texture   = new NotifyMember<TextureItem> (this, "Texture", GetOrCreateTextureItem (textureID));
      m_Category = new NotifyMember<TextureCategory> (this, "Category", null);
      m_Textures = new NotifyMember<CompositeObservableCollection<TextureItem>> (this, "Textures", null);
      m_LastTextureID = textureID;

      TextureDoubleClickCommand = new DelegateCommand<TextureItem> (OnTextureDoubleClicked);
      ColourClickCommand        = new DelegateCommand<Colour> (OnColourClicked);
      ImportCommand  = new DelegateCommand (Import);

      m_IsTexture.Changed += IsTexture_PropertyChanged;
      m_Texture.Changed   += Texture_PropertyChanged;
      m_Colour.Changed    += Colour_PropertyChanged;
      // Colour_PropertyChanged only rewires this subscription when the Colour object is replaced,
      // so the first instance has to be hooked up by hand; otherwise in-place edits such as
      // OnColourClicked would raise no event.
      m_Colour.Value.PropertyChanged += Colour_Value_PropertyChanged;
      }


    #region Properties

    public Boolean IsTexture
      {
      get { return m_IsTexture.Value; }
      set { m_IsTexture.Value = value; }
      }

    public Boolean IsColour
      {
      get { return !m_IsTexture.Value; }
      set { m_IsTexture.Value = !value; }
      }

    public IEnumerable<TextureCategory> Categories
      {
      get
        {
        yield return InUseCategory;
        yield return RecentCategory;
        yield return CamerasCategory;

        foreach (TextureCategory category in GetVM ().Database.TextureCategories)
          yield return category;
        }
      }

    public TextureCategory InUseCategory  { get; private set; }
    public TextureCategory RecentCategory { get; private set; }
    public TextureCategory CamerasCategory { get; private set; }

    public TextureCategory Category
      {
      get { return m_Category.Value; }
      set
        {
        m_Category.Value = value;
        // The list always starts with the database's null texture, followed by the items of the
        // chosen category.
        Textures = new CompositeObservableCollection<TextureItem> (new IEnumerable<TextureItem>[] { new [] { GetVM ().Database.NullTexture }, value.Items });

        // Update the category selection and texture item associated to the texture
        if (value == InUseCategory)
          SyncInUseCategory (m_LastTextureID);
        else if (value == RecentCategory)
          SyncRecentCategory (m_LastTextureID);
        else if (value == CamerasCategory)
          SyncCameraCategory (m_LastTextureID);
        else
          Texture = Textures.FirstOrDefault (t => t.Location == m_LastTextureID);
        }
      }

    public CompositeObservableCollection<TextureItem> Textures
      {
      get { return m_Textures.Value; }
      private set { m_Textures.Value = value;}
      }

    /// <summary>
    /// A null value, or an item whose Location is blank, leaves m_LastTextureID unchanged, so a
    /// later category switch can still reselect the texture chosen before it.
    /// </summary>
    public TextureItem Texture
      {
      get { return m_Texture.Value; }
      set
        {
        if (value != null && !String.IsNullOrWhiteSpace (value.Location))
          m_LastTextureID = value.Location;

        m_Texture.Value = value;
        }
      }

    public Colour OldColour
      {
      get { return m_OldColour.Value; }
      set { m_OldColour.Value = value; }
      }

    public Colour Colour
      {
      get { return m_Colour.Value; }
      set { m_Colour.Value = value; }
      }

    public ObservableCollection<Colour> Palette
      {
      get { return GetVM ().SceneState.ScenePalette; }
      }

    #endregion


    #region Commands

    public ICommand TextureDoubleClickCommand { get; private set; }
    public ICommand ColourClickCommand { get; private set; }
    public ICommand ImportCommand { get; private set; }

    #endregion


    #region Event Handlers

    private void Import ()
      {
      var dialog = new OpenFileDialogData
        {
        Filters = new[] {
          FileDialogData.GetLocalisedFilter ("UITexturePickerDialog", "FILEFILTER_TEXTURE", "*.jpg", "*.jpeg", "*.bmp", "*.png", "*.gif", "*.avi"),
          FileDialogData.GetLocalisedFilter ("UITexturePickerDialog", "FILEFILTER_IMAGE", "*.jpg", "*.jpeg", "*.bmp", "*.png", "*.gif"),
          FileDialogData.GetLocalisedFilter ("UITexturePickerDialog", "FILEFILTER_VIDEO", "*.avi"),
          FileDialogData.GetLocalisedFilter ("UITexturePickerDialog", "FILEFILTER_ALL", "*.*"),
          },
        OpenCommand = new DelegateCommand<string> (ImportFromFile),
        };

      dialog.ShowDialog ();
      }

    private void ImportFromFile (String fileName)
      {
      // An empty or whitespace ID means the file could not be cached, and the import then changes
      // nothing.
      String textureID = ApiManager.CacheTextureByFileName (fileName, 256);
      if (!String.IsNullOrWhiteSpace (textureID))
        {
        // Setting Texture in texture mode also adds the ID to RecentlyUsed through
        // Texture_PropertyChanged, so the SyncRecentCategory call below already finds the new
        // entry.
        Texture = new TextureItem
          {
          Location = textureID,
          Label    = fileName,
          Icon     = textureID,
          };

        // Caching the item lets GetOrCreateTextureItem return this instance, which keeps the file
        // name as its label, in this dialog and in later ones.
        ms_CachedTextureItems.Add (Texture);

        if (Category == InUseCategory)
          SyncInUseCategory (m_LastTextureID);
        else
          {
          SyncRecentCategory (m_LastTextureID);
          RecentCategory.IsSelected = true;
          }
        }
      }

    private void OnTextureDoubleClicked (TextureItem item)
      {
      if (item != null)
        {
        Texture = item;
        CloseDialog ();
        }
      }

    /// <summary>
    /// Copies the RGB value into the existing Colour instead of replacing the object, so any
    /// notification comes from that instance's PropertyChanged subscription.
    /// </summary>
    private void OnColourClicked (Colour colour)
      {
      if (colour != null)
        Colour.Rgb = colour.Rgb;
      }

    /// <summary>
    /// Switching mode announces the current choice for the new mode; in texture mode nothing is
    /// raised while no texture is selected.
    /// </summary>
    private void IsTexture_PropertyChanged (Object sender, ChangedEventArgs<Boolean> e)
      {
      if (IsTexture)
        {
        if (Texture != null)
          TexturePicked (this, new EventArgs<String> (Texture.Location));
        }
      else
        ColourPicked (this, new EventArgs<Colour> (Colour));
      }

    private void Texture_PropertyChanged (Object sender, ChangedEventArgs<TextureItem> e)
      {
      if (IsTexture && e.Value != null)
        {
        TexturePicked (this, new EventArgs<String> (e.Value.Location));

        // The null texture is reported as picked but is not recorded as recently used.
        if (e.Value != GetVM ().Database.NullTexture)
          GetVM ().RecentlyUsed.AddTexture (e.Value.Location);
        }
      }

    /// <summary>
    /// Moves the value subscription from the old instance to the new one, so edits to a discarded
    /// Colour no longer raise ColourPicked.
    /// </summary>
    private void Colour_PropertyChanged (Object sender, ChangedEventArgs<Colour> e)
      {
      if (e.OldValue != null)
        e.OldValue.PropertyChanged -= Colour_Value_PropertyChanged;
      if (e.Value != null)
        e.Value.PropertyChanged += Colour_Value_PropertyChanged;

      RaiseColourChange (e.Value);
      }

    private void Colour_Value_PropertyChanged (Object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
      RaiseColourChange (Colour);
      }

    private void RaiseColourChange (Colour colour)
      {
      if (IsColour)
        ColourPicked (this, new EventArgs<Colour> (colour));
      }

    /// <summary>
    /// Rebuilds the camera list whenever the scene's cameras change, and keeps the current texture
    /// selected if a camera still uses it.
    /// </summary>
    private void Cameras_CollectionChanged (Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
      {
      SyncCameraCategory (Texture?.Location);
      }

    #endregion


    #region Member Functions

    /// <summary>
    /// The list is cleared and refilled inside the callback, whenever ApiManager invokes it. If an
    /// item matches oldTextureID, that item becomes the selected Texture.
    /// </summary>
    private void SyncInUseCategory (String oldTextureID)
      {
      ApiManager.GetInUseTextureIDs (delegate (String[] textureIDs) {
        InUseCategory.ClearItems ();
        TextureItem textureItem;

        foreach (String textureID in textureIDs)
          {
          textureItem = GetOrCreateTextureItem (textureID);
          InUseCategory.AddItem (textureItem);

          if (oldTextureID == textureItem.Location)
            Texture = textureItem;
          }
        });
      }

    private void SyncRecentCategory (String oldTextureID)
      {
      RecentCategory.ClearItems ();

      List<String> recent = GetVM ().RecentlyUsed.Textures.ToList ();
      TextureItem  textureItem;

      foreach (String textureID in recent)
        {
        textureItem = GetOrCreateTextureItem (textureID);
        RecentCategory.AddItem (textureItem);

        if (oldTextureID == textureItem.Location)
          Texture = textureItem;
        }
      }

    /// <summary>
    /// Camera items are built fresh from each camera's label and texture ID rather than through
    /// GetOrCreateTextureItem, so they are never cached.
    /// </summary>
    private void SyncCameraCategory (String oldTextureID)
      {
      CamerasCategory.ClearItems ();
      TextureItem textureItem;

      foreach (Actors.Camera camera in GetVM ().Actors.Cameras)
        {
        textureItem = new TextureItem {
          Label = camera.Label,
          Icon = camera.TextureID,
          Location = camera.TextureID,
          };
        CamerasCategory.AddItem (textureItem);

        if (oldTextureID == textureItem.Location)
          Texture = textureItem;
        }
      }

    /// <summary>
    /// Looks first in the import cache and then in the database. An unknown ID gets a placeholder
    /// with an empty label, which is not cached, so each call for that ID makes a new instance.
    /// </summary>
    private TextureItem GetOrCreateTextureItem (String textureID)
      {
      TextureItem textureItem = ms_CachedTextureItems .FirstOrDefault (t => t.Location == textureID) ??
                                GetVM ().Database     .TextureItems     .FirstOrDefault (t => t.Location == textureID);
      if (textureItem == null)
        textureItem = new TextureItem {
          Label = "",
          Icon = textureID,
          Location = textureID,
          };

      return textureItem;
      }

    protected override View.IDialog CreateDialog ()
      {
      return GetVM ().Dialogs.CreateTexturePickerDialog (this);
      }

    /// <summary>
    /// The handler is attached here and detached in OnDialogClosed, so the scene's camera
    /// collection only notifies this object while the dialog is open.
    /// </summary>
    protected override void OnDialogCreated ()
      {
      base.OnDialogCreated ();

      // Synchronise the camera textures this scene has access to
      GetVM ().Actors.Cameras.CollectionChanged += Cameras_CollectionChanged;
      }

    protected override void OnDialogClosed ()
      {
      base.OnDialogClosed ();
      GetVM ().Actors.Cameras.CollectionChanged -= Cameras_CollectionChanged;
      }

    #endregion


    #region Events

    /// <summary>
    /// Both events start with an empty handler, so they can be raised without checking for
    /// subscribers.
    /// </summary>
    public event EventHandler<EventArgs<String>> TexturePicked = delegate { };
    public event EventHandler<EventArgs<Colour>> ColourPicked  = delegate { };

    #endregion


    #region Member Data

    private NotifyMember<Boolean>                   m_IsTexture;
    private NotifyMember<CompositeObservableCollection<TextureItem>> m_Textures;
    private NotifyMember<TextureItem>               m_Texture;
    private NotifyMember<Colour>                    m_OldColour;
    private NotifyMember<Colour>                    m_Colour;
    private NotifyMember<TextureCategory>           m_Category;
    /// <summary>
    /// Location of the last texture set with a non-blank location; the category syncs and the
    /// Category setter use it to restore the selection.
    /// </summary>
    private String m_LastTextureID;

    #endregion

    /// <summary>
    /// Static, so it is shared by every dialog instance; the code here only ever adds to it.
    /// </summary>
    private static List<TextureItem> ms_CachedTextureItems = new List<TextureItem> ();
    
    }
  }
