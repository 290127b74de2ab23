/*
 * Detects design mode from the design-mode property's default metadata, so no element instance is
 * needed.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace Garvelix.UI.Library
{
	public static class Utilities
	{
		public static Boolean IsInDesignMode
		{
			get
			{
				return (Boolean)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
			}
		}
	}
}
