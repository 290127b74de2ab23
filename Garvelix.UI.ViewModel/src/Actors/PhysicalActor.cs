/*
 * Base view model for actors that exist physically in the scene and can be chosen, grouped,
 * locked, driven, looked at and moved to. Each state value lives in a NotifyMember bound to this
 * instance and to the name of the property it backs. Action methods such as Choose, Group and Lock
 * only ask ApiManager to do the work, and do nothing while the API is not initialised. The state
 * properties are only changed through their setters. The four driving values are the exception:
 * changing any of them pushes all four back to the API through SyncDrivingState. EditCommands and
 * ContextMenuCommands rebuild their command lists from the current state on every read, and
 * subclasses fill the Prepare and Direct submenus by overriding two hooks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;

using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Actors
{
	[DebuggerDisplay("Label = {Label}, TypeID = {TypeID}, ItemID = {ItemID}, ID = {ID}")]
	public abstract class PhysicalActor : Actor
	{
		#region Data.

		/// <summary>
		/// Every field is readonly and created in the constructor, so each property getter can read
		/// its wrapper without a null check.
		/// </summary>
		private readonly NotifyMember<Boolean> m_IsChoosable;
		private readonly NotifyMember<Boolean> m_IsChosen;

		private readonly NotifyMember<Boolean> m_IsGroupable;
		private readonly NotifyMember<Boolean> m_CanGroup;
		private readonly NotifyMember<Boolean> m_CanUngroup;
		/// <summary>
		/// Null while the actor belongs to no group; IsGrouped reads it.
		/// </summary>
		private readonly NotifyMember<Group> m_GroupActor;

		private readonly NotifyMember<Boolean> m_IsLockable;
		private readonly NotifyMember<Boolean> m_IsLocked;

		private readonly NotifyMember<Boolean> m_IsDrivable;
		private readonly NotifyMember<Double> m_DrivingMovementSpeed;
		private readonly NotifyMember<Double> m_DrivingRotationSpeed;
		private readonly NotifyMember<Double> m_DrivingAccelTime;
		private readonly NotifyMember<Double> m_DrivingGravityScale;

		#endregion

		#region Constructors.

		public PhysicalActor(String actorID, ActorTypeID typeID, Int32 itemID, String icon) :
			base(actorID, typeID, itemID, icon)
		{
			m_IsChoosable = new NotifyMember<Boolean>(this, "IsChoosable", false);
			m_IsChosen = new NotifyMember<Boolean>(this, "IsChosen", false);

			m_IsGroupable = new NotifyMember<Boolean>(this, "IsGroupable", false);
			m_CanGroup = new NotifyMember<Boolean>(this, "CanGroup", false);
			m_CanUngroup = new NotifyMember<Boolean>(this, "CanUngroup", false);
			m_GroupActor = new NotifyMember<Group>(this, "GroupActor", null);

			m_IsLockable = new NotifyMember<Boolean>(this, "IsLockable", false, "IsLocked");
			// CanLock and CanUnlock are passed along because both are computed from IsLocked and
			// have no backing member of their own.
			m_IsLocked = new NotifyMember<Boolean>(this, "IsLocked", false, "CanLock", "CanUnlock");

			m_IsDrivable = new NotifyMember<Boolean>(this, "IsDrivable", false);
			m_DrivingMovementSpeed = new NotifyMember<Double>(this, "DrivingMovementSpeed", 0);
			m_DrivingRotationSpeed = new NotifyMember<Double>(this, "DrivingRotationSpeed", 0);
			m_DrivingAccelTime = new NotifyMember<Double>(this, "DrivingAccelTime", 0);
			m_DrivingGravityScale = new NotifyMember<Double>(this, "DrivingGravityScale", 0);

			// Each can-execute predicate reads the live property, so a command's enabled state
			// follows whatever value was last assigned.
			ChooseCommand = new DelegateCommand(Choose, () => IsChoosable);

			GroupCommand = new DelegateCommand(Group, () => CanGroup);
			UngroupCommand = new DelegateCommand(Ungroup, () => CanUngroup);

			LockCommand = new DelegateCommand(Lock, () => CanLock);
			UnlockCommand = new DelegateCommand(Unlock, () => CanUnlock);

			LookAtCommand = new DelegateCommand(LookAt, () => CanLookAt);
			MoveToCommand = new DelegateCommand(MoveTo, () => CanMoveTo);

			// Only the four driving values are observed here; IsDrivable has no handler, so
			// toggling it sends nothing to the API.
			m_DrivingMovementSpeed.Changed += DrivingMovementSpeed_Changed;
			m_DrivingRotationSpeed.Changed += DrivingRotationSpeed_Changed;
			m_DrivingAccelTime.Changed += DrivingAccelTime_Changed;
			m_DrivingGravityScale.Changed += DrivingGravityScale_Changed;
		}

		#endregion

		#region Choosable.

		/// <summary>
		/// Only requests selection by ID; IsChosen is not touched here and changes only when its
		/// setter is called.
		/// </summary>
		public void Choose()
		{
			if (ApiManager.IsInitialised)
				ApiManager.SelectActor(ID);
		}

		public Boolean IsChoosable
		{
			get { return m_IsChoosable.Value; }
			set { m_IsChoosable.Value = value; }
		}

		public Boolean IsChosen
		{
			get { return m_IsChosen.Value; }
			set { m_IsChosen.Value = value; }
		}

		#endregion

		#region Overridden Boolean properties.

		/// <summary>
		/// A permanently grouped actor cannot be edited, cut or deleted on its own. Otherwise the
		/// answer comes from Actor. CanCopy is not overridden, so copying stays as Actor decides.
		/// </summary>
		public override Boolean CanShowEditDialog
		{
			get
			{
				if (IsGrouped)
					return false;

				return base.CanShowEditDialog;
			}
		}

		public override Boolean CanCut
		{
			get
			{
				if (IsGrouped)
					return false;

				return base.CanCut;
			}
		}

		public override Boolean CanDelete
		{
			get
			{
				if (IsGrouped)
					return false;

				return base.CanDelete;
			}
		}

		#endregion

		#region Groupable.

		/// <summary>
		/// Starting with an empty delegate lets the setter raise the event without a null check.
		/// </summary>
		public event EventHandler IsGroupedChanged = delegate { };

		public void Group()
		{
			if (ApiManager.IsInitialised)
				ApiManager.GroupActor(ID);
		}

		public void Ungroup()
		{
			if (ApiManager.IsInitialised)
				ApiManager.UngroupActor(ID);
		}

		public Boolean IsGroupable
		{
			get { return m_IsGroupable.Value; }
			set { m_IsGroupable.Value = value; }
		}

		public Boolean CanGroup
		{
			get { return m_CanGroup.Value; }
			set { m_CanGroup.Value = value; }
		}

		public Boolean CanUngroup
		{
			get { return m_CanUngroup.Value; }
			set { m_CanUngroup.Value = value; }
		}

		/// <summary>
		/// IsGroupedChanged fires on every assignment, even if the value is unchanged or the group
		/// is not permanent, so listeners must re-read IsGrouped themselves.
		/// </summary>
		public Group GroupActor
		{
			get { return m_GroupActor.Value; }
			set
			{
				m_GroupActor.Value = value;
				IsGroupedChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Membership alone is not enough: a non-null group whose IsPermanent is false still counts
		/// as ungrouped, and the edit, cut, delete and direct checks then stay open.
		/// </summary>
		public Boolean IsGrouped
		{
			get
			{
				var group = GroupActor;
				return (group != null && group.IsPermanent);
			}
		}

		#endregion

		#region Lockable.

		public void Lock()
		{
			if (ApiManager.IsInitialised)
				ApiManager.LockActor(ID);
		}

		public void Unlock()
		{
			if (ApiManager.IsInitialised)
				ApiManager.UnlockActor(ID);
		}

		public Boolean IsLockable
		{
			get { return m_IsLockable.Value; }
			set { m_IsLockable.Value = value; }
		}

		public Boolean IsLocked
		{
			get { return m_IsLocked.Value; }
			set { m_IsLocked.Value = value; }
		}

		/// <summary>
		/// For example, IsLockable true and IsLocked false gives CanLock true and CanUnlock false.
		/// If IsLockable is false, both are false whatever IsLocked holds.
		/// </summary>
		public Boolean CanLock
		{
			get { return (IsLockable && (!IsLocked)); }
		}

		public Boolean CanUnlock
		{
			get { return (IsLockable && IsLocked); }
		}

		#endregion

		#region Drivable.

		public Boolean IsDrivable
		{
			get { return m_IsDrivable.Value; }
			set { m_IsDrivable.Value = value; }
		}

		public Double DrivingMovementSpeed
		{
			get { return m_DrivingMovementSpeed.Value; }
			set { m_DrivingMovementSpeed.Value = value; }
		}

		public Double DrivingRotationSpeed
		{
			get { return m_DrivingRotationSpeed.Value; }
			set { m_DrivingRotationSpeed.Value = value; }
		}

		public Double DrivingAccelTime
		{
			get { return m_DrivingAccelTime.Value; }
			set { m_DrivingAccelTime.Value = value; }
		}

		public Double DrivingGravityScale
		{
			get { return m_DrivingGravityScale.Value; }
			set { m_DrivingGravityScale.Value = value; }
		}

		#endregion

		#region Lookable.

		public void LookAt()
		{
			if (ApiManager.IsInitialised)
				ApiManager.LookAtActor(ID);
		}

		public void MoveTo()
		{
			if (ApiManager.IsInitialised)
				ApiManager.MoveToActor(ID);
		}

		/// <summary>
		/// Decided by TypeID alone, so an actor whose type is ActorTypeID.Environment gets neither
		/// Look At nor Move To.
		/// </summary>
		public Boolean CanLookAt
		{
			get { return (TypeID != ActorTypeID.Environment); }
		}

		public Boolean CanMoveTo
		{
			get { return (TypeID != ActorTypeID.Environment); }
		}

		#endregion

		#region Commands.

		public ICommand ChooseCommand { get; private set; }

		public ICommand GroupCommand { get; private set; }
		public ICommand UngroupCommand { get; private set; }

		public ICommand LockCommand { get; private set; }
		public ICommand UnlockCommand { get; private set; }

		public ICommand LookAtCommand { get; private set; }
		public ICommand MoveToCommand { get; private set; }

		#endregion

		#region Commands IEnumerable.

		/// <summary>
		/// A new array is built on every read. Group, Ungroup and Delete take their visibility from
		/// the state at that moment, while Reset To Defaults and Delete are marked primary.
		/// </summary>
		public override IEnumerable<ICommand> EditCommands
		{
			get
			{
				var commands = new ICommand[]
				{
					new ButtonCommand { Label = "BUTTON_GROUP", Command = GroupCommand, IsVisible = CanGroup },
					new ButtonCommand { Label = "BUTTON_UNGROUP", Command = UngroupCommand, IsVisible = CanUngroup },

					new ButtonCommand { Label = "BUTTON_RESET_TO_DEFAULTS", Command = ResetToDefaultsCommand, IsPrimary = true },

					new ButtonCommand { Label = "BUTTON_DELETE", Command = DeleteCommand, IsPrimary = true, IsVisible = CanDelete }
				};

				return commands;
			}
		}

		#endregion

		#region IEnumerable ContextMenuCommands.

		/// <summary>
		/// A fresh list is built on every read. Each optional section is added only when its
		/// condition holds and is followed by a separator, while Cut, Copy and Delete always close
		/// the menu with no separator after them.
		/// </summary>
		public override IEnumerable<IMenuItem> ContextMenuCommands
		{
			get
			{
				var list = new List<IMenuItem>();

				// Edit dialog.
				if (CanShowEditDialog)
				{
					list.Add(CreateContextMenuItem("EDIT", ShowEditDialogCommand, "Edit/Edit_small"));
					list.Add(Separator.Instance);
				}

				// Look At and MoveTo.
				if (CanLookAt || CanMoveTo)
				{
					if (CanLookAt)
						list.Add(CreateContextMenuItem("LOOK_AT", LookAtCommand, "View/LookAt_small"));
					if (CanMoveTo)
						list.Add(CreateContextMenuItem("MOVE_TO", MoveToCommand, "View/MoveTo"));

					list.Add(Separator.Instance);
				}

				// Groupable/Lockable.
				if (IsGroupable || IsLockable)
				{
					// Group and Ungroup are both listed whenever the actor is groupable; which of
					// them is enabled is left to their commands' CanGroup and CanUngroup checks.
					if (IsGroupable)
					{
						list.Add(CreateContextMenuItem("GROUP", GroupCommand, "Edit/Group"));
						list.Add(CreateContextMenuItem("UNGROUP", UngroupCommand, "Edit/Ungroup"));
					}

					if (IsLockable)
					{
						list.Add(CreateContextMenuItem("LOCK", LockCommand, "Edit/Lock_small"));
						list.Add(CreateContextMenuItem("UNLOCK", UnlockCommand, "Edit/Unlock_small"));
					}

					list.Add(Separator.Instance);
				}

				// Prepare/Direct menus.
				var prepareMenuItems = GetPrepareContextMenuItems();
				var directMenuItems = GetDirectContextMenuItems();

				// The two submenus are added together when either has items, so one of them can
				// appear empty.
				if (!prepareMenuItems.IsEmpty() || !directMenuItems.IsEmpty())
				{
					var prepareMenu = CreateContextMenuSubMenu("PREPARE");
					prepareMenu.Items.AddRange(prepareMenuItems);
					list.Add(prepareMenu);

					var directMenu = CreateContextMenuSubMenu("DIRECT");
					directMenu.Items.AddRange(directMenuItems);
					list.Add(directMenu);

					list.Add(Separator.Instance);
				}

				// Cut/Copy/Delete.
				list.Add(CreateContextMenuItem("CUT", CutCommand, "Edit/Cut"));
				list.Add(CreateContextMenuItem("COPY", CopyCommand, "Edit/Copy"));
				list.Add(CreateContextMenuItem("DELETE", DeleteCommand, "Edit/Delete"));

				return list;
			}
		}

		/// <summary>
		/// The default hooks yield nothing, so a plain PhysicalActor shows no Prepare or Direct
		/// submenus.
		/// </summary>
		protected virtual IEnumerable<IMenuItem> GetPrepareContextMenuItems()
		{
			yield break;
		}

		protected virtual IEnumerable<IMenuItem> GetDirectContextMenuItems()
		{
			yield break;
		}

		#endregion

		#region DrivingChanged handlers.

		/// <summary>
		/// All four handlers send the full set of driving values, not just the one that changed.
		/// </summary>
		private void DrivingMovementSpeed_Changed(Object sender, ChangedEventArgs<Double> e)
		{
			SyncDrivingState();
		}

		private void DrivingRotationSpeed_Changed(Object sender, ChangedEventArgs<Double> e)
		{
			SyncDrivingState();
		}

		private void DrivingAccelTime_Changed(Object sender, ChangedEventArgs<Double> e)
		{
			SyncDrivingState();
		}

		private void DrivingGravityScale_Changed(Object sender, ChangedEventArgs<Double> e)
		{
			SyncDrivingState();
		}

		/// <summary>
		/// Nothing is sent until both this actor and ApiManager are initialised, or while
		/// ApiManager reports IsInHandler. A value changed in any of those states is not re-sent
		/// later unless another driving value changes.
		/// </summary>
		protected void SyncDrivingState()
		{
			if (IsInitialised && ApiManager.IsInitialised && (!ApiManager.IsInHandler))
			{
				// The doubles are narrowed to Single for the API, so values beyond float precision
				// are rounded.
				ApiManager.SetActorDriving(ID,
						(Single)DrivingMovementSpeed,
						(Single)DrivingRotationSpeed,
						(Single)DrivingAccelTime,
						(Single)DrivingGravityScale);
			}
		}

		#endregion
	}
}
