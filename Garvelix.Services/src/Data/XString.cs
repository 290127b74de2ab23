using System;
using System.Xml.Serialization;

namespace Garvelix.Services.Data
{
	/// <summary>
	/// Wraps a string as the XML attribute Data and converts implicitly to and from String. A null
	/// Data reads as an empty string from ToString and as Length 0.
	/// </summary>
	public class XString {
	    public XString() { }

	    public XString(String value) {
	        Data = value;
	    }

	    static public implicit operator XString(String rhs) {
	        return new XString(rhs);
	    }

	    /// <summary>
	    /// Returns Data unchanged, so a null Data gives null here, unlike ToString; rhs itself must
	    /// be non-null.
	    /// </summary>
	    static public implicit operator String (XString rhs) {
	        return rhs.Data;
	    }

	    [XmlAttribute]
	    public string Data { get; set; }

	    [XmlIgnore]
	    public int Length { get { if (Data == null) { return 0; } else { return Data.Length; } } }

	    public override string ToString()
	    {
	        if(Data == null) {
	            return String.Empty;
	        }
	        return Data;
	    }
	}
}
