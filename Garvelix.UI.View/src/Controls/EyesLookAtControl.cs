namespace Garvelix.UI.View.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	using Garvelix.UI.Library.Math;

	/// <summary>
	/// A control that represents a generic 2 degree of freedom eyes look at control.
	/// </summary>
	public class EyesLookAtControl : LookAtControl
	{
	}
}
