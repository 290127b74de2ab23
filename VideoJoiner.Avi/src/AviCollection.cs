/*
 * Holds Avi objects in a CollectionBase list behind typed wrappers, and reports the format values
 * that every item in it shares. Each analysis property walks the items in order and takes the
 * first item's value. It returns a sentinel (-1, or null for Codec) as soon as an item disagrees,
 * and also when the collection is empty, so callers can check for one common format before
 * joining. Filename finds an item by its path, and OnValidate keeps non-Avi objects out of the
 * list.
 */
using System;
using System.Collections;

namespace VideoJoiner
{
    /// <summary>
    /// Provides a collection of Avi files.
    /// </summary>
    public class AviCollection : CollectionBase
    {
        #region Indexers and Setters

        /// <summary>
        /// Returns the Avi by index.
        /// </summary>
        public Avi this[Int32 index]
        {
            // Every stored item has passed OnValidate, so the cast succeeds; an item stored as
            // null comes back as null.
            get { return (Avi)List[index]; }
            set { List[index] = value; }
        }

        public Int32 Add(Avi value)
        {
            // Returns the index where the item was placed; OnValidate runs first and throws
            // ArgumentException for a value that is not an Avi.
            return List.Add(value);
        }
        public Int32 IndexOf(Avi value)
        {
            return List.IndexOf(value);
        }
        public void Insert(Int32 index, Avi value)
        {
            List.Insert(index, value);
        }
        public void Remove(Avi value)
        {
            List.Remove(value);
        }
        public Boolean Contains(Avi value)
        {
            return List.Contains(value);
        }

        #endregion
        #region Analysis

        public Int32 Width
        {
            get
            {
                // -1 means "no value yet". E.g. widths 640, 640, 320 give 640 after the second
                // item and -1 at the third; an empty collection also gives -1.
                Int32 width = -1;
                foreach (Avi avi in this)
                    if (-1 == width)
                        width = avi.Width;
                    else if (width != avi.Width)
                        return -1;
                return width;
            }
        }

        public Int32 Height
        {
            get
            {
                Int32 height = -1;
                foreach (Avi avi in this)
                    if (-1 == height)
                        height = avi.Height;
                    else if (height != avi.Height)
                        return -1;
                return height;
            }
        }

        public double Framerate
        {
            get
            {
                // Framerates are compared as exact doubles, so 25.0 and 24.999 count as different
                // and give -1.
                double framerate = -1;
                foreach (Avi avi in this)
                    if (-1 == framerate)
                        framerate = avi.Framerate;
                    else if (framerate != avi.Framerate)
                        return -1;
                return framerate;
            }
        }

        public string Codec
        {
            get
            {
                // null plays the part of -1 here; string != compares by value with ordinal,
                // case-sensitive rules.
                string codec = null;
                foreach (Avi avi in this)
                    if (null == codec)
                        codec = avi.Codec;
                    else if (codec != avi.Codec)
                        return null;
                return codec;
            }
        }

        public Int32 Quality
        {
            get
            {
                Int32 quality = -1;
                foreach (Avi avi in this)
                    if (-1 == quality)
                        quality = avi.Quality;
                    else if (quality != avi.Quality)
                        return -1;
                return quality;
            }
        }

        public Int32 SampleRate
        {
            get
            {
                Int32 sampleRate = -1;
                foreach (Avi avi in this)
                    if (-1 == sampleRate)
                        sampleRate = avi.SampleRate;
                    else if (sampleRate != avi.SampleRate)
                        return -1;
                return sampleRate;
            }
        }

        public Int32 BitsPerSample
        {
            get
            {
                Int32 bitsPerSample = -1;
                foreach (Avi avi in this)
                    if (-1 == bitsPerSample)
                        bitsPerSample = avi.BitsPerSample;
                    else if (bitsPerSample != avi.BitsPerSample)
                        return -1;
                return bitsPerSample;
            }
        }

        public Int32 NumberOfChannels
        {
            get
            {
                Int32 numberOfChannels = -1;
                foreach (Avi avi in this)
                    if (-1 == numberOfChannels)
                        numberOfChannels = avi.NumberOfChannels;
                    else if (numberOfChannels != avi.NumberOfChannels)
                        return -1;
                return numberOfChannels;
            }
        }

        /// <summary>
        /// This is not an accepted indexer because of confusion with the
        /// Avi collection index above.
        /// </summary>
        public Avi Filename(string Filename)
        {
            // Returns the first Avi whose Filename equals the argument exactly (ordinal,
            // case-sensitive), so later duplicates are never returned; null when nothing matches.
            foreach (Avi avi in this)
                if (avi.Filename == Filename)
                    return avi;
            return null;
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// CollectionBase calls this before its list adds, inserts, sets or removes an item.
        /// </summary>
        protected override void OnValidate(Object value)
        {
            // The runtime type must be exactly the one found by name, so a subclass of Avi is
            // rejected; null passes this check.
            if (value != null
                    && value.GetType() != System.Type.GetType("VideoJoiner.Avi"))
                throw new ArgumentException("value must be of type Avi.", "value");
        }
        #endregion
        #region Constructors

        public AviCollection()
        { }
        #endregion
    }
}
