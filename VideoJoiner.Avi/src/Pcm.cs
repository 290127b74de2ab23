namespace VideoJoiner
{
	using System;

	/// <summary>
	/// A Pulse Code Modulation (PCM) waveform is a set of integer sample data.
	/// </summary>
	public class Pcm
	{
		avifil32.PCMWAVEFORMAT	m_Format;
		Byte []	m_Data;

		/// <summary>
		/// Constructs a <see cref="Pcm"/> instance for the format and size.
		/// </summary>
		/// <param name="Format">
		/// The format of the waveform data.
		/// </param>
		/// <param name="Bytes">
		/// The number of bytes that comprise the waveform data.
		/// </param>
		public Pcm( avifil32.PCMWAVEFORMAT Format, int Bytes )
		{
			m_Format= Format;
			// The new array starts zero-filled; the conversion methods overwrite every sample
			// slot.
			m_Data= new Byte[Bytes];
		}

		/// <summary>
		/// Gets the format of the waveform data.
		/// </summary>
		public avifil32.PCMWAVEFORMAT Format
		{
			get { return m_Format; }
		}

		/// <summary>
		/// Gets an array containing the waveform data.
		/// </summary>
		public Byte[] Data
		{
			get { return m_Data; }
		}

		/// <summary>
		/// Returns a new <see cref="Pcm"/> containing audio samples at the specified sample rate.
		/// </summary>
		/// <param name="SampleRate">
		/// The desired sample rate.
		/// </param>
		/// <remarks>
		/// This method is very simplessitic, and rescamples the audio by simply taking the
		/// value of the nearest-matching sample.  Because this method does not lowpass filter,
		/// it may smear high-frequency energy across a wider frequency spectrum than its source.
		/// </remarks>
		public Pcm ConvertSampleRate( int SampleRate )
		{
			avifil32.PCMWAVEFORMAT	dstFormat;
			int						numberOfChannels;
			Pcm						dstPcm;
			int						dstIndex;
			int						dstOffset;
			int						srcIndex;
			int						i;
			double					ratio;
			int						srcIndex16;
			int						dstIndex16;

			if( Format.SampleRate==SampleRate )
			{
				// Returns this same instance rather than a copy, so the caller shares its Data
				// array.
				return this;
			}

			dstFormat= Format;
			dstFormat.SampleRate= SampleRate;
			numberOfChannels= dstFormat.NumberOfChannels;

			// Compute the sample rate conversion ratio.

			dstPcm= new Pcm(
				dstFormat,
				dstFormat.DurationToSize( Format.SizeToDuration( Data.Length ) )
				);
			// Ratio of source to destination byte lengths, which equals the ratio of sample counts
			// because both share one frame size. For example, 44100 to 22050 gives 2.0, so
			// destination sample 10 reads source sample 20.
			ratio= (double) Data.Length / (double) dstPcm.Data.Length;

			// Fill in the reframpled data.

			if( 8==dstPcm.Format.BitsPerSample )
			{
				for( dstIndex= dstPcm.Format.SizeToSamples( dstPcm.Data.Length ) - 1; 0 <= dstIndex; dstIndex-- )
				{
					// The cast truncates, so each destination sample takes the nearest earlier
					// source sample rather than rounding to the closest one.
					srcIndex= (int) ( dstIndex * ratio ) * numberOfChannels;			
					dstOffset= dstIndex * numberOfChannels;
					for( i= numberOfChannels - 1; 0 <= i; i-- )
					{
						dstPcm.Data[dstOffset + i]= Data[srcIndex + i];
					}
				}
			}
			else if( 16==dstPcm.Format.BitsPerSample )
			{
				for( dstIndex= dstPcm.Format.SizeToSamples( dstPcm.Data.Length ) - 1; 0 <= dstIndex; dstIndex-- )
				{
					srcIndex= 2 * (int) ( dstIndex * ratio ) * numberOfChannels;			
					dstOffset= 2 * dstIndex * numberOfChannels;
					for( i= numberOfChannels - 1; 0 <= i; i-- )
					{
						srcIndex16= srcIndex + i * 2;
						dstIndex16= dstOffset + i * 2;
						dstPcm.Data[dstIndex16]= Data[srcIndex16];
						dstPcm.Data[dstIndex16 + 1]= Data[srcIndex16 + 1];
					}
				}
			}
			else
			{
				// Only 8- and 16-bit data are handled. Other widths throw after the destination
				// buffer has been allocated.
				throw new Exception( string.Format( "Unexpected bits per sample value: {0}", dstPcm.Format.BitsPerSample ) );
			}

			return dstPcm;
		}

		/// <summary>
		/// Converts this <see cref="Pcm"/> instance to the designated number of bits per sample.
		/// </summary>
		/// <param name="BitsPerSample">
		/// The desired number of bits per sample.
		/// </param>
		/// <remarks>
		/// All conversion are from 8-bits/sample to 16-bits/sample or from 16-bits/sample to
		/// 8-bits/sample.
		/// </remarks>
		public Pcm ConvertBitsPerSamples( int BitsPerSample )
		{
			avifil32.PCMWAVEFORMAT	dstFormat;
			int						numberOfChannels;
			Pcm						dstPcm;
			int						dstIndex;
			int						dstOffset;
			int						srcIndex;
			int						i;

			if( Format.BitsPerSample==BitsPerSample )
			{
				// Returns this same instance when no change is needed, so its Data is shared with
				// the caller.
				return this;
			}

			dstFormat= Format;
			dstFormat.BitsPerSample= BitsPerSample;
			numberOfChannels= dstFormat.NumberOfChannels;

			// The sample count stays the same while each sample's byte width changes, for example
			// doubling from 8 to 16 bits.
			dstPcm= new Pcm(
				dstFormat,
				dstFormat.SamplesToSize( Format.SizeToSamples( Data.Length ) )
				);

			if( 8==Format.BitsPerSample )
			{
				for( dstIndex= dstFormat.SizeToSamples( dstPcm.Data.Length ) - 1; 0 <= dstIndex; dstIndex-- )
				{
					srcIndex= dstIndex * numberOfChannels;
					dstOffset= 2 * dstIndex * numberOfChannels;
					for( i= numberOfChannels - 1; 0 <= i; i-- )
					{
						dstPcm.Data[dstOffset + 2 * i]= 0;
						// 8-bit samples are unsigned, centred on 128. Subtracting 128 gives the
						// signed value, written as the high byte with a zero low byte. For
						// example, 200 becomes 72 (0x48), giving 0x4800.
						dstPcm.Data[dstOffset + 2 * i + 1]= (byte) ( Data[srcIndex + i] - 128 );
					}
				}
			}
			else if( 16==Format.BitsPerSample )
			{
				for( dstIndex= Format.SizeToSamples( Data.Length ) - 1; 0 <= dstIndex; dstIndex-- )
				{
					srcIndex= 2 * dstIndex * numberOfChannels;
					dstOffset= dstIndex * numberOfChannels;
					for( i= numberOfChannels - 1; 0 <= i; i-- )
					{
						// Keeps only the signed high byte of each 16-bit sample and shifts it back
						// to unsigned. For example, high byte 0xFF (-1) becomes 127, and 0x00
						// becomes 128.
						dstPcm.Data[dstOffset + i]= (byte) ( (sbyte) Data[srcIndex + 2 * i + 1] + 128 );
					}
				}
			}
			else
			{
				throw new Exception( string.Format( "Unexpected bits per sample value: {0}", dstPcm.Format.BitsPerSample ) );
			}

			return dstPcm;
		}

		/// <summary>
		/// Returns a new <see cref="Pcm"/> for the specified number of channels.
		/// </summary>
		/// <param name="NumberOfChannels">
		/// The desired number of channels.
		/// </param>
		/// <remarks>
		/// This method converts only between 1- and 2-channel waveforms.
		/// </remarks>
		public Pcm ConvertNumberOfChannels( int NumberOfChannels )
		{
			avifil32.PCMWAVEFORMAT	dstFormat;
			Pcm						dstPcm;
			int						dstIndex;
			int						dstOffset;
			int						srcIndex;
			int						srcValue;
			byte					value;
			int						i;

			if( Format.NumberOfChannels==NumberOfChannels )
			{
				// Returns this same instance when the channel count already matches.
				return this;
			}

			// Both source checks run before allocation, so unsupported formats fail without
			// creating a destination buffer.
			if( 8!=Format.BitsPerSample && 16!=Format.BitsPerSample )
			{
				throw new Exception( string.Format( "Unexpected bits per sample value: {0}", Format.BitsPerSample ) );
			}
			if( 1!=Format.NumberOfChannels && 2!=Format.NumberOfChannels )
			{
				throw new Exception( string.Format( "Unexpected number of channels value: {0}", Format.NumberOfChannels ) );
			}

			dstFormat= Format;
			dstFormat.NumberOfChannels= NumberOfChannels;

			// The sample count is preserved; only the bytes per sample frame change.
			dstPcm= new Pcm(
				dstFormat,
				dstFormat.SamplesToSize( Format.SizeToSamples( Data.Length ) )
				);

			if( 1==dstPcm.Format.NumberOfChannels )
			{
				if( 8==dstPcm.Format.BitsPerSample )
				{
					for( dstIndex= dstPcm.Format.SizeToSamples( dstPcm.Data.Length ) - 1; 0 <= dstIndex; dstIndex-- )
					{
						srcIndex= dstIndex * 2;
						// Removes the 128 bias from both channels, averages, then restores the
						// bias. For example, 255 and 255 give (510-256)/2+128 = 255; 0 and 0 give
						// 0.
						srcValue= ( Data[srcIndex] + Data[srcIndex + 1] - 0x100 ) / 2 + 0x80;
						dstPcm.Data[dstIndex]= (byte) Math.Max( 0, Math.Min(0xff,srcValue) );
					}
				}
				else
				{
					for( dstIndex= dstPcm.Format.SizeToSamples( dstPcm.Data.Length ) - 1; 0 <= dstIndex; dstIndex-- )
					{
						srcIndex= 2 * dstIndex * 2;
						srcValue=
							( ( (sbyte) Data[srcIndex + 1] ) << 8 )
							+ ( Data[srcIndex] )
							+ ( (sbyte) Data[srcIndex + 3] << 8 )
							+ ( Data[srcIndex + 2] )
							;
						// Halving the sum of two channel values keeps the mean inside the 16-bit
						// range, so the clamp below is only a guard.
						srcValue/= 2;
						srcValue= Math.Max( -0x8000, Math.Min(0x7fff,srcValue) );
						dstOffset= dstIndex * 2;
						dstPcm.Data[dstOffset]= (byte) ( srcValue & 0xff );
						dstPcm.Data[dstOffset + 1]= (byte) ( ( srcValue >> 8 ) & 0xff );
					}
				}
			}
			else
			{
				if( 8==dstPcm.Format.BitsPerSample )
				{
					for( dstIndex= dstPcm.Format.SizeToSamples( dstPcm.Data.Length ) - 1; 0 <= dstIndex; dstIndex-- )
					{
						srcIndex= dstIndex;
						dstOffset= dstIndex * 2;
						// Each 8-bit mono byte is copied into both the left and right channel.
						value= Data[srcIndex];
						dstPcm.Data[dstOffset + 0]= value;
						dstPcm.Data[dstOffset + 1]= value;
					}
				}
				else
				{
					for( i= dstPcm.Format.SizeToSamples( dstPcm.Data.Length ) - 1; 0 <= i; i-- )
					{
						srcIndex= 2 * i;
						dstIndex= 2 * i * 2;
						// Each 16-bit mono sample is copied unchanged into both stereo channels,
						// two bytes apiece.
						value= Data[srcIndex];
						
						dstPcm.Data[dstIndex + 0]= value;
						dstPcm.Data[dstIndex + 1]= Data[srcIndex + 1];
						dstPcm.Data[dstIndex + 2]= value;
						dstPcm.Data[dstIndex + 3]= Data[srcIndex + 1];
					}
				}
			}

			return dstPcm;
		}
	}


}
