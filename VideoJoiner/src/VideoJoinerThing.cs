/*
 * Holds the main window, where the user builds an ordered list of video files that is joined
 * later. Added files become VideoInformation items in an owner-drawn list box, and each one must
 * match the size, frame rate and audio format of the files already listed. Buttons move or delete
 * the selected item, and UpdateButtonStatus enables them by item count. Generate lays a
 * VideoRenderingPanel over the whole form and keeps it in renderingPanel. That panel is stopped
 * when the form closes and is taken off again through RemoveGenerator, while Videos exposes the
 * list items.
 */
namespace VideoJoiner {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class VideoJoinerThing : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// These buttons get their normal, disabled, pressed and highlight images in
        /// VideoJoiner_Load, not in InitializeComponent.
        /// </summary>
        private VideoJoiner.OwnerButton btnAddVideo;
        private System.Windows.Forms.ListBox listVideo;
        private VideoJoiner.OwnerButton btnTop;
        private VideoJoiner.OwnerButton btnUp;
        private VideoJoiner.OwnerButton btnDown;
        private VideoJoiner.OwnerButton btnBottom;
        private VideoJoiner.OwnerButton btnDelete;
        private VideoJoiner.OwnerButton Generate;

        /// <summary>
        /// Set by Generate_Click and cleared by RemoveGenerator; while it is not null, closing the
        /// form calls StopRendering on it.
        /// </summary>
        public VideoRenderingPanel renderingPanel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Every button except btnAddVideo starts disabled until UpdateButtonStatus runs. The list
        /// box is owner-drawn with fixed 56 pixel rows, which listVideo_DrawItem paints.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoJoinerThing));
            this.listVideo = new System.Windows.Forms.ListBox();
            this.Generate = new VideoJoiner.OwnerButton();
            this.btnDelete = new VideoJoiner.OwnerButton();
            this.btnBottom = new VideoJoiner.OwnerButton();
            this.btnDown = new VideoJoiner.OwnerButton();
            this.btnAddVideo = new VideoJoiner.OwnerButton();
            this.btnUp = new VideoJoiner.OwnerButton();
            this.btnTop = new VideoJoiner.OwnerButton();
            this.SuspendLayout();
            // 
            // listVideo
            // 
            this.listVideo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listVideo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listVideo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.listVideo.FormattingEnabled = true;
            this.listVideo.IntegralHeight = false;
            this.listVideo.ItemHeight = 56;
            this.listVideo.Location = new System.Drawing.Point(8, 40);
            this.listVideo.Name = "listVideo";
            this.listVideo.ScrollAlwaysVisible = true;
            this.listVideo.Size = new System.Drawing.Size(200, 240);
            this.listVideo.TabIndex = 8;
            this.listVideo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listVideo_DrawItem);
            // 
            // Generate
            // 
            this.Generate.Enabled = false;
            this.Generate.Location = new System.Drawing.Point(216, 288);
            this.Generate.Name = "Generate";
            this.Generate.Size = new System.Drawing.Size(96, 24);
            this.Generate.TabIndex = 7;
            this.Generate.Text = "Next...";
            this.Generate.UseVisualStyleBackColor = true;
            this.Generate.Click += new System.EventHandler(this.Generate_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDelete.Enabled = false;
            this.btnDelete.Location = new System.Drawing.Point(112, 8);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(96, 24);
            this.btnDelete.TabIndex = 2;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnBottom
            // 
            this.btnBottom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBottom.Enabled = false;
            this.btnBottom.Location = new System.Drawing.Point(216, 132);
            this.btnBottom.Name = "btnBottom";
            this.btnBottom.Size = new System.Drawing.Size(96, 24);
            this.btnBottom.TabIndex = 6;
            this.btnBottom.Text = "Bottom";
            this.btnBottom.UseVisualStyleBackColor = true;
            this.btnBottom.Click += new System.EventHandler(this.btnBottom_Click);
            // 
            // btnDown
            // 
            this.btnDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDown.Enabled = false;
            this.btnDown.Location = new System.Drawing.Point(216, 102);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(96, 24);
            this.btnDown.TabIndex = 5;
            this.btnDown.Text = "Down";
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnAddVideo
            // 
            this.btnAddVideo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAddVideo.Location = new System.Drawing.Point(8, 8);
            this.btnAddVideo.Name = "btnAddVideo";
            this.btnAddVideo.Size = new System.Drawing.Size(96, 24);
            this.btnAddVideo.TabIndex = 1;
            this.btnAddVideo.Text = "Add Video...";
            this.btnAddVideo.UseVisualStyleBackColor = true;
            this.btnAddVideo.Click += new System.EventHandler(this.btnAddVideo_Click);
            // 
            // btnUp
            // 
            this.btnUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUp.Enabled = false;
            this.btnUp.Location = new System.Drawing.Point(216, 73);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(96, 24);
            this.btnUp.TabIndex = 4;
            this.btnUp.Text = "Up";
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnTop
            // 
            this.btnTop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTop.Enabled = false;
            this.btnTop.Location = new System.Drawing.Point(216, 40);
            this.btnTop.Name = "btnTop";
            this.btnTop.Size = new System.Drawing.Size(96, 24);
            this.btnTop.TabIndex = 3;
            this.btnTop.Text = "Top";
            this.btnTop.UseVisualStyleBackColor = true;
            this.btnTop.Click += new System.EventHandler(this.btnTop_Click);
            // 
            // VideoJoinerThing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(215)))), ((int)(((byte)(215)))));
            this.ClientSize = new System.Drawing.Size(320, 320);
            this.Controls.Add(this.Generate);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.listVideo);
            this.Controls.Add(this.btnBottom);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnAddVideo);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.btnTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VideoJoinerThing";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Video Joiner";
            this.Load += new System.EventHandler(this.VideoJoiner_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VideoJoinerThing_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        public VideoJoinerThing()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Each chosen file goes through AddVideoFile, which selects every file it accepts. The
        /// forced selection covers a non-empty list with nothing selected, such as when every
        /// chosen file was rejected. Button states are refreshed even when the dialog is cancelled.
        /// </summary>
        private void btnAddVideo_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "Avi files (*.avi)|*.avi|All files (*.*)|*.*";
            dlg.RestoreDirectory = true;
            dlg.Multiselect = true;
            dlg.CheckFileExists = true;

            //wait for window
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                //add file to list
                for (int i = 0; i < dlg.FileNames.Length; i++)
                {
                    AddVideoFile(dlg.FileNames[i]);
                }
            }
            //force a selection
            if (listVideo.SelectedIndex == -1 && listVideo.Items.Count > 0)
            {
                listVideo.SelectedIndex = 0;
            }
            //update buttons
            UpdateButtonStatus();
        }

        /// <summary>
        /// Moves the selected item to index 0 and selects it again, so later clicks keep acting on
        /// the same item.
        /// </summary>
        private void btnTop_Click(object sender, System.EventArgs e)
        {
            int selectedIndex = listVideo.SelectedIndex;
            if (selectedIndex != -1)
            {
                object item = listVideo.Items[selectedIndex];

                listVideo.Items.RemoveAt(selectedIndex);
                listVideo.Items.Insert(0, item);
                listVideo.SelectedIndex = 0;
            }
        }

        private void btnUp_Click(object sender, System.EventArgs e)
        {
            int selectedIndex = listVideo.SelectedIndex;
            // The check against 0 makes Up do nothing on the first item or when nothing is
            // selected.
            if (selectedIndex > 0)
            {
                object item = listVideo.Items[selectedIndex];

                listVideo.Items.RemoveAt(selectedIndex);
                listVideo.Items.Insert(selectedIndex - 1, item);
                listVideo.SelectedIndex = selectedIndex - 1;
            }
        }

        private void btnDown_Click(object sender, System.EventArgs e)
        {
            int selectedIndex = listVideo.SelectedIndex;
            // On the last item the check fails and nothing moves. For example, with 3 items, index
            // 1 is removed and reinserted at 2.
            if (selectedIndex < listVideo.Items.Count - 1)
            {
                object item = listVideo.Items[selectedIndex];

                listVideo.Items.RemoveAt(selectedIndex);
                listVideo.Items.Insert(selectedIndex + 1, item);
                listVideo.SelectedIndex = selectedIndex + 1;
            }
        }

        /// <summary>
        /// Moves the selected item to the end by removing it and appending it, then selects the new
        /// last index.
        /// </summary>
        private void btnBottom_Click(object sender, System.EventArgs e)
        {
            int selectedIndex = listVideo.SelectedIndex;
            if (selectedIndex != -1)
            {
                object item = listVideo.Items[selectedIndex];

                listVideo.Items.RemoveAt(selectedIndex);
                listVideo.Items.Add(item);
                listVideo.SelectedIndex = listVideo.Items.Count - 1;
            }
        }

        /// <summary>
        /// After removal the same index is selected, which brings up the item that followed. If the
        /// last item was deleted, the one before it is selected instead. For example, deleting
        /// index 2 of 3 leaves Count 2, which is not greater than 2, so index 1 is selected.
        /// Deleting the only item leaves no selection.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            int selectedIndex = listVideo.SelectedIndex;
            if (selectedIndex != -1)
            {
                listVideo.Items.RemoveAt(selectedIndex);
                if (listVideo.Items.Count > selectedIndex)
                {
                    listVideo.SelectedIndex = selectedIndex;
                }
                else if (selectedIndex > 0)
                {
                    listVideo.SelectedIndex = selectedIndex - 1;
                }
            }
            UpdateButtonStatus();
        }

        private void Generate_Click(object sender, System.EventArgs e)
        {
            // The panel is placed at the form's origin and brought to the front so it covers the
            // list and buttons. It is stored in the field so FormClosing and RemoveGenerator can
            // reach it.
            VideoRenderingPanel renderingPanel = new VideoRenderingPanel();
            renderingPanel.Location = new System.Drawing.Point(0, 0);
            this.Controls.Add(renderingPanel); renderingPanel.BringToFront();
            this.renderingPanel = renderingPanel;
            this.Visible = true;
        }

        /// <summary>
        /// Gives each of the seven buttons its four state images from Resources.
        /// </summary>
        private void VideoJoiner_Load(object sender, System.EventArgs e)
        {
            this.btnAddVideo.BaseImage = Resources.joiner_largeButton_addVideo;
            this.btnAddVideo.DisabledImage = Resources.joiner_largeButton_addVideo_inactiveState;
            this.btnAddVideo.PressedImage = Resources.joiner_largeButton_addVideo_downState;
            this.btnAddVideo.HighlightImage = Resources.joiner_largeButton_addVideo_overState;

            this.btnDelete.BaseImage = Resources.joiner_largeButton_removeVideo;
            this.btnDelete.DisabledImage = Resources.joiner_largeButton_removeVideo_inactiveState;
            this.btnDelete.PressedImage = Resources.joiner_largeButton_removeVideo_downState;
            this.btnDelete.HighlightImage = Resources.joiner_largeButton_removeVideo_overState;

            this.btnTop.BaseImage = Resources.joiner_largeButton_moveToTop;
            this.btnTop.DisabledImage = Resources.joiner_largeButton_moveToTop_inactiveState;
            this.btnTop.PressedImage = Resources.joiner_largeButton_moveToTop_downState;
            this.btnTop.HighlightImage = Resources.joiner_largeButton_moveToTop_overState;

            this.btnBottom.BaseImage = Resources.joiner_largeButton_moveToBottom;
            this.btnBottom.DisabledImage = Resources.joiner_largeButton_moveToBottom_inactiveState;
            this.btnBottom.PressedImage = Resources.joiner_largeButton_moveToBottom_downState;
            this.btnBottom.HighlightImage = Resources.joiner_largeButton_moveToBottom_overState;

            this.btnUp.BaseImage = Resources.joiner_largeButton_moveUp;
            this.btnUp.DisabledImage = Resources.joiner_largeButton_moveUp_inactiveState;
            this.btnUp.PressedImage = Resources.joiner_largeButton_moveUp_downState;
            this.btnUp.HighlightImage = Resources.joiner_largeButton_moveUp_overState;

            this.btnDown.BaseImage = Resources.joiner_largeButton_moveDown;
            this.btnDown.DisabledImage = Resources.joiner_largeButton_moveDown_inactiveState;
            this.btnDown.PressedImage = Resources.joiner_largeButton_moveDown_downState;
            this.btnDown.HighlightImage = Resources.joiner_largeButton_moveDown_overState;

            this.Generate.BaseImage = Resources.joiner_largeButton_next;
            this.Generate.DisabledImage = Resources.joiner_largeButton_next_inactiveState;
            this.Generate.PressedImage = Resources.joiner_largeButton_next_downState;
            this.Generate.HighlightImage = Resources.joiner_largeButton_next_overState;
        }

        private void VideoJoinerThing_FormClosing(object sender, FormClosingEventArgs e)
        {
            //stop rendering
            if (renderingPanel != null) { renderingPanel.StopRendering(); }
        }

        /// <summary>
        /// A selected row fills a red strip that starts at x 72 and 8 pixels down, leaving the
        /// thumbnail area unfilled. Other rows are filled white across their whole bounds. Index is
        /// -1 when there is no item to draw, and then only the background is painted.
        /// </summary>
        private void listVideo_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            //current background
            Brush brush;
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                //red
                brush = new SolidBrush(Color.FromArgb(237, 20, 91));
                e.Graphics.FillRectangle(brush, 72, 8 + e.Bounds.Top, e.Bounds.Width - 80, e.Bounds.Height - 8);
            }
            else
            {
                //white
                e.Graphics.FillRectangle(Brushes.White, e.Bounds);
            }

            //draw item
            if (e.Index != -1)
            {
                VideoJoiner.VideoInformation item = (VideoJoiner.VideoInformation)listVideo.Items[e.Index];

                if (item.ThumbnailImage != null)
                {
                    e.Graphics.DrawImage(item.ThumbnailImage, 8 + e.Bounds.Left, 8 + e.Bounds.Top, 64, 48);
                }

                string filename = item.Filename;
                // Drops the last four characters, the extension in names like "clip.avi", which
                // becomes "clip".
                filename = filename.Substring(0, filename.Length - 4);

                // Centres the text in the row below its 8 pixel top margin. For a 56 pixel row and
                // a font 13 pixels high, this gives (56 - 13 - 8) / 2 + 8 = 25 pixels below the
                // row top.
                int yOffset = ((e.Bounds.Height - e.Font.Height - 8) / 2) + e.Bounds.Top + 8;
                Brush textBrush = Brushes.Black;

                e.Graphics.DrawString(filename, e.Font, textBrush, 85, yOffset);
            }
        }

        /// <summary>
        /// Accepted files are appended and selected. Rejected files are left out of the list and
        /// reported in an error message box.
        /// </summary>
        private void AddVideoFile(string filename)
        {
            //create info
            VideoJoiner.VideoInformation info = new VideoJoiner.VideoInformation(filename);

            if (ValidateVideo(info))
            {
                int newIndex = listVideo.Items.Add(info);
                listVideo.SelectedIndex = newIndex;
            }
            else
            {
                string message = string.Format("Sorry, the file {0} could not be added to " +
                    "the list as it has a different size or framerate than the other videos.", info.Filename);

                MessageBox.Show(message, "Error adding file", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A file without video is always rejected, and the first file into an empty list is
        /// accepted without format checks. Every later file must pass both the video and the audio
        /// comparison.
        /// </summary>
        private bool ValidateVideo(VideoInformation videoInfo)
        {
            //invalid if there isn't a video
            if (!videoInfo.AviFile.HasVideo) { return false; }

            //there isn't any other files, so everything is fine
            if (listVideo.Items.Count == 0) { return true; }

            return ValidateVideoFormat(videoInfo) && ValidateAudioFormat(videoInfo);
        }

        /// <summary>
        /// Only the first listed item that has video is compared, on height, width and frame rate,
        /// and its result is returned at once. If no listed item has video, the file is rejected.
        /// </summary>
        private bool ValidateVideoFormat(VideoInformation videoInfo)
        {
            //loop and validate
            for (int j = 0; j < listVideo.Items.Count; j++)
            {
                VideoInformation item = (VideoInformation)listVideo.Items[j];

                //compare this item with other items
                if (item.AviFile.HasVideo)
                {
                    //do some initial checks
                    if (item.AviFile.Height != videoInfo.AviFile.Height) { return false; }
                    if (item.AviFile.Width != videoInfo.AviFile.Width) { return false; }
                    if (item.AviFile.Framerate != videoInfo.AviFile.Framerate) { return false; }

                    //test passes
                    return true;
                }
            }
            //failed
            return false;
        }

        /// <summary>
        /// A file without audio is accepted. Otherwise it is compared with the first listed item
        /// that has audio, on sample rate and channel count. If no listed item has audio, the file
        /// is accepted.
        /// </summary>
        private bool ValidateAudioFormat(VideoInformation videoInfo)
        {
            //validate the file
            if (!videoInfo.AviFile.HasAudio) { return true; }

            //loop and validate
            for (int j = 0; j < listVideo.Items.Count; j++)
            {
                VideoInformation item = (VideoInformation)listVideo.Items[j];

                //compare this item with other items
                if (item.AviFile.HasAudio)
                {
                    //do some initial checks
                    if (item.AviFile.SampleRate != videoInfo.AviFile.SampleRate) { return false; }
                    if (item.AviFile.NumberOfChannels != videoInfo.AviFile.NumberOfChannels) { return false; }

                    //test passes
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Reordering and Generate need at least two items, while Delete needs one. Moves leave the
        /// count unchanged, so only adding and deleting call this.
        /// </summary>
        private void UpdateButtonStatus()
        {
            btnBottom.Enabled = listVideo.Items.Count > 1;
            btnUp.Enabled = listVideo.Items.Count > 1;
            btnDown.Enabled = listVideo.Items.Count > 1;
            btnTop.Enabled = listVideo.Items.Count > 1;
            Generate.Enabled = listVideo.Items.Count > 1;

            btnDelete.Enabled = listVideo.Items.Count >= 1;
        }

        /// <summary>
        /// Removes the given panel from the form and clears renderingPanel whichever panel was
        /// passed, so closing the form no longer calls StopRendering.
        /// </summary>
        public void RemoveGenerator(VideoRenderingPanel panel)
        {
            this.Controls.Remove(panel); renderingPanel = null;
        }

        /// <summary>
        /// Returns the list box's own item collection, so changes made through it show in the list.
        /// </summary>
        public ListBox.ObjectCollection Videos
        {
            get
            {
                return listVideo.Items;
            }
        }
    }
}
