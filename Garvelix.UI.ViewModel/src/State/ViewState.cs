/*
 * Holds five scene view toggles, all starting true. The Set methods only forward a request to
 * ApiManager once it is initialised, and never update the matching properties. The properties have
 * public setters that store the value for binding without calling the API. Keeping the two in step
 * therefore depends on code that assigns the properties separately, for example after the API
 * reports the new mode.
 */
using System;

using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.Library;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.State
{
	public class ViewState : BaseNotify
	{
		#region Data.

		private readonly NotifyMember<Boolean> m_IsLit;
		private readonly NotifyMember<Boolean> m_AreCamerasVisible;
		private readonly NotifyMember<Boolean> m_AreLightsVisible;
		private readonly NotifyMember<Boolean> m_AreEffectsVisible;
		private readonly NotifyMember<Boolean> m_AreInvisibleVisible;

		#endregion

		#region Constructors.

		public ViewState()
		{
			m_IsLit = new NotifyMember<Boolean>(this, "IsLit", true);
			m_AreCamerasVisible = new NotifyMember<Boolean>(this, "AreCamerasVisible", true);
			m_AreLightsVisible = new NotifyMember<Boolean>(this, "AreLightsVisible", true);
			m_AreEffectsVisible = new NotifyMember<Boolean>(this, "AreEffectsVisible", true);
			m_AreInvisibleVisible = new NotifyMember<Boolean>(this, "AreInvisibleVisible", true);
		}

		#endregion

		#region Light/Camera/Effect visibility.

		/// <summary>
		/// IsLit is left unchanged here; it stays at its old value until its setter is called.
		/// </summary>
		public void SetIsLit(Boolean isLit)
		{
			if (ApiManager.IsInitialised)
				ApiManager.SetLitMode(isLit);
		}

		public void SetCamerasVisible(Boolean isVisible)
		{
			if (ApiManager.IsInitialised)
				ApiManager.SetCamerasVisible(isVisible);
		}

		public void SetLightsVisible(Boolean isVisible)
		{
			if (ApiManager.IsInitialised)
				ApiManager.SetLightsVisible(isVisible);
		}

		public void SetEffectsVisible(Boolean isVisible)
		{
			if (ApiManager.IsInitialised)
				ApiManager.SetEffectsVisible(isVisible);
		}

		public void SetInvisibleVisible(Boolean isVisible)
		{
			if (ApiManager.IsInitialised)
				ApiManager.SetInvisibleVisible(isVisible);
		}
		
		#endregion
	
		#region Properties.

		/// <summary>
		/// Assigning here changes only the stored value and raises change notification through
		/// NotifyMember; no request reaches the API.
		/// </summary>
		public Boolean IsLit
		{
			get { return m_IsLit.Value; }
			set { m_IsLit.Value = value; }
		}

		public Boolean AreCamerasVisible
		{
			get { return m_AreCamerasVisible.Value; }
			set { m_AreCamerasVisible.Value = value; }
		}

		public Boolean AreLightsVisible
		{
			get { return m_AreLightsVisible.Value; }
			set { m_AreLightsVisible.Value = value; }
		}

		public Boolean AreEffectsVisible
		{
			get { return m_AreEffectsVisible.Value; }
			set { m_AreEffectsVisible.Value = value; }
		}

		public Boolean AreInvisibleVisible
		{
			get { return m_AreInvisibleVisible.Value; }
			set { m_AreInvisibleVisible.Value = value; }
		}

		#endregion
	}
}
