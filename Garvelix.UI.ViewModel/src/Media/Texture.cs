/*
 * Describes a texture by its ID plus either an image or a colour, with change notification on
 * each. When a new image is assigned, Image_Changed freezes it if it can and re-notifies Width and
 * Height, which are derived from the image. Colour changes are passed on through the ColourChanged
 * event. The copy constructor builds a new Texture from another one's current ID, image and
 * colour, and wires the same handlers.
 */
namespace Garvelix.UI.ViewModel.Media
{
    using Garvelix.UI.Library;
    using System.Windows.Media;

    public class Texture : BaseNotify
    {
        public Texture(string textureID, int width, int height, ImageSource image, Colour colour)
        {
            m_TextureID = new NotifyMember<string>(this, "TextureID", textureID);
            m_Image = new NotifyMember<ImageSource>(this, "Image", image, "Icon");
            m_Colour = new NotifyMember<Colour>(this, "Colour", colour, "IsColour");

            // Handlers are attached after the members are built, so the image given to the
            // constructor does not pass through Image_Changed; only later assignments do.
            m_Image.Changed += Image_Changed;
            m_Colour.Changed += Colour_Changed;
        }

        public Texture(Texture texture)
        {
            m_TextureID = new NotifyMember<string>(this, "TextureID", texture.TextureID);

            m_Image = new NotifyMember<ImageSource>(this, "Image", texture.Image, "Icon");
            m_Colour = new NotifyMember<Colour>(this, "Colour", texture.Colour, "IsColour");

            m_Image.Changed += Image_Changed;
            m_Colour.Changed += Colour_Changed;
        }

        //TextureID
        public string TextureID
        {
            get { return m_TextureID.Value; }
            private set { m_TextureID.Value = value; }
        }

        private readonly NotifyMember<string> m_TextureID;

        //Image
        public ImageSource Image
        {
            get { return m_Image.Value; }
            set { m_Image.Value = value; }
        }

        //Icon
        public ImageSource Icon
        {
            get { return Image; }
        }

        /// <summary>
        /// A plain flag that no other member of this class reads or sets.
        /// </summary>
        public bool IsEmpty { get; set; }

        private readonly NotifyMember<ImageSource> m_Image;

        public bool IsColour
        {
            // A texture counts as a colour whenever a Colour object is present, whether or not an
            // image is also set.
            get { return (Colour != null); }
        }

        //Colour
        public Colour Colour
        {
            get { return m_Colour.Value; }
            set { m_Colour.Value = value; }
        }

        public int Width
        {
            // The WPF image size is a double and is truncated here, so a width of 63.7 gives 63;
            // no image gives 0.
            get { return (Image == null) ? 0 : (int)Image.Width; }
        }

        public int Height
        {
            get { return (Image == null) ? 0 : (int)Image.Height; }
        }

        //Colour
        private readonly NotifyMember<Colour> m_Colour;

        private void Image_Changed(object sender, ChangedEventArgs<ImageSource> e)
        {
            // WPF's Freeze throws on a freezable that cannot be frozen, so CanFreeze is checked
            // first; a frozen image becomes read-only and can be used from other threads.
            if (e.Value != null && e.Value.CanFreeze)
            {
                e.Value.Freeze();
            }

            NotifyChanged(() => Width);
            NotifyChanged(() => Height);
        }

        //ColourChanged
        public event System.EventHandler<EventArgs<Colour>> ColourChanged = (_, __) => { };

        private void Colour_Changed(object sender, ChangedEventArgs<Colour> e)
        {
            RaiseColourChange();
        }

        private void RaiseColourChange()
        {
            ColourChanged(this, new EventArgs<Colour>(Colour));
        }
    }
}
