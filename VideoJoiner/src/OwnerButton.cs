using System.Drawing;
using System.Windows.Forms;

namespace VideoJoiner
{
	/// <summary>
	/// A button drawn with images for its normal, pressed, highlighted and disabled states.
	/// </summary>
	public class OwnerButton : System.Windows.Forms.Button
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Image BaseImage;
		public Image PressedImage;
		public Image HighlightImage;
		public Image DisabledImage;
		public bool Clicked;
		
		public OwnerButton()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ResumeLayout(false);

		}
		#endregion
		protected override void OnPaint(PaintEventArgs pe)
		{
			if (BaseImage != null)
			{
				if (this.Enabled)
				{
					// Clicked is set only by mouse down and up on this button, so keyboard presses
					// keep the base image.
					if (this.Clicked)
					{
						// When BaseImage is set, the other three images must be set as well, since
						// the state branches draw them without a null check.
						pe.Graphics.DrawImage(PressedImage,0,0,this.Width,this.Height);
					}
					else if (this.IsDefault)
					{
						pe.Graphics.DrawImage(HighlightImage,0,0,this.Width,this.Height);
					}
					else
					{
						pe.Graphics.DrawImage(BaseImage,0,0,this.Width,this.Height);
					}
				}
				else
				{
					pe.Graphics.DrawImage(DisabledImage,0,0,this.Width,this.Height);
				}
			}
			else
			{
				// With no BaseImage the button paints as an ordinary Button.
				base.OnPaint (pe);
			}
		}
	
		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			this.Clicked = true;
			base.OnMouseDown(mevent);
		}
		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			this.Clicked = false;
			base.OnMouseUp (mevent);
		}
	}
}
