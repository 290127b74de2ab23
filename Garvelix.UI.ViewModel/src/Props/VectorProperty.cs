/*
 * Three-axis property where each axis has its own minimum, maximum, value and a fixed default. An
 * axis counts as visible only when its minimum is below its maximum, and its slider steps are one
 * hundredth and one tenth of its range. Setting an axis clamps the value to that axis's bounds.
 * When the property is linked, the same offset moves all three axes; otherwise only that axis
 * moves. The full vector is then sent to the engine. Linking has an effect only on scale
 * properties.
 */
using System.Diagnostics;

using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Data;

using Garvelix.UI.Library;
using Garvelix.UI.Library.Extensions;

namespace Garvelix.UI.ViewModel.Props
{
    [DebuggerDisplay("Label = {Label}, X = {X}, Y = {Y}, Z = {Z}")]
    public class VectorProperty : BaseProperty
    {
        #region Construction

        public VectorProperty(IProperties owner, string propertyID, PropertyTypeID typeID, string label, PropertyGroup group, int sortOrder, bool hasValue, bool hasDefaultValue, double minX, double maxX, double x, double defaultX, double minY, double maxY, double y, double defaultY, double minZ, double maxZ, double z, double defaultZ, bool isLinked)
            : base(owner, propertyID, typeID, label, group, sortOrder, hasValue, hasDefaultValue)
        {
            m_MinimumX = minX;
            m_MaximumX = maxX;
            m_X = x;
            m_DefaultX = defaultX;

            m_MinimumY = minY;
            m_MaximumY = maxY;
            m_Y = y;
            m_DefaultY = defaultY;

            m_MinimumZ = minZ;
            m_MaximumZ = maxZ;
            m_Z = z;
            m_DefaultZ = defaultZ;

            m_IsLinked = isLinked;
        }

        #endregion

        #region Properties

        public override bool HasLabel { get { return false; } }

        /// <summary>
        /// Hidden when no axis has a non-empty range, even if the base would show it.
        /// </summary>
        public override bool IsVisible { get { return (IsXVisible || IsYVisible || IsZVisible) && base.IsVisible; } }

        /// <summary>
        /// Equal minimum and maximum hide the axis; the same rule applies to Y and Z.
        /// </summary>
        public bool IsXVisible { get { return MinimumX < MaximumX; } }

        public double MinimumX
        {
            set
            {
                if (m_MinimumX != value)
                {
                    m_MinimumX = value;
                    // The listed names all derive from the bounds, so each is re-announced. The
                    // current X is not re-clamped here.
                    NotifyChanged("MinimumX", "IsXVisible", "SmallChangeX", "LargeChangeX", "IsVisible");
                }
            }
            get { return m_MinimumX; }
        }

        public double MaximumX
        {
            set
            {
                if (m_MaximumX != value)
                {
                    m_MaximumX = value;
                    NotifyChanged("MaximumX", "IsXVisible", "SmallChangeX", "LargeChangeX", "IsVisible");
                }
            }
            get { return m_MaximumX; }
        }

        /// <summary>
        /// A range of 0 to 50 gives 0.5 here and 5 for the large step.
        /// </summary>
        public double SmallChangeX { get { return (MaximumX - MinimumX) / 100.0; } }

        public double LargeChangeX { get { return (MaximumX - MinimumX) / 10.0; } }

        public double X
        {
            set
            {
                // Clamping comes before the comparison, so a request that clamps to the current X
                // does nothing.
                value = value.Clamp(m_MinimumX, m_MaximumX);

                if (m_X != value)
                {
                    // When sync is suspended, each axis is set on its own even if linked.
                    if (IsLinked && !IsEngineSyncSuspended)
                    {
                        // Example: X 1.0 → 1.5 with Y 2 and Z 3 gives an offset of 0.5, moving Y
                        // to 2.5 and Z to 3.5.
                        var offset = value - m_X;

                        OffsetXYZ(offset);
                    }
                    else
                    { 
                        m_X = value;
                        NotifyChanged("X");
                    }

                    // X, Y and Z are read after any offset, so the engine gets the whole vector.
                    // This call also happens when OffsetXYZ cut the offset to zero and nothing
                    // moved.
                    if (!IsEngineSyncSuspended && ApiManager.IsInitialised)
                        ApiManager.SetVectorProperty(ID, (float)X, (float)Y, (float)Z);
                }
            }
            get { return m_X; }
        }

        public double DefaultX { get { return m_DefaultX; } }

        public bool IsYVisible { get { return MinimumY < MaximumY; } }

        public double MinimumY
        {
            set
            {
                if (m_MinimumY != value)
                {
                    m_MinimumY = value;
                    NotifyChanged("MinimumY", "IsYVisible", "SmallChangeY", "LargeChangeY", "IsVisible");
                }
            }
            get { return m_MinimumY; }
        }

