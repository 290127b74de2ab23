/*
 * Wraps one source video. Assigning a full path stores the bare file name, opens the file as an
 * Avi and takes frame 0 as its thumbnail. ToString yields the bare name, so lists can display the
 * video by it.
 */
using System.Drawing;
using System.IO;

namespace VideoJoiner
{
	class VideoInformation
	{
		private string m_FullFilename;
		private string m_Filename;
		private Bitmap m_ThumbnailImage;

		private Avi m_AVIFile;

		public VideoInformation()
		{
		}
		public VideoInformation(string Filename)
		{
			this.FullFilename = Filename;
		}
		public override string ToString()
		{
			return this.Filename;
		}
		public string FullFilename
		{
			get 
			{ 
				return m_FullFilename; 
			}
			// The parameterless constructor skips this setter, which leaves Filename, AviFile and
			// the thumbnail null.
			set 
			{
				m_FullFilename = value;
				m_Filename = Path.GetFileName(m_FullFilename);
				m_AVIFile = Avi.FromFile(m_FullFilename);
				m_ThumbnailImage = m_AVIFile.GetFrameBitmap(0);
			}
		}
		public string Filename
		{
			get { return m_Filename; }
		}
		public Bitmap ThumbnailImage
		{
			get { return m_ThumbnailImage; }
			set { m_ThumbnailImage = value; }
		}
		public Avi AviFile
		{
			get { return this.m_AVIFile; }
		}
	}
}