        public double MaximumY
        {
            set
            {
                if (m_MaximumY != value)
                {
                    m_MaximumY = value;
                    NotifyChanged("MaximumY", "IsYVisible", "SmallChangeY", "LargeChangeY", "IsVisible");
                }
            }
            get { return m_MaximumY; }
        }

        public double SmallChangeY { get { return (MaximumY - MinimumY) / 100.0; } }

        public double LargeChangeY { get { return (MaximumY - MinimumY) / 10.0; } }

        public double Y
        {
            set
            {
                value = value.Clamp(m_MinimumY, m_MaximumY);

                // Same steps as the X setter, applied from the Y axis.
                if (m_Y != value)
                {
                    if (IsLinked && !IsEngineSyncSuspended)
                    {
                        var offset = value - m_Y;

                        OffsetXYZ(offset);
                    }
                    else
                    {
                        m_Y = value;
                        NotifyChanged("Y");
                    }

                    if (!IsEngineSyncSuspended && ApiManager.IsInitialised)
                        ApiManager.SetVectorProperty(ID, (float)X, (float)Y, (float)Z);
                }
            }
            get { return m_Y; }
        }

        public double DefaultY { get { return m_DefaultY; } }

        public bool IsZVisible { get { return MinimumZ < MaximumZ; } }

        public double MinimumZ
        {
            set
            {
                if (m_MinimumZ != value)
                {
                    m_MinimumZ = value;
                    NotifyChanged("MinimumZ", "IsZVisible", "SmallChangeZ", "LargeChangeZ", "IsVisible");
                }
            }
            get { return m_MinimumZ; }
        }

        public double MaximumZ
        {
            set
            {
                if (m_MaximumZ != value)
                {
                    m_MaximumZ = value;
                    NotifyChanged("MaximumZ", "IsZVisible", "SmallChangeZ", "LargeChangeZ", "IsVisible");
                }
            }
            get { return m_MaximumZ; }
        }

        public double SmallChangeZ { get { return (MaximumZ - MinimumZ) / 100.0; } }

        public double LargeChangeZ { get { return (MaximumZ - MinimumZ) / 10.0; } }

        public double Z
        {
            set
            {
                value = value.Clamp(m_MinimumZ, m_MaximumZ);

                // Same steps as the X setter, applied from the Z axis.
                if (m_Z != value)
                {
                    if (IsLinked && !IsEngineSyncSuspended)
                    {
                        var offset = value - m_Z;

                        OffsetXYZ(offset);
                    }
                    else
                    {
                        m_Z = value;
                        NotifyChanged("Z");
                    }

                    if (!IsEngineSyncSuspended && ApiManager.IsInitialised)
                        ApiManager.SetVectorProperty(ID, (float)X, (float)Y, (float)Z);
                }
            }
            get { return m_Z; }
        }

        public double DefaultZ { get { return m_DefaultZ; } }

        public bool IsLinkable { get { return IsScaleProperty; } }

        public bool IsLinked
        {
            set
            {
                if (m_IsLinked != value)
                {
                    m_IsLinked = value;
                    NotifyChanged("IsLinked");
                }
            }
            // The stored flag matters only while IsLinkable is true; the setter stores a value
            // either way but notifies only IsLinked.
            get { return IsLinkable && m_IsLinked; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shrinks the offset so that no axis leaves its bounds. With X 0.9, Y 0.5 and Z 0, each
        /// with a maximum of 1, a request of +0.3 is cut to 0.1 by X, and all three move by 0.1. If
        /// any axis is already at its bound in that direction, nothing moves, including the axis
        /// that was set.
        /// </summary>
        private void OffsetXYZ(double offset)
        {
            // Only apply offset if it won't transgress the minimum or maximum.
            offset = offset.Clamp(m_MinimumX - m_X, m_MaximumX - m_X);
            offset = offset.Clamp(m_MinimumY - m_Y, m_MaximumY - m_Y);
            offset = offset.Clamp(m_MinimumZ - m_Z, m_MaximumZ - m_Z);
            if (offset == 0.0)
                return;

            // Apply offset to all components.
            m_X += offset;
            m_Y += offset;
            m_Z += offset;

            // A single notification covers all three axes, since they all changed.
            NotifyChanged("X", "Y", "Z");
        }

        #endregion

        #region Private members

        /// <summary>
        /// Defaults are set only in the constructor and have no setters.
        /// </summary>
        double m_MinimumX, m_MaximumX, m_X, m_DefaultX;
        double m_MinimumY, m_MaximumY, m_Y, m_DefaultY;
        double m_MinimumZ, m_MaximumZ, m_Z, m_DefaultZ;
        bool m_IsLinked;

        #endregion
    }
}
