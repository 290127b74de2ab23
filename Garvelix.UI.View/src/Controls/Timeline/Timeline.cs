/*
 * Implements a WPF timeline control. It is an ItemsControl whose items become TimelineTrack rows,
 * laid out against a horizontal time scale that can be zoomed, scrolled and scrubbed. Zoom and
 * PixelIncrement give PixelsPerTick, and Offset, in pixels, then fixes the visible window from
 * ViewStartTime to ViewEndTime. The scroll bar values, the off-screen indicators and every
 * mouse-to-time conversion derive from those two numbers, so most property callbacks end by
 * recomputing them in a fixed order. Dragging runs in three stages: a left-button press on an
 * element with a drag flag records it, preview mouse moves drag it with optional grid, event and
 * marker snapping while auto-scrolling, and preview mouse up commits and clears the drag. Block
 * selection, including rubber-band selection through an adorner, is kept in SelectedItems.
 */
namespace Garvelix.UI.View.Controls.Timeline {

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using Garvelix.UI.View.Helpers;
    using Garvelix.UI.ViewModel.NavBar;
    using System.Linq;

    /// <summary>
    /// Uses TimelineTrack as the item container. Keeps the scale, scroll and playhead state as
    /// dependency properties, and keeps the drag and selection state in fields.
    /// </summary>
    public class Timeline : ItemsControl {

        /// <summary>
        /// Horizontal scale in pixels per TimeSpan tick, written only by UpdatePixelsPerTick. With
        /// the defaults (PixelIncrement 8, a base increment of 1 s = 10,000,000 ticks, Zoom 1) it
        /// is 8e-7, which is 8 pixels per second. Every time-to-pixel conversion in the class
        /// multiplies or divides by it.
        /// </summary>
        public static readonly DependencyPropertyKey PixelsPerTickPropertyKey =
            DependencyProperty.RegisterReadOnly("PixelsPerTick",
                                                typeof(Double),
                                                typeof(Timeline),
                                                new FrameworkPropertyMetadata(0d,
                                                                              FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty PixelsPerTickProperty = PixelsPerTickPropertyKey.DependencyProperty;

        /// <summary>
        /// Pixels drawn for one base minor increment at zoom 1. Changing it recomputes
        /// PixelsPerTick, and through that the visible time range.
        /// </summary>
        public static readonly DependencyProperty PixelIncrementProperty =
            DependencyProperty.Register("PixelIncrement",
                                        typeof(Double),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(8d,
                                                                      FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      PixelIncrement_Changed));

        /// <summary>
        /// Magnification factor, coerced into the range 1 to ZoomMax. A change reselects
        /// CurrentIncrement, rescales PixelsPerTick and rewrites Offset so that an anchor time
        /// keeps its on-screen x position.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom",
                                        typeof(Double),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(1d,
                                                                      FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      Zoom_Changed,
                                                                      Zoom_CoerceValue));

        /// <summary>
        /// Upper zoom limit, recomputed by UpdateZoomMax as the ratio of the first and last
        /// Increments' major spans. The default of 20 matches the default list: 10 s divided by 0.5
        /// s.
        /// </summary>
        public static readonly DependencyPropertyKey ZoomMaxPropertyKey =
            DependencyProperty.RegisterReadOnly("ZoomMax",
                                                typeof(Double),
                                                typeof(Timeline),
                                                new FrameworkPropertyMetadata(20d));
        public static readonly DependencyProperty ZoomMaxProperty = ZoomMaxPropertyKey.DependencyProperty;

        /// <summary>
        /// Horizontal scroll position, in pixels from time zero, coerced to be non-negative.
        /// Dividing it by PixelsPerTick gives ViewStartTime, so the same Offset shows a different
        /// time whenever the scale changes; this is why the zoom code rewrites Offset after
        /// rescaling.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset",
                                        typeof(Double),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(0d,
                                                                      FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      Offset_Changed,
                                                                      Offset_CoerceValue));

        /// <summary>
        /// First visible time, kept read-only. UpdateViewStartEnd writes it from Offset,
        /// PixelsPerTick and the timescale width.
        /// </summary>
        public static readonly DependencyPropertyKey ViewStartTimePropertyKey =
            DependencyProperty.RegisterReadOnly("ViewStartTime",
                                                typeof(TimeSpan),
                                                typeof(Timeline),
                                                new UIPropertyMetadata(TimeSpan.FromSeconds(0d)));
        public static readonly DependencyProperty ViewStartTimeProperty = ViewStartTimePropertyKey.DependencyProperty;

        /// <summary>
        /// Last visible time, written together with ViewStartTime. The default span of 0 to 10 s
        /// holds only until the constructor's first recalculation.
        /// </summary>
        public static readonly DependencyPropertyKey ViewEndTimePropertyKey =
            DependencyProperty.RegisterReadOnly("ViewEndTime",
                                                typeof(TimeSpan),
                                                typeof(Timeline),
                                                new UIPropertyMetadata(TimeSpan.FromSeconds(10d)));
        public static readonly DependencyProperty ViewEndTimeProperty = ViewEndTimePropertyKey.DependencyProperty;

        /// <summary>
        /// Timeline time under the pointer when the right button was last pressed, copied from
        /// MouseTime in OnPreviewMouseRightButtonDown.
        /// </summary>
        public static readonly DependencyProperty LastRightClickTimeProperty =
            DependencyProperty.Register("LastRightClickTime",
                                        typeof(TimeSpan),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(TimeSpan.FromSeconds(0d)));

        /// <summary>
        /// Time under the pointer, refreshed on each mouse move. The preview move handler reads it
        /// before OnMouseMove updates it, so there it still holds the previous position.
        /// </summary>
        public static readonly DependencyProperty MouseTimeProperty =
            DependencyProperty.Register("MouseTime",
                                        typeof(TimeSpan),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(TimeSpan.FromSeconds(0d)));

        /// <summary>
        /// Start of the marked range. If either bound is moved past the other after both have been
        /// set once, the two values are swapped, so StartTime does not stay above EndTime.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty =
            DependencyProperty.Register("StartTime",
                                        typeof(TimeSpan),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(TimeSpan.FromSeconds(0d),
                                                                      FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      StartTime_Changed));

        /// <summary>
        /// End of the marked range; see StartTime for the swap rule.
        /// </summary>
        public static readonly DependencyProperty EndTimeProperty =
            DependencyProperty.Register("EndTime",
                                        typeof(TimeSpan),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(TimeSpan.FromSeconds(0d),
                                                                      FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      EndTime_Changed));

        /// <summary>
        /// Playhead time, coerced into the range 0 to MaxTime. Each change calls ScrollToTime so
        /// the playhead stays in view.
        /// </summary>
        public static readonly DependencyProperty CurrentTimeProperty =
            DependencyProperty.Register("CurrentTime",
                                        typeof(TimeSpan),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(TimeSpan.FromSeconds(0d),
                                                                      FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      CurrentTime_Changed,
                                                                      CurrentTime_CoerceValue));

        /// <summary>
        /// Total length of the timeline, 20 minutes by default. It bounds CurrentTime, drag results
        /// and the scroll range, so a change recomputes the scroll bar.
        /// </summary>
        public static readonly DependencyProperty MaxTimeProperty =
            DependencyProperty.Register("MaxTime",
                                        typeof(TimeSpan),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(TimeSpan.FromMinutes(20d),
                                                                      MaxTime_Changed));

        /// <summary>
        /// Scroll bar values in pixels, all computed by UpdateScrollBar. The small and large steps
        /// are one minor and one major increment wide, and the maximum is the whole timeline width
        /// minus the visible width.
        /// </summary>
        public static readonly DependencyPropertyKey ScrollSmallChangePropertyKey =
            DependencyProperty.RegisterReadOnly("ScrollSmallChange",
                                                typeof(Double),
                                                typeof(Timeline),
                                                new FrameworkPropertyMetadata(0d));
        public static readonly DependencyProperty ScrollSmallChangeProperty = ScrollSmallChangePropertyKey.DependencyProperty;

        public static readonly DependencyPropertyKey ScrollLargeChangePropertyKey =
            DependencyProperty.RegisterReadOnly("ScrollLargeChange",
                                                typeof(Double),
                                                typeof(Timeline),
                                                new FrameworkPropertyMetadata(0d));
        public static readonly DependencyProperty ScrollLargeChangeProperty = ScrollLargeChangePropertyKey.DependencyProperty;

        public static readonly DependencyPropertyKey ScrollMaximumPropertyKey =
            DependencyProperty.RegisterReadOnly("ScrollMaximum",
                                                typeof(Double),
                                                typeof(Timeline),
                                                new FrameworkPropertyMetadata(0d));
        public static readonly DependencyProperty ScrollMaximumProperty = ScrollMaximumPropertyKey.DependencyProperty;

        /// <summary>
        /// Ordered list of minor and major tick spacings, from widest to finest. The first entry
        /// sets the base scale used by PixelsPerTick and ZoomMax, and UpdateCurrentIncrement picks
        /// the last entry whose zoom threshold the current Zoom reaches, so the order matters.
        /// Because it is a metadata default, this one list instance is shared by every Timeline
        /// that does not set its own.
        /// </summary>
        public static readonly DependencyProperty IncrementsProperty =
            DependencyProperty.Register("Increments",
                                        typeof(IEnumerable<TimelineIncrement>),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(new List<TimelineIncrement> {
                                                                          new TimelineIncrement(TimeSpan.FromSeconds(1d), TimeSpan.FromSeconds(10d)),
                                                                          new TimelineIncrement(TimeSpan.FromSeconds(1d), TimeSpan.FromSeconds(5d)),
                                                                          new TimelineIncrement(TimeSpan.FromSeconds(0.5d), TimeSpan.FromSeconds(2d)),
                                                                          new TimelineIncrement(TimeSpan.FromSeconds(0.1d), TimeSpan.FromSeconds(1d)), 
                                                                          new TimelineIncrement(TimeSpan.FromSeconds(0.1d), TimeSpan.FromSeconds(0.5d))
                                                                      },
                                                                      FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      Increments_Changed));

        /// <summary>
        /// Increment in use at the current zoom. It supplies the scroll steps, the snap proximity
        /// and the grid spacing used by SnapToGrid.
        /// </summary>
        public static readonly DependencyPropertyKey CurrentIncrementPropertyKey =
            DependencyProperty.RegisterReadOnly("CurrentIncrement",
                                                typeof(TimelineIncrement),
                                                typeof(Timeline),
                                                new UIPropertyMetadata(new TimelineIncrement(TimeSpan.FromSeconds(1d), TimeSpan.FromSeconds(10d))));
        public static readonly DependencyProperty CurrentIncrementProperty = CurrentIncrementPropertyKey.DependencyProperty;

        /// <summary>
        /// Cue point source. A change refreshes the left and right indicators that show cue points
        /// lying outside the view.
        /// </summary>
        public static readonly DependencyProperty CuePointsProperty =
            DependencyProperty.Register("CuePoints",
                                        typeof(System.Collections.IEnumerable),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null, CuePoints_Changed));

        /// <summary>
        /// Width of the track header column. Its Value is used in the fallback timescale width, so
        /// a change reruns the ruler recalculation.
        /// </summary>
        public static readonly DependencyProperty HeaderWidthProperty =
            DependencyProperty.Register("HeaderWidth",
                                        typeof(GridLength),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(new GridLength(200d, GridUnitType.Pixel),
                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      HeaderWidth_Changed));

        public static readonly DependencyProperty RecordVisibilityProperty =
            DependencyProperty.Register("RecordVisibility",
                                        typeof(Visibility),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(System.Windows.Visibility.Visible));

        public static readonly DependencyProperty IsRecordingProperty =
            DependencyProperty.Register("IsRecording",
                                        typeof(Boolean),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(false, IsRecording_Changed));

        public static readonly DependencyProperty IsPlayingProperty =
            DependencyProperty.Register("IsPlaying",
                                        typeof(Boolean),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(false, IsPlaying_Changed));

        /// <summary>
        /// True only while neither playing nor recording. SetControlsEnabled writes it; every drag
        /// item's IsEnabled is bound to it, and a playhead drag checks it before starting.
        /// </summary>
        public static readonly DependencyPropertyKey ControlsEnabledPropertyKey =
            DependencyProperty.RegisterReadOnly("ControlsEnabled",
                                                typeof(Boolean),
                                                typeof(Timeline),
                                                new UIPropertyMetadata(true));
        public static readonly DependencyProperty ControlsEnabledProperty = ControlsEnabledPropertyKey.DependencyProperty;

        /// <summary>
        /// This property and the other ICommand properties below are only stored on the control; no
        /// code in this class executes any of them.
        /// </summary>
        public static readonly DependencyProperty ToggleCuePointCommandProperty =
            DependencyProperty.Register("ToggleCuePointCommand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty HasCuePointProperty =
            DependencyProperty.Register("HasCuePoint",
                                        typeof(Boolean),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(false,
                                                                      FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PlayCommandProperty =
            DependencyProperty.Register("PlayCommand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty RecordCommandParameterProperty =
            DependencyProperty.Register("RecordCommandParameter",
                                        typeof(Object),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty RecordCommandProperty =
            DependencyProperty.Register("RecordCommand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty StopCommandProperty =
            DependencyProperty.Register("StopCommand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty GoNextCommandProperty =
            DependencyProperty.Register("GoNextCommand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty GoPreviousCommandProperty =
            DependencyProperty.Register("GoPreviousCommand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty GotoStartCommandProperty =
            DependencyProperty.Register("GotoStartCommand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty GotoEndCommandProperty =
            DependencyProperty.Register("GotoEndCommand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Attached to a dragged block: the pixel distance between the block's start and the
        /// pointer at the first drag move. Null means no drag is in progress, which makes DragBlock
        /// record a fresh offset; UnDragBlock resets it to null.
        /// </summary>
        public static readonly DependencyProperty DragOffsetProperty =
            DependencyProperty.RegisterAttached("DragOffset",
                                                typeof(Double?),
                                                typeof(Timeline),
                                                new UIPropertyMetadata(null));

        public static void SetDragOffset(DependencyObject obj, Double? value) { obj.SetValue(DragOffsetProperty, value); }
        public static Double? GetDragOffset(DependencyObject obj) { return (Double?)obj.GetValue(DragOffsetProperty); }

        /// <summary>
        /// Attached command, run with the element's DataContext when the right button is pressed on
        /// that element. While it is set, the element's context menu is suppressed.
        /// </summary>
        public static readonly DependencyProperty RightClickCommandProperty =
            DependencyProperty.RegisterAttached("RightClickCommand",
                                                typeof(ICommand),
                                                typeof(Timeline),
                                                new FrameworkPropertyMetadata(null,
                                                                              FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                              RightClickCommand_Changed));

        public static void SetRightClickCommand(DependencyObject obj, ICommand value) { obj.SetValue(RightClickCommandProperty, value); }
        public static ICommand GetRightClickCommand(DependencyObject obj) { return (ICommand)obj.GetValue(RightClickCommandProperty); }

        public static readonly DependencyProperty EditStartCommandProperty =
            DependencyProperty.Register("EditStartCommand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty EditEndCommmandProperty =
            DependencyProperty.Register("EditEndCommmand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty EditCurrentCommandProperty =
            DependencyProperty.Register("EditCurrentCommand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty EditCuePointCommandProperty =
            DependencyProperty.Register("EditCuePointCommand",
                                        typeof(ICommand),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Snapping switches read during drags. SnapToGrid rounds to the minor increment,
        /// SnapToEvents aligns to neighbouring blocks in the same panel, and SnapToMarkers aligns
        /// to cue points and start/end markers.
        /// </summary>
        public static readonly DependencyProperty SnapToGridProperty =
            DependencyProperty.Register("SnapToGrid",
                                        typeof(Boolean),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(false));

        public static readonly DependencyProperty SnapToEventsProperty =
            DependencyProperty.Register("SnapToEvents",
                                        typeof(Boolean),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(false));

        public static readonly DependencyProperty SnapToMarkersProperty =
            DependencyProperty.Register("SnapToMarkers",
                                        typeof(Boolean),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(false));

        public static readonly DependencyProperty CuePointStyleProperty =
            DependencyProperty.Register("CuePointStyle",
                                        typeof(Style),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty CuePointTemplateProperty =
            DependencyProperty.Register("CuePointTemplate",
                                        typeof(DataTemplate),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Attached flag that makes an element a draggable point item. It hooks the press handler,
        /// sets the resize cursor and the panel's centering and width flags, and binds IsEnabled to
        /// ControlsEnabled.
        /// </summary>
        public static readonly DependencyProperty IsDragItemProperty =
            DependencyProperty.RegisterAttached("IsDragItem",
                                                typeof(Boolean),
                                                typeof(Timeline),
                                                new UIPropertyMetadata(false, IsDragItemProperty_Changed));

        public static void SetIsDragItem(DependencyObject obj, Boolean value) { obj.SetValue(IsDragItemProperty, value); }
        public static Boolean GetIsDragItem(DependencyObject obj) { return (Boolean)obj.GetValue(IsDragItemProperty); }

        /// <summary>
        /// Attached flag that makes a block draggable as a whole. Its press handler only records
        /// the block; the preview move handler does the rest.
        /// </summary>
        public static readonly DependencyProperty IsDragBlockProperty =
            DependencyProperty.RegisterAttached("IsDragBlock",
                                                typeof(Boolean),
                                                typeof(Timeline),
                                                new UIPropertyMetadata(false, IsDragBlockProperty_Changed));

        public static void SetIsDragBlock(DependencyObject obj, Boolean value) { obj.SetValue(IsDragBlockProperty, value); }
        public static Boolean GetIsDragBlock(DependencyObject obj) { return (Boolean)obj.GetValue(IsDragBlockProperty); }

        public static readonly DependencyProperty FilterBarContentProperty =
            DependencyProperty.Register("FilterBarContent",
                                        typeof(Object),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty TimescaleCommandsProperty =
            DependencyProperty.Register("TimescaleCommands",
                                        typeof(IEnumerable<IMenuItem>),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty TracksCommandsProperty =
            DependencyProperty.Register("TracksCommands",
                                        typeof(IEnumerable<IMenuItem>),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty GlobalTracksProperty =
            DependencyProperty.Register("GlobalTracks",
                                        typeof(System.Collections.IEnumerable),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty GlobalTracksVisibilityProperty =
            DependencyProperty.Register("GlobalTracksVisibility",
                                        typeof(Visibility),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty GlobalTracksDockProperty =
            DependencyProperty.Register("GlobalTracksDock",
                                        typeof(Dock),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(Dock.Top));

        /// <summary>
        /// Enables both Ctrl-click accumulation in BlockSelected and rubber-band selection in the
        /// preview move handler.
        /// </summary>
        public static readonly DependencyProperty AllowMultiSelectProperty =
            DependencyProperty.Register("AllowMultiSelect",
                                        typeof(Boolean),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(false));

        public static readonly DependencyProperty GroupDragTemplateProperty =
            DependencyProperty.Register("GroupDragTemplate",
                                        typeof(DataTemplate),
                                        typeof(Timeline),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty ResetTrackVisibilityProperty =
            DependencyProperty.Register("ResetTrackVisibility",
                                        typeof(Visibility),
                                        typeof(Timeline),
                                        new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Attached flag for an element on which a left-button press jumps the playhead to the
        /// pointer and starts dragging it.
        /// </summary>
        public static readonly DependencyProperty IsCurrentTimeDragAreaProperty =
            DependencyProperty.RegisterAttached("IsCurrentTimeDragArea",
                                                typeof(Boolean),
                                                typeof(Timeline),
                                                new PropertyMetadata(false, IsCurrentTimeDragArea_Changed));

        public static void SetIsCurrentTimeDragArea(DependencyObject obj, Boolean value) { obj.SetValue(IsCurrentTimeDragAreaProperty, value); }
        public static Boolean GetIsCurrentTimeDragArea(DependencyObject obj) { return (Boolean)obj.GetValue(IsCurrentTimeDragAreaProperty); }

        /// <summary>
        /// Template parts, resolved in OnApplyTemplate. Each is null before the template is applied
        /// or when the template lacks that part, and most of the code that uses them checks for
        /// null first.
        /// </summary>
        private FrameworkElement m_LeftIndicator;
        private FrameworkElement m_RightIndicator;
        private FrameworkElement m_Timescale;
        private FrameworkElement m_CurrentArrow;
        private FrameworkElement m_CurrentLine;
        private TimelineFrozenTracks m_FrozenTracks;

        private SelectionAdorner m_SelectionRect;
        private Grid m_SelectionAdornerGrid;

        private GridSplitter m_HeaderSplitter;

        private FrameworkElement m_Start;
        private FrameworkElement m_End;

        private ScrollViewer m_ScrollViewer;

        private FrameworkElement m_StartDimmer;
        private FrameworkElement m_EndDimmer;
        private FrameworkElement m_StartEndHighlight;

        /// <summary>
        /// True only while SelectIntersectingItems runs, so that the blocks it selects are added to
        /// SelectedItems instead of each clearing the others.
        /// </summary>
        private Boolean m_IsSelecting = false;

        /// <summary>
        /// Base minor and major spans, taken from the first Increments entry. Increments_Changed
        /// does not run for the default list, so these starting values match that list's first
        /// entry and must stay in step with it.
        /// </summary>
        private TimeSpan m_BaseTimeIncrement = TimeSpan.FromSeconds(1d);
        private TimeSpan m_BaseMajorTimeIncrement = TimeSpan.FromSeconds(10d);

        /// <summary>
        /// Points the default style key at this type. Registers one class handler so that a
        /// selection change raised by any TimelineBlock inside any Timeline reaches BlockSelected.
        /// </summary>
        static Timeline() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata(typeof(Timeline)));
            EventManager.RegisterClassHandler(typeof(Timeline), TimelineBlock.SelectedChangedEvent, new RoutedEventHandler(OnBlockSelected));
        }

        /// <summary>
        /// Computes PixelsPerTick from the defaults at once, because its registered default is 0
        /// and the time conversions divide by it.
        /// </summary>
        public Timeline() {
            m_Selecteditems = new List<TimelineBlock>();

            UpdatePixelsPerTick();
        }

        /// <summary>
        /// Lazily resolved panel. The null-coalescing assignment stores only a panel that was
        /// found, so a lookup that fails before the template is applied is retried on the next
        /// access; once found, the panel is kept from then on.
        /// </summary>
        public TimelinePanel CuePointsPanel {
            get { return m_CuePointsPanel ?? (m_CuePointsPanel = GetCuePointsPanel()); }
        }

        /// <summary>
        /// Resolved and cached the same way as CuePointsPanel.
        /// </summary>
        public TimelinePanel StartEndPanel {
            get { return m_StartEndPanel ?? (m_StartEndPanel = GetStartEndPanel()); }
        }

        public Double PixelsPerTick {
            get { return (Double)GetValue(PixelsPerTickProperty); }
        }
        
        public Double PixelIncrement {
            get { return (Double)GetValue(PixelIncrementProperty); }
            set { SetValue(PixelIncrementProperty, value); }
        }
        
        public Double Zoom {
            get { return (Double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }
        
        /// <summary>
        /// Read-only wrapper: the control writes the value through its key, and assigning through
        /// this setter throws. The other read-only wrappers below behave the same way.
        /// </summary>
        public Double ZoomMax {
            get { return (Double)GetValue(ZoomMaxProperty); }
            set { throw new Exception("An attempt to modify read-only property 'ZoomMax'."); }
        }
        
        public Double Offset {
            get { return (Double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }
        
        public TimeSpan ViewStartTime {
            get { return (TimeSpan)GetValue(ViewStartTimeProperty); }
            set { throw new Exception("An attempt to modify read-only property 'ViewStartTime'."); }
        }
        
        public TimeSpan ViewEndTime {
            get { return (TimeSpan)GetValue(ViewEndTimeProperty); }
            set { throw new Exception("An attempt to modify read-only property 'ViewEndTime'."); }
        }
        
        /// <summary>
        /// The property itself is registered as writable, but this setter throws. The control
        /// writes it by calling SetValue on the property directly, as it does for MouseTime.
        /// </summary>
        public TimeSpan LastRightClickTime {
            get { return (TimeSpan)GetValue(LastRightClickTimeProperty); }
            set { throw new Exception("An attempt to modify read-only property 'LastRightClickTime'."); }
        }
        
        public TimeSpan MouseTime {
            get { return (TimeSpan)GetValue(MouseTimeProperty); }
            set { throw new Exception("An attempt to modify read-only property 'MouseTime'."); }
        }
        
        public TimeSpan StartTime {
            get { return (TimeSpan)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }
        
        public TimeSpan EndTime {
            get { return (TimeSpan)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }
        
        public TimeSpan CurrentTime {
            get { return (TimeSpan)GetValue(CurrentTimeProperty); }
            set { SetValue(CurrentTimeProperty, value); }
        }
        
        public TimeSpan MaxTime {
            get { return (TimeSpan)GetValue(MaxTimeProperty); }
            set { SetValue(MaxTimeProperty, value); }
        }
        
        public Double ScrollSmallChange {
            get { return (Double)GetValue(ScrollSmallChangeProperty); }
            set { throw new Exception("An attempt to modify read-only property 'ScrollSmallChange'."); }
        }
        
        public Double ScrollLargeChange {
            get { return (Double)GetValue(ScrollLargeChangeProperty); }
            set { throw new Exception("An attempt to modify read-only property 'ScrollLargeChange'."); }
        }
        
        public Double ScrollMaximum {
            get { return (Double)GetValue(ScrollMaximumProperty); }
            set { throw new Exception("An attempt to modify read-only property ''ScrollMaximum."); }
        }
        
        public IEnumerable<TimelineIncrement> Increments {
            get { return (IEnumerable<TimelineIncrement>)GetValue(IncrementsProperty); }
            set { SetValue(IncrementsProperty, value); }
        }
        
        public TimelineIncrement CurrentIncrement {
            get { return (TimelineIncrement)GetValue(CurrentIncrementProperty); }
            set { throw new Exception("An attempt to modify read-only property 'CurrentIncrement'."); }
        }
        
        public System.Collections.IEnumerable CuePoints {
            get { return (System.Collections.IEnumerable)GetValue(CuePointsProperty); }
            set { SetValue(CuePointsProperty, value); }
        }
        
        public GridLength HeaderWidth {
            get { return (GridLength)GetValue(HeaderWidthProperty); }
            set { SetValue(HeaderWidthProperty, value); }
        }

        public Visibility RecordVisibility {
            get { return (Visibility)GetValue(RecordVisibilityProperty); }
            set { SetValue(RecordVisibilityProperty, value); }
        }

        public Boolean IsRecording {
            get { return (Boolean)GetValue(IsRecordingProperty); }
            set { SetValue(IsRecordingProperty, value); }
        }

        public Boolean IsPlaying {
            get { return (Boolean)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        public Boolean ControlsEnabled {
            get { return (Boolean)GetValue(ControlsEnabledProperty); }
            set { throw new Exception("An attempt to modify read-only property 'ControlsEnabled'."); }
        }

        public ICommand ToggleCuePointCommand {
            get { return (ICommand)GetValue(ToggleCuePointCommandProperty); }
            set { SetValue(ToggleCuePointCommandProperty, value); }
        }

        public Boolean HasCuePoint {
            get { return (Boolean)GetValue(HasCuePointProperty); }
            set { SetValue(HasCuePointProperty, value); }
        }

        public ICommand PlayCommand {
            get { return (ICommand)GetValue(PlayCommandProperty); }
            set { SetValue(PlayCommandProperty, value); }
        }

        public Object RecordCommandParameter {
            get { return GetValue(RecordCommandParameterProperty); }
            set { SetValue(RecordCommandParameterProperty, value); }
        }

        public ICommand RecordCommand {
            get { return (ICommand)GetValue(RecordCommandProperty); }
            set { SetValue(RecordCommandProperty, value); }
        }

        public ICommand StopCommand {
            get { return (ICommand)GetValue(StopCommandProperty); }
            set { SetValue(StopCommandProperty, value); }
        }

        public ICommand GoNextCommand {
            get { return (ICommand)GetValue(GoNextCommandProperty); }
            set { SetValue(GoNextCommandProperty, value); }
        }

        public ICommand GoPreviousCommand {
            get { return (ICommand)GetValue(GoPreviousCommandProperty); }
            set { SetValue(GoPreviousCommandProperty, value); }
        }

        public ICommand GotoStartCommand {
            get { return (ICommand)GetValue(GotoStartCommandProperty); }
            set { SetValue(GotoStartCommandProperty, value); }
        }

        public ICommand GotoEndCommand {
            get { return (ICommand)GetValue(GotoEndCommandProperty); }
            set { SetValue(GotoEndCommandProperty, value); }
        }

        public ICommand EditStartCommand {
            get { return (ICommand)GetValue(EditStartCommandProperty); }
            set { SetValue(EditStartCommandProperty, value); }
        }

        public ICommand EditEndCommmand {
            get { return (ICommand)GetValue(EditEndCommmandProperty); }
            set { SetValue(EditEndCommmandProperty, value); }
        }

        public ICommand EditCurrentCommand {
            get { return (ICommand)GetValue(EditCurrentCommandProperty); }
            set { SetValue(EditCurrentCommandProperty, value); }
        }

        public ICommand EditCuePointCommand {
            get { return (ICommand)GetValue(EditCuePointCommandProperty); }
            set { SetValue(EditCuePointCommandProperty, value); }
        }

        public Boolean SnapToGrid {
            get { return (Boolean)GetValue(SnapToGridProperty); }
            set { SetValue(SnapToGridProperty, value); }
        }

        public Boolean SnapToEvents {
            get { return (Boolean)GetValue(SnapToEventsProperty); }
            set { SetValue(SnapToEventsProperty, value); }
        }

        public Boolean SnapToMarkers {
            get { return (Boolean)GetValue(SnapToMarkersProperty); }
            set { SetValue(SnapToMarkersProperty, value); }
        }

        public Style CuePointStyle {
            get { return (Style)GetValue(CuePointStyleProperty); }
            set { SetValue(CuePointStyleProperty, value); }
        }

        public DataTemplate CuePointTemplate {
            get { return (DataTemplate)GetValue(CuePointTemplateProperty); }
            set { SetValue(CuePointTemplateProperty, value); }
        }

        public Object FilterBarContent {
            get { return GetValue(FilterBarContentProperty); }
            set { SetValue(FilterBarContentProperty, value); }
        }

        public IEnumerable<IMenuItem> TimescaleCommands {
            get { return (IEnumerable<IMenuItem>)GetValue(TimescaleCommandsProperty); }
            set { SetValue(TimescaleCommandsProperty, value); }
        }

        public IEnumerable<IMenuItem> TracksCommands {
            get { return (IEnumerable<IMenuItem>)GetValue(TracksCommandsProperty); }
            set { SetValue(TracksCommandsProperty, value); }
        }

        public System.Collections.IEnumerable GlobalTracks {
            get { return (System.Collections.IEnumerable)GetValue(GlobalTracksProperty); }
            set { SetValue(GlobalTracksProperty, value); }
        }

        public Visibility GlobalTracksVisibility {
            get { return (Visibility)GetValue(GlobalTracksVisibilityProperty); }
            set { SetValue(GlobalTracksVisibilityProperty, value); }
        }

        public Dock GlobalTracksDock {
            get { return (Dock)GetValue(GlobalTracksDockProperty); }
            set { SetValue(GlobalTracksDockProperty, value); }
        }

        public Boolean AllowMultiSelect {
            get { return (Boolean)GetValue(AllowMultiSelectProperty); }
            set { SetValue(AllowMultiSelectProperty, value); }
        }

        public DataTemplate GroupDragTemplate {
            get { return (DataTemplate)GetValue(GroupDragTemplateProperty); }
            set { SetValue(GroupDragTemplateProperty, value); }
        }

        public Visibility ResetTrackVisibility {
            get { return (Visibility)GetValue(ResetTrackVisibilityProperty); }
            set { SetValue(ResetTrackVisibilityProperty, value); }
        }

        /// <summary>
        /// Resolves the named parts first. The rubber-band adorner and the style copies to the
        /// frozen-tracks part both depend on those parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            #region Template Parts
            m_LeftIndicator = Template.FindName("PART_LeftIndicator", this) as FrameworkElement;
            m_RightIndicator = Template.FindName("PART_RightIndicator", this) as FrameworkElement;
            m_Timescale = Template.FindName("PART_Timescale", this) as FrameworkElement;
            m_CurrentArrow = Template.FindName("PART_Current", this) as FrameworkElement;
            m_CurrentLine = Template.FindName("PART_CurrentLine", this) as FrameworkElement;
            m_FrozenTracks = Template.FindName("PART_FrozenTracks", this) as TimelineFrozenTracks;
            m_SelectionAdornerGrid = Template.FindName("PART_SelectionAdornerGrid", this) as Grid;
            m_HeaderSplitter = Template.FindName("PART_HeaderSplitter", this) as GridSplitter;
            m_Start = Template.FindName("PART_Start", this) as FrameworkElement;
            m_End = Template.FindName("PART_End", this) as FrameworkElement;
            m_StartDimmer = Template.FindName("PART_StartDimmer", this) as FrameworkElement;
            m_EndDimmer = Template.FindName("PART_EndDimmer", this) as FrameworkElement;
            m_StartEndHighlight = Template.FindName("PART_StartEndHighlight", this) as FrameworkElement;
            m_ScrollViewer = Template.FindName("PART_ScrollViewer", this) as ScrollViewer;
            #endregion

            AddSelectAdorner();
            SyncGroupStyles();
            SyncTrackStyles();
        }

        /// <summary>
        /// Adds the press handler when the flag becomes true and removes it when the flag becomes
        /// false. The handler looks up the hosting Timeline on each press instead of holding a
        /// reference to it.
        /// </summary>
        private static void IsCurrentTimeDragArea_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var element = d as FrameworkElement;
            if (element != null) {
                if ((Boolean)e.NewValue) {
                    element.MouseLeftButtonDown += CurrentDragArea_MouseDown;
                }
                else {
                    element.MouseLeftButtonDown -= CurrentDragArea_MouseDown;
                }
            }
        }

        /// <summary>
        /// Both playback flags feed ControlsEnabled, so a change to either one recomputes it.
        /// </summary>
        private static void IsRecording_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                timeline.SetControlsEnabled();
            }
        }

        private static void IsPlaying_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                timeline.SetControlsEnabled();
            }
        }

        /// <summary>
        /// Each flag is set after the first change of its bound. The swap check waits until both
        /// bounds have been assigned, so initial bindings arriving in either order, while the other
        /// bound still holds its default of zero, are not swapped.
        /// </summary>
        private Boolean m_StartInit = false;
        private Boolean m_EndInit = false;
        private static void StartTime_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                // Example: a start of 30 s arrives while the end is 20 s, so SwapStartEnd(20 s, 30
                // s) runs. The nested StartTime change to 20 s is not greater than the still-20 s
                // EndTime, and the later EndTime change to 30 s is not below 20 s, so no second
                // swap follows.
                if ((TimeSpan)e.NewValue > timeline.EndTime && timeline.m_StartInit && timeline.m_EndInit) {
                    timeline.SwapStartEnd(timeline.EndTime, (TimeSpan)e.NewValue);
                }
                timeline.m_StartInit = true;
            }
        }

        private static void EndTime_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                // Mirror of the start check. An end of 10 s with a start of 20 s calls
                // SwapStartEnd(10 s, 20 s).
                if ((TimeSpan)e.NewValue < timeline.StartTime && timeline.m_StartInit && timeline.m_EndInit) {
                    timeline.SwapStartEnd((TimeSpan)e.NewValue, timeline.StartTime);
                }
                timeline.m_EndInit = true;
            }
        }

        /// <summary>
        /// Hooks or unhooks the handlers depending on whether a command is now attached.
        /// </summary>
        private static void RightClickCommand_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            FrameworkElement element = d as FrameworkElement;
            if (element != null) {
                if (e.NewValue != null) {
                    element.MouseRightButtonDown += Item_MouseRightButtonDown;
                    // Marking ContextMenuOpening as handled stops the element's own context menu
                    // from opening while a right-click command is attached.
                    element.ContextMenuOpening += Item_ContextMenuOpening;
                }
                else {
                    element.MouseRightButtonDown -= Item_MouseRightButtonDown;
                    element.ContextMenuOpening -= Item_ContextMenuOpening;
                }
            }
        }

        /// <summary>
        /// Clamps the value into the range 1 to ZoomMax. With the default increments, 25 becomes 20
        /// and 0.5 becomes 1.
        /// </summary>
        private static object Zoom_CoerceValue(DependencyObject d, object baseValue) {
            Timeline timeline = d as Timeline;
            Double newValue = (Double)baseValue;

            if (timeline != null) {
                if (newValue < 1) {
                    newValue = 1d;
                }
                if (newValue > timeline.ZoomMax) {
                    newValue = timeline.ZoomMax;
                }
            }
            return newValue;
        }

        /// <summary>
        /// The old view range and the old PixelsPerTick are captured before the updates, because
        /// ScrollOffsetByAnchor needs the anchor's screen position at the old scale.
        /// </summary>
        private static void Zoom_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                TimeSpan oldViewStart = timeline.ViewStartTime;
                TimeSpan oldViewEnd = timeline.ViewEndTime;
                TimeSpan anchorTime = timeline.CurrentTime;

                Double pixelsPerTick = timeline.PixelsPerTick;

                // Order matters: the increment is chosen first, then the scale is rebuilt, and
                // then the scroll bar, which uses both, is recomputed.
                timeline.UpdateCurrentIncrement();
                timeline.UpdatePixelsPerTick();
                timeline.UpdateScrollBar();

                // When the playhead lies outside the old view, the anchor becomes the old view's
                // midpoint. For a view of 0–100 s with the playhead at 150 s, the anchor is 50 s.
                if (anchorTime < oldViewStart || anchorTime > oldViewEnd) {
                    anchorTime = TimeSpan.FromTicks(oldViewEnd.Ticks - (oldViewEnd.Ticks - oldViewStart.Ticks) / 2);
                }

                timeline.ScrollOffsetByAnchor(oldViewStart, anchorTime, pixelsPerTick);
                timeline.UpdateAllIndicators();
            }
        }

        private static void HeaderWidth_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                timeline.RulerSizeChanged();
            }
        }

        /// <summary>
        /// Clamps negative scroll positions to zero. There is no upper clamp here;
        /// UpdateViewStartEnd pulls the view back when it runs past MaxTime.
        /// </summary>
        private static object Offset_CoerceValue(DependencyObject d, object baseValue) {
            Timeline timeline = d as Timeline;
            Double newValue = (Double)baseValue;

            if (timeline != null) {
                if (newValue < 0) {
                    newValue = 0d;
                }
            }
            return newValue;
        }

        /// <summary>
        /// A new Offset moves the visible window. UpdateViewStartEnd may write Offset again when
        /// the window runs past MaxTime, which re-enters this callback with the corrected value.
        /// </summary>
        private static void Offset_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                timeline.UpdateViewStartEnd();
                timeline.UpdateAllIndicators();
            }
        }

        /// <summary>
        /// A longer or shorter timeline changes only the scroll range; the current view is left as
        /// it is.
        /// </summary>
        private static void MaxTime_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                timeline.UpdateScrollBar();
            }
        }

        /// <summary>
        /// Replacing the list resets the base scale and the zoom limit from its first and last
        /// entries.
        /// </summary>
        private static void Increments_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                timeline.IncrementsChanged();
            }
        }

        /// <summary>
        /// Clamps the value into the range 0 to MaxTime. With the default MaxTime, 25 minutes
        /// becomes 20 minutes and a negative time becomes zero.
        /// </summary>
        private static object CurrentTime_CoerceValue(DependencyObject d, object basevalue) {
            Timeline timeline = d as Timeline;
            TimeSpan newCurrentTime = (TimeSpan)basevalue;
            if (timeline != null) {
                TimeSpan zeroSpan = TimeSpan.FromSeconds(0d);

                if (newCurrentTime > timeline.MaxTime) {
                    newCurrentTime = timeline.MaxTime;
                }
                else if (newCurrentTime < zeroSpan) {
                    newCurrentTime = zeroSpan;
                }

            }
            return newCurrentTime;
        }

        /// <summary>
        /// The coerced value arrives here, so the scroll never targets a time outside the range 0
        /// to MaxTime.
        /// </summary>
        private static void CurrentTime_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                timeline.ScrollToTime((TimeSpan)e.NewValue);
            }
        }

        /// <summary>
        /// The indicators are derived from the panel children's start times.
        /// </summary>
        private static void CuePoints_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                timeline.UpdateCuePointIndicators();
            }
        }

        /// <summary>
        /// The pixel scale depends directly on PixelIncrement; the view range is recomputed inside
        /// UpdatePixelsPerTick.
        /// </summary>
        private static void PixelIncrement_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline timeline = d as Timeline;
            if (timeline != null) {
                timeline.UpdatePixelsPerTick();
            }
        }

        /// <summary>
        /// Turning the flag off removes only the press handler; the cursor set when it was turned
        /// on stays.
        /// </summary>
        private static void IsDragBlockProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is FrameworkElement) {
                FrameworkElement blockControl = d as FrameworkElement;
                if ((Boolean)e.NewValue) {
                    blockControl.PreviewMouseLeftButtonDown += Block_PreviewMouseLeftButtonDown;
                    blockControl.Cursor = ms_DragCursor;
                }
                else {
                    blockControl.PreviewMouseLeftButtonDown -= Block_PreviewMouseLeftButtonDown;
                }
            }
        }

        /// <summary>
        /// Turning the flag off removes only the press handler. The cursor, the panel flags and the
        /// IsEnabled binding set when it was turned on stay.
        /// </summary>
        private static void IsDragItemProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is FrameworkElement) {
                FrameworkElement itemControl = d as FrameworkElement;
                if ((Boolean)e.NewValue) {
                    itemControl.PreviewMouseLeftButtonDown += DragItem_PreviewMouseLeftButtonDown;
                    itemControl.Cursor = ms_DragCursor;
                    TimelinePanel.SetIsCentered(itemControl, true);
                    TimelinePanel.SetUsesWidth(itemControl, true);
                    AddEnabledBinding(itemControl);
                }
                else {
                    itemControl.PreviewMouseLeftButtonDown -= DragItem_PreviewMouseLeftButtonDown;
                }
            }
        }

        /// <summary>
        /// Finds the Timeline above the pressed element, so one handler serves elements in any
        /// Timeline.
        /// </summary>
        private static void CurrentDragArea_MouseDown(object sender, MouseButtonEventArgs e) {
            var timeline = (sender as UIElement).FindVisualParent<Timeline>();
            if(timeline != null) {
                timeline.SetCurrentDrag(e);
            }
        }

        /// <summary>
        /// Handles the event so that no context menu opens on an element that has a right-click
        /// command.
        /// </summary>
        private static void Item_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
            e.Handled = true;
        }

        /// <summary>
        /// Marks the event handled only when a command was found and run, so presses on elements
        /// without a command keep routing.
        /// </summary>
        private static void Item_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            var element = sender as FrameworkElement;
            if(element != null) {
                var rightClickCmd = GetRightClickCommand(element);
                if(rightClickCmd != null) {
                    rightClickCmd.Execute(element.DataContext);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Stores the pressed item in the shared static drag field. For the playhead arrow or line
        /// it also copies the current start time into DragStartTime; DragCurrent then overwrites
        /// that value, and UnDragCurrent copies it back as the final position.
        /// </summary>
        private static void DragItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            ms_DragItem = sender as FrameworkElement;
            var timeline = ms_DragItem.FindVisualParent<Timeline>();
            if(timeline != null && timeline.IsCurrentItem(ms_DragItem)) {
                TimelinePanel.SetDragStartTime(ms_DragItem, TimelinePanel.GetStartTime(ms_DragItem));
            }
        }

        /// <summary>
        /// Only records the block; DragBlock sets up its drag offset on the first move.
        /// </summary>
        private static void Block_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            ms_DragBlock = sender as FrameworkElement;
        }

        /// <summary>
        /// Ignored while playing or recording. Otherwise the playhead jumps to the pressed time and
        /// the playhead line becomes the drag item, so the following moves go through DragCurrent.
        /// </summary>
        private void SetCurrentDrag(MouseButtonEventArgs e) {
            if (ControlsEnabled) {
                this.SetCurrentTime(e);
                ms_DragItem = m_CurrentLine;
                TimelinePanel.SetDragStartTime(ms_DragItem, TimelinePanel.GetStartTime(ms_DragItem));
            }
        }

        /// <summary>
        /// MouseTime is refreshed from this event first, because it may still hold the position
        /// from the last mouse move.
        /// </summary>
        private void SetCurrentTime(MouseButtonEventArgs e) {
            SetMouseTime(e);
            this.SetValue(CurrentTimeProperty, MouseTime);
        }

        /// <summary>
        /// Controls are enabled only while neither playback nor recording is active.
        /// </summary>
        private void SetControlsEnabled() {
            SetValue(ControlsEnabledPropertyKey, (!IsPlaying && !IsRecording));
        }

        /// <summary>
        /// When the user drags one bound across the other, the drag target switches to the other
        /// marker, so the pointer keeps moving the marker that is now on its side. The start is
        /// written before the end; see the trace in StartTime_Changed.
        /// </summary>
        private void SwapStartEnd(TimeSpan newStart, TimeSpan newEnd) {
            if (Object.Equals(ms_DragItem, m_Start)) {
                ms_DragItem = m_End;
            }
            else if (Object.Equals(ms_DragItem, m_End)) {
                ms_DragItem = m_Start;
            }
            SetValue(StartTimeProperty, newStart);
            SetValue(EndTimeProperty, newEnd);
        }

        /// <summary>
        /// Class handler for block selection changes. The block is taken from OriginalSource
        /// because the event reaches the Timeline from inside a track.
        /// </summary>
        private static void OnBlockSelected(object sender, RoutedEventArgs e) {
            Timeline t = sender as Timeline;
            if (t != null) {
                t.BlockSelected((TimelineBlock)e.OriginalSource);
            }
        }

        /// <summary>
        /// Keeps SelectedItems in step with each block's IsSelected. A block is added only once,
        /// and a deselected block is removed only if it is present.
        /// </summary>
        private void BlockSelected(TimelineBlock block) {
            if (block.IsSelected) {
                // A new selection clears the others, except when multi-select is on and either a
                // Ctrl key is held or a rubber-band selection is running.
                if (!AllowMultiSelect || (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl) && !m_IsSelecting)) {
                    ClearSelectedItems(block);
                }
                if (!SelectedItems.Contains(block)) {
                    SelectedItems.Add(block);
                }
            }
            else {
                if (SelectedItems.Contains(block)) {
                    SelectedItems.Remove(block);
                }
            }
        }

        /// <summary>
        /// Places the rubber-band adorner on the selection grid's adorner layer. If the grid or the
        /// layer is missing, m_SelectionRect stays null and rubber-band selection is off.
        /// </summary>
        private void AddSelectAdorner() {
            if (m_SelectionAdornerGrid != null) {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(m_SelectionAdornerGrid);
                if (adornerLayer != null) {
                    m_SelectionRect = new SelectionAdorner(m_SelectionAdornerGrid);
                    adornerLayer.Add(m_SelectionRect);
                }
            }
        }

        /// <summary>
        /// Copies the control's container style selector to the frozen-tracks part once both exist.
        /// </summary>
        private void SyncTrackStyles() {
            if (ItemContainerStyleSelector != null && m_FrozenTracks != null) {
                m_FrozenTracks.ItemContainerStyleSelector = ItemContainerStyleSelector;
            }
        }

        /// <summary>
        /// Adds each of the control's group styles to the frozen-tracks part.
        /// </summary>
        private void SyncGroupStyles() {
            if (GroupStyle.Count > 0 && m_FrozenTracks != null) {
                foreach (GroupStyle groupStyle in GroupStyle) {
                    m_FrozenTracks.GroupStyle.Add(groupStyle);
                }
            }
        }

        /// <summary>
        /// Sets the zoom and scroll position so that the range from start to end fills the
        /// timescale width, after clamping start to zero or later and end to MaxTime or earlier.
        /// </summary>
        public void ZoomToExtents(TimeSpan start, TimeSpan end) {
            if (start.Ticks < 0) {
                start = TimeSpan.FromTicks(0);
            }
            if (end > MaxTime) {
                end = MaxTime;
            }
            Double timescaleWidth = GetTimespanWidth();

            // Example: a timescale of 800 px and a range of 0–50 s (500,000,000 ticks) give 1.6e-6
            // pixels per tick, or 16 px/s. Dividing by the base scale of 8e-7 gives zoom 2.
            Double newPixelsPerTick = timescaleWidth / (end.Ticks - start.Ticks);
            Double newZoom = newPixelsPerTick / (PixelIncrement / m_BaseTimeIncrement.Ticks);

            if (newZoom < 1) {
                newZoom = 1d;
            }
            if (newZoom > ZoomMax) {
                newZoom = ZoomMax;
            }
            // Setting Zoom runs Zoom_Changed, which moves Offset around its own anchor. The next
            // line then overrides that by placing start at the left edge at the new scale.
            SetValue(ZoomProperty, newZoom);
            SetValue(OffsetProperty, start.Ticks * PixelsPerTick);
        }

        /// <summary>
        /// Keeps the anchor at the same screen x across a scale change. Example: old view start 20
        /// s, anchor 30 s, old scale 8 px/s puts the anchor 80 px from the left edge. At 16 px/s
        /// the new start is 30 − 80/16 = 25 s, so Offset becomes 25 s × 16 = 400 px.
        /// </summary>
        private void ScrollOffsetByAnchor(TimeSpan oldViewStartTime, TimeSpan anchorTime, Double oldPixelsPerTick) {
            Double anchorOffsetX = (anchorTime.Ticks - oldViewStartTime.Ticks) * oldPixelsPerTick;
            Double newViewStartTimeTicks = anchorTime.Ticks - (anchorOffsetX / PixelsPerTick);

            Double maxScrollOffset = MaxTime.Ticks - GetTimespanWidth() * PixelsPerTick;

            // The computed start is clamped to be at least zero and at most the bound computed
            // above, before being turned back into pixels.
            if (newViewStartTimeTicks < 0) {
                newViewStartTimeTicks = 0;
            }
            if (newViewStartTimeTicks > maxScrollOffset) {
                newViewStartTimeTicks = maxScrollOffset;
            }

            SetValue(OffsetProperty, newViewStartTimeTicks * PixelsPerTick);
        }

        /// <summary>
        /// Refreshes the cue point and per-track indicators after the view range has changed.
        /// </summary>
        private void UpdateAllIndicators() {
            this.UpdateCuePointIndicators();
            this.UpdateItemIndicators();
        }

        /// <summary>
        /// The left indicator shows when any cue point starts before the view, and the right
        /// indicator when any starts after it. Hidden, not Collapsed, keeps their layout space.
        /// </summary>
        private void UpdateCuePointIndicators() {
            if (CuePointsPanel != null && m_LeftIndicator != null && m_RightIndicator != null) {
                m_LeftIndicator.Visibility = CuePointsPanel.Children.OfType<UIElement>().Any(x =>
                    TimelinePanel.GetStartTime(x) != null &&
                    TimelinePanel.GetStartTime(x).Value.Ticks < this.ViewStartTime.Ticks) ?
                        Visibility.Visible : Visibility.Hidden;
                m_RightIndicator.Visibility = CuePointsPanel.Children.OfType<UIElement>().Any(x =>
                    TimelinePanel.GetStartTime(x) != null &&
                    TimelinePanel.GetStartTime(x).Value.Ticks > this.ViewEndTime.Ticks) ?
                        Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Items whose containers have not been generated return null and are skipped.
        /// </summary>
        private void UpdateItemIndicators() {
            foreach (Object item in this.Items) {
                TimelineTrack track = ItemContainerGenerator.ContainerFromItem(item) as TimelineTrack;
                if (track != null) {
                    track.UpdateIndicators(ViewStartTime, ViewEndTime);
                }
            }
        }

        /// <summary>
        /// Example: MaxTime 1200 s, width 800 px at 8 px/s shows 100 s, and Offset 9200 px gives
        /// 1150–1250 s. The 50 s overshoot moves Offset to 8800 px, whose re-entrant call yields
        /// 1100–1200 s and stores it. When the start is zero, a view longer than MaxTime is stored
        /// as it is.
        /// </summary>
        private void UpdateViewStartEnd() {
            TimeSpan newViewStartTime = CalculateOffsetTime();
            TimeSpan newViewEndTime = CalculateViewEndTime();

            if (newViewStartTime.Ticks > 0 && newViewEndTime > MaxTime) {
                TimeSpan overShoot = TimeSpan.FromTicks(newViewEndTime.Ticks - MaxTime.Ticks);
                TimeSpan newOffsetTime = newViewStartTime.Add(-overShoot);
                SetValue(OffsetProperty, newOffsetTime.Ticks * PixelsPerTick);
            }
            else {
                SetValue(ViewStartTimePropertyKey, newViewStartTime);
                SetValue(ViewEndTimePropertyKey, newViewEndTime);
            }
        }

        /// <summary>
        /// Converts Offset to a time, truncating the fraction of a tick.
        /// </summary>
        private TimeSpan CalculateOffsetTime() {
            Double offsetDecimal = Offset / PixelsPerTick;
            return TimeSpan.FromTicks((long)offsetDecimal);
        }

        /// <summary>
        /// Adds the visible width, converted to ticks, to the offset time before truncating, so
        /// both parts share one rounding step.
        /// </summary>
        private TimeSpan CalculateViewEndTime() {
            Double offsetDecimal = Offset / PixelsPerTick;
            Double widthDecimal = GetTimespanWidth() / PixelsPerTick;

            Double valueDecimal = offsetDecimal + widthDecimal;
            return TimeSpan.FromTicks((long)valueDecimal);
        }

        /// <summary>
        /// Picks the last entry whose zoom threshold, computed from the base major span, the
        /// current zoom reaches. The list must run from coarse to fine for this to pick the finest
        /// spacing that fits.
        /// </summary>
        private void UpdateCurrentIncrement() {
            Double zoomFactor = Zoom;
            SetValue(CurrentIncrementPropertyKey, Increments.LastOrDefault(x => zoomFactor >= x.ZoomStart(m_BaseMajorTimeIncrement)));
        }

        /// <summary>
        /// Runs after a size or header-width change. The scroll maximum depends on the visible
        /// width, and the view end and the indicators follow from it.
        /// </summary>
        private void RulerSizeChanged() {
            UpdateScrollBar();
            UpdateViewStartEnd();
            UpdateAllIndicators();
        }

        /// <summary>
        /// Example with the defaults: 20 minutes is 12,000,000,000 ticks × 8e-7 = 9600 px; minus an
        /// 800 px view, the maximum is 8800 px. The small step is 1 s = 8 px and the large step is
        /// 10 s = 80 px.
        /// </summary>
        private void UpdateScrollBar() {
            Double scrollMaximum = (MaxTime.Ticks * PixelsPerTick) - GetTimespanWidth();
            SetValue(ScrollMaximumPropertyKey, scrollMaximum);
            SetValue(ScrollSmallChangePropertyKey, CurrentIncrement.MinorIncrement.Ticks * PixelsPerTick);
            SetValue(ScrollLargeChangePropertyKey, CurrentIncrement.MajorIncrement.Ticks * PixelsPerTick);
        }

        /// <summary>
        /// The first entry becomes the new base and the current increment. The base must be set
        /// before UpdatePixelsPerTick, which divides by it; the scroll bar and zoom limit are then
        /// rebuilt from the new scale.
        /// </summary>
        private void IncrementsChanged() {
            var initialIncrement = Increments.FirstOrDefault();

            m_BaseTimeIncrement = initialIncrement.MinorIncrement;
            m_BaseMajorTimeIncrement = initialIncrement.MajorIncrement;

            SetValue(CurrentIncrementPropertyKey, initialIncrement);
            UpdatePixelsPerTick();
            UpdateScrollBar();
            UpdateZoomMax();
        }

        /// <summary>
        /// Uses integer tick division: 100,000,000 / 5,000,000 = 20 for the default list, and a
        /// ratio that is not whole is truncated. With no entries the maximum stays 1.
        /// </summary>
        private void UpdateZoomMax() {
            var firstIncrement = Increments.FirstOrDefault();
            var lastIncrement = Increments.LastOrDefault();

            Int64 newZoomMax = 1;
            if (firstIncrement != null && lastIncrement != null) {
                newZoomMax = firstIncrement.MajorIncrement.Ticks / lastIncrement.MajorIncrement.Ticks;
            }
            SetValue(ZoomMaxPropertyKey, (Double)newZoomMax);
        }

        /// <summary>
        /// Example: PixelIncrement 8, a base of 1 s and zoom 3 give 2.4e-6 pixels per tick, which
        /// is 24 px/s. The visible range is recomputed at once because it is derived from this
        /// value.
        /// </summary>
        private void UpdatePixelsPerTick() {
            Double result = PixelIncrement / m_BaseTimeIncrement.Ticks * Zoom;
            SetValue(PixelsPerTickPropertyKey, result);
            UpdateViewStartEnd();
        }

        private void SetMouseTime(MouseEventArgs e) {
            SetValue(MouseTimeProperty, GetCurrentMouseTime(e));
        }

        /// <summary>
        /// The pointer x is taken relative to the timescale part and floored at zero, so positions
        /// over the header map to the view start. Adding Offset and dividing by PixelsPerTick gives
        /// the absolute time; x 200 px with Offset 400 px at 8 px/s gives 75 s.
        /// </summary>
        private TimeSpan GetCurrentMouseTime(MouseEventArgs e) {
            Point mousePos = e.GetPosition(m_Timescale);
            Double mousePosX = Math.Max(0, mousePos.X);
            return TimeSpan.FromTicks((Int64)((mousePosX + Offset) / PixelsPerTick));
        }

        /// <summary>
        /// Prefers the timescale part's rendered width. Before layout, or without that part, it
        /// falls back to the control width minus the header width's Value and a fixed 18.
        /// </summary>
        private Double GetTimespanWidth() {
            if (m_Timescale != null
                && !Double.IsInfinity(m_Timescale.ActualWidth)
                && !Double.IsNaN(m_Timescale.ActualWidth)
                && m_Timescale.ActualWidth > 0) {
                return m_Timescale.ActualWidth;
            }
            return this.ActualWidth - (HeaderWidth.Value + 18);
        }

        /// <summary>
        /// Binds IsEnabled to ControlsEnabled on the nearest Timeline ancestor, so drag items are
        /// disabled during playback and recording.
        /// </summary>
        private static void AddEnabledBinding(FrameworkElement control) {
            control.SetBinding(UIElement.IsEnabledProperty,
                               new Binding("ControlsEnabled") {
                                   RelativeSource = new RelativeSource {
                                       AncestorType = typeof(Timeline)
                                   }
                               });
        }

        #region Drag
        /// <summary>
        /// These two drag fields are static, so one drag state is shared by all Timeline instances.
        /// Each is set by a press handler and cleared on the next preview mouse up that finds a
        /// drag active.
        /// </summary>
        private static FrameworkElement ms_DragItem;
        private static FrameworkElement ms_DragBlock;
        private TimelineBlockDragFeedback m_BlockWindow;

        /// <summary>
        /// Horizontal resize cursor, shown on draggable elements and forced during drags.
        /// </summary>
        private static readonly Cursor ms_DragCursor = Cursors.SizeWE;

        /// <summary>
        /// True when the item is either playhead part, the arrow or the line; those parts go
        /// through the DragStartTime path instead of setting StartTime directly.
        /// </summary>
        private Boolean IsCurrentItem(FrameworkElement item) {
            return Object.Equals(m_CurrentArrow, item) || Object.Equals(m_CurrentLine, item);
        }
        #endregion

        /// <summary>
        /// Runs only while the left button is held. An item drag, a block drag and a rubber-band
        /// selection are checked in turn; the selection runs only when neither drag is active.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            if (e.LeftButton == MouseButtonState.Pressed) {

                var posX = e.GetPosition(m_Timescale).X;
                // MouseTime still holds the previous move's time here, because OnMouseMove updates
                // it after the preview, so this tells whether the pointer moved toward later
                // times.
                var isForward = GetCurrentMouseTime(e) >= (TimeSpan)GetValue(MouseTimeProperty);

                if (ms_DragItem != null) {
                    DragItem(ms_DragItem, posX, isForward);
                }

                if (ms_DragBlock != null) {
                    DragBlock((TimelineBlock)ms_DragBlock, posX, isForward);
                }

                // The rubber band is also suppressed while the header splitter is being dragged.
                if (AllowMultiSelect && ms_DragBlock == null && ms_DragItem == null && m_SelectionAdornerGrid != null && !m_HeaderSplitter.IsDragging) {
                    DragSelection(e.GetPosition(m_SelectionAdornerGrid));
                }
            }
        }

        /// <summary>
        /// Updates MouseTime after the preview handlers have used the old value.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);

            SetMouseTime(e);
        }

        /// <summary>
        /// Ctrl and Shift change the wheel's meaning; when both are held, both actions apply. The
        /// base handler runs even after the event has been marked handled.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                e.Handled = true;
                // One 120-unit notch changes zoom by 1, and partial deltas give fractions. The
                // result is clamped to the range 1 to ZoomMax before being set.
                Single zoomDelta = e.Delta / 120f;

                Double newZoom = Math.Max(1, Math.Min(Zoom + zoomDelta, ZoomMax));
                SetValue(ZoomProperty, newZoom);
            }

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                e.Handled = true;
                // The sign is inverted, so a positive delta scrolls toward earlier times. One
                // notch moves one major increment: 10 s at 8 px/s is 80 px. The result is clamped
                // between zero and the full timeline width.
                Single zoomDelta = e.Delta / -120f;

                Double scrollMaximum = (Double)MaxTime.Ticks * PixelsPerTick;
                Double newOffset = Offset + (zoomDelta * (CurrentIncrement.MajorIncrement.Ticks * PixelsPerTick));
                newOffset = Math.Max(0, Math.Min(newOffset, scrollMaximum));
                SetValue(OffsetProperty, newOffset);
            }

            base.OnPreviewMouseWheel(e);
        }

        /// <summary>
        /// Records the time from the last mouse move before the right-click handling of child
        /// elements runs.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            SetValue(LastRightClickTimeProperty, MouseTime);
            base.OnPreviewMouseRightButtonDown(e);
        }

        /// <summary>
        /// Ends a block drag by clearing the dragging flag and the drag offset, so the next drag of
        /// this block records a fresh offset.
        /// </summary>
        private void UnDragBlock() {
            if (m_BlockWindow != null) {
                m_BlockWindow.Close();
                m_BlockWindow = null;
            }
            TimelineTrack.SetIsDragging(ms_DragBlock, false);
            Timeline.SetDragOffset(ms_DragBlock, null);
        }

        /// <summary>
        /// Commits the playhead drag. The last dragged time is read from the drag item, both parts'
        /// DragStartTime values are cleared, and that time becomes the StartTime of both the arrow
        /// and the line; if nothing was recorded, the position is left unchanged.
        /// </summary>
        private void UnDragCurrent() {
            TimeSpan? dragStartTime = TimelinePanel.GetDragStartTime(ms_DragItem);
            TimelinePanel.SetDragStartTime(m_CurrentArrow, null);
            TimelinePanel.SetDragStartTime(m_CurrentLine, null);

            if (dragStartTime != null) {
                TimelinePanel.SetStartTime(m_CurrentArrow, dragStartTime);
                TimelinePanel.SetStartTime(m_CurrentLine, dragStartTime);
            }
        }

        /// <summary>
        /// Converts the rectangle's horizontal span into times. Example: x 100 px, width 80 px,
        /// Offset 400 px at 8 px/s give 62.5–72.5 s. The current selection is then cleared, and
        /// each track whose bounds in the adorner grid intersect the rectangle selects its blocks
        /// in that span.
        /// </summary>
        private void SelectIntersectingItems(Rect rect) {
            m_IsSelecting = true;
            TimeSpan startTime = TimeSpan.FromTicks((Int64)((rect.X + Offset) / PixelsPerTick));
            TimeSpan endTime = TimeSpan.FromTicks((Int64)((rect.X + rect.Width + Offset) / PixelsPerTick));
            ClearSelectedItems();

            foreach (Object item in this.Items) {
                TimelineTrack track = ItemContainerGenerator.ContainerFromItem(item) as TimelineTrack;
                if (track != null) {
                    Point point = track.TranslatePoint(new Point(0, 0), m_SelectionAdornerGrid);
                    var controlRect = new Rect(point.X, point.Y, track.ActualWidth, track.ActualHeight);

                    if (controlRect.IntersectsWith(rect)) {
                        track.SelectIntersecting(startTime, endTime);
                    }
                }
            }

            m_IsSelecting = false;
        }

        /// <summary>
        /// Only points inside the adorner bounds extend the rubber band. The first accepted point
        /// becomes its start, and the mouse is captured so the matching mouse up reaches this
        /// control.
        /// </summary>
        private void DragSelection(Point dragPoint) {
            if (m_SelectionRect != null && dragPoint.X >= 0 && dragPoint.Y >= 0 && dragPoint.X <= m_SelectionRect.ActualWidth &&
                dragPoint.Y <= m_SelectionRect.ActualHeight) {
                Mouse.Capture(this);
                if (!m_SelectionRect.IsEnabled) {
                    m_SelectionRect.StartPoint = dragPoint;
                    m_SelectionRect.IsEnabled = true;
                }
                m_SelectionRect.EndPoint = dragPoint;
            }
        }


        /// <summary>
        /// Moves a block so that the pointer keeps its grab point on the block. The first move
        /// stores the grab distance, and each move then requests a snapped start time through
        /// TimelineTrack and auto-scrolls toward the pointer.
        /// </summary>
        private void DragBlock(TimelineBlock item, Double mousePosX, Boolean isForward) {
            TimeSpan? itemStartTime = TimelinePanel.GetStartTime(item);

            if (itemStartTime != null) {
                Mouse.Capture(this);
                Mouse.SetCursor(ms_DragCursor);

                Double? itemDragOffset = GetDragOffset(item);
                if (itemDragOffset == null) {
                    TimelineTrack.SetIsDragging(item, true);
                    // If Item has an endTime, record the delta between the start of the item and the mousePos.
                    itemDragOffset = TimelinePanel.GetEndTime(item) == null ? 0 : Offset + mousePosX - (itemStartTime.Value.Ticks * PixelsPerTick);
                    // Stored on the block, so later moves of the same drag reuse it instead of
                    // recomputing it from the block's changing start.
                    Timeline.SetDragOffset(item, itemDragOffset);
                }

                // Example: block start 10 s at 8 px/s is 80 px; a first move at x 100 with Offset
                // 0 stores 20 px. A later move at x 140 passes 120 px, giving 15 s before
                // snapping. A point block stores 0, so its start follows the pointer.
                TimeSpan itemDragStartTime =
                    TimeSpan.FromTicks(GetDragTicks(item, mousePosX - itemDragOffset.Value, isForward));
                TimelineTrack.SetDesiredDragTime(item, itemDragStartTime);

                // The pointer time, not the block start, drives auto-scroll, so the view follows
                // the pointer.
                Double time = (Offset + mousePosX) / PixelsPerTick;
                TimeSpan newTime = TimeSpan.FromTicks((Int64)time);
                ScrollToTime(newTime);
            }
        }

        /// <summary>
        /// Only items that have a start time are dragged. The pointer time goes through grid
        /// snapping and clamping; the playhead uses the DragStartTime path, while other items get
        /// StartTime set directly. The view then auto-scrolls toward that time.
        /// </summary>
        private void DragItem(FrameworkElement item, Double mousePosX, Boolean isForward) {
            TimeSpan? itemStartTime = TimelinePanel.GetStartTime(item);
            if (itemStartTime != null) {
                Mouse.Capture(this);
                Mouse.SetCursor(ms_DragCursor);

                TimeSpan startTime = TimeSpan.FromTicks(GetStartTicks(mousePosX));

                if (IsCurrentItem(item)) {
                    DragCurrent(item, startTime, isForward);
                }
                else {
                    TimelinePanel.SetStartTime(item, startTime);
                }

                ScrollToTime(startTime);
            }
            
        }

        /// <summary>
        /// Snaps to markers as a zero-length span, with start equal to end and duration 0. The
        /// result goes to DragStartTime on both playhead parts rather than to StartTime, which
        /// UnDragCurrent sets when the button is released.
        /// </summary>
        private void DragCurrent(FrameworkElement item, TimeSpan mouseStart, Boolean isForward) {
            if (SnapToMarkers) {
                Int64 proximity = GetTickSnapProximity();

                Int64 tempStart = mouseStart.Ticks;
                mouseStart = TimeSpan.FromTicks(SnapToMarkersTicks(tempStart, tempStart, 0, proximity, isForward));
            }
            TimelinePanel.SetDragStartTime(m_CurrentArrow, mouseStart);
            TimelinePanel.SetDragStartTime(m_CurrentLine, mouseStart);

            // One updater is created per drag and given every snapped time; OnPreviewMouseUp
            // disposes it.
            if (m_TimedStartTimeUpdater == null) {
                m_TimedStartTimeUpdater = new TimedStartTimeUpdater(item, TimeSpan.FromMilliseconds(200));
            }

            m_TimedStartTimeUpdater.StartTimeChanged(mouseStart);
        }

        /// <summary>
        /// Computes a block's start from the pointer. Grid snapping comes first, then event
        /// snapping, then marker snapping. Marker snapping receives the end computed before event
        /// snapping, so it can override the event result.
        /// </summary>
        private Int64 GetDragTicks(TimelineBlock item, Double mouseX, Boolean isForward) {
            Int64 proximity = GetTickSnapProximity();
            Int64 duration = item.DurationTicks;
            Int64 startTicks = GetStartTicks(mouseX);
            Int64 endTicks = startTicks + duration;

            if (SnapToEvents) {
                startTicks = SnapToEventTicks(item, startTicks, endTicks, duration, proximity, isForward);
            }
            if (SnapToMarkers) {
                startTicks = SnapToMarkersTicks(startTicks, endTicks, duration, proximity, isForward);
            }

            return startTicks;
        }

        private TimedStartTimeUpdater m_TimedStartTimeUpdater;

        /// <summary>
        /// Snapping reaches at most one minor increment of the current zoom level.
        /// </summary>
        private Int64 GetTickSnapProximity() {
            return CurrentIncrement.MinorIncrement.Ticks;
        }

        /// <summary>
        /// Forward, it takes the first sibling in panel order whose start lies just after the
        /// dragged end and places the block so its end meets that start. Example: proximity 1 s,
        /// duration 5 s, end 17 s, sibling at 17.6 s gives a start of 12.6 s. Backward, it takes
        /// the last sibling whose end lies just before the start and uses that end. Exact touches
        /// are not counted.
        /// </summary>
        private Int64 SnapToEventTicks(TimelineBlock item, Int64 startTicks, Int64 endTicks, Int64 durationTicks,
                                       Int64 tickProximity, Boolean isForward) {
            Int64 ticks = startTicks;
            var panel = item.FindVisualParent<TimelinePanel>();
            if (panel != null) {
                if (isForward) {
                    UIElement snappedItem =
                        panel.Children.Cast<UIElement>().FirstOrDefault(
                            x => {
                                TimeSpan? xTime = TimelinePanel.GetStartTime(x);
                                return (xTime != null && !Object.Equals(x, item) &&
                                        endTicks < xTime.Value.Ticks
                                            ? endTicks > xTime.Value.Ticks - tickProximity
                                            : false);
                            });
                    if (snappedItem != null) {
                        TimeSpan? xTimeSpan = TimelinePanel.GetStartTime(snappedItem);
                        if (xTimeSpan != null) {
                            ticks = xTimeSpan.Value.Ticks - durationTicks;
                        }
                    }
                }
                else {
                    UIElement snappedItem =
                        panel.Children.Cast<UIElement>().LastOrDefault(
                            x => {
                                TimeSpan? xTime = TimelinePanel.GetEndTime(x);
                                return (xTime != null && !Object.Equals(x, item) &&
                                        ticks > xTime.Value.Ticks
                                            ? ticks < xTime.Value.Ticks + tickProximity
                                            : false);
                            });
                    if (snappedItem != null) {
                        TimeSpan? xTimeSpan = TimelinePanel.GetEndTime(snappedItem);
                        if (xTimeSpan != null) {
                            ticks = xTimeSpan.Value.Ticks;
                        }
                    }
                }
            }
            return ticks;
        }

        private Int64 SnapToMarkersTicks(Int64 startTicks, Int64 endTicks, Int64 durationTicks,
                                       Int64 tickProximity, Boolean isForward) {
            Int64 ticks = startTicks;
            // Forward drags compare the block's end with the markers, and backward drags compare
            // its start.
            Int64 ticksToUse = isForward ? endTicks : startTicks;
            if (CuePointsPanel != null && StartEndPanel != null) {
                // Markers are cue points followed by the start/end overlay markers; Union drops
                // any element present in both.
                IEnumerable<UIElement> markers = CuePointsPanel.Children.Cast<UIElement>().Union
                    (StartEndPanel.Children.Cast<UIElement>());
                UIElement snappedItem =
                    markers.FirstOrDefault(x => {
                        TimeSpan? xTime = TimelinePanel.GetStartTime(x);
                        return (xTime != null &&
                            ((ticksToUse > xTime.Value.Ticks && ticksToUse < xTime.Value.Ticks + tickProximity) ||
                                (ticksToUse < xTime.Value.Ticks && ticksToUse > xTime.Value.Ticks - tickProximity)));
                    });

                if (snappedItem != null) {
                    TimeSpan? xTimeSpan = TimelinePanel.GetStartTime(snappedItem);
                    if (xTimeSpan != null) {
                        ticks = xTimeSpan.Value.Ticks;
                        if (isForward) {
                            ticks -= durationTicks;
                        }
                    }
                }
            }

            return ticks;
        }

        /// <summary>
        /// Converts a pointer x to ticks. With SnapToGrid it rounds to the nearest minor increment
        /// using Math.Round's default round-half-to-even: 100 px at 8 px/s is 12.5 s, which becomes
        /// 12 s with a 1 s minor. The result is clamped to the range 0 to MaxTime.
        /// </summary>
        private Int64 GetStartTicks(Double mouseX) {
            Int64 startTicks = SnapToGrid
                           ? (Int64)Math.Round((Offset + mouseX) / PixelsPerTick / CurrentIncrement.MinorIncrement.Ticks)
                             * CurrentIncrement.MinorIncrement.Ticks
                           : (Int64)((Offset + mouseX) / PixelsPerTick);
            startTicks = Math.Max(0,
                                  Math.Min(startTicks,
                                           MaxTime.Ticks));
            return startTicks;
        }

        #region Auto Scroll
        /// <summary>
        /// Auto-scroll keeps a margin of one fifth of the view width; 800 px at 8 px/s gives 20 s.
        /// A time before the view moves it to the left edge. In a 0–100 s view, a time of 90 s
        /// passes 80 s, so Offset grows by (90−80)×8 = 80 px and the time sits 20 s from the right
        /// edge. Times inside the view cause no scroll.
        /// </summary>
        private void ScrollToTime(TimeSpan time) {
            TimeSpan threshold = TimeSpan.FromTicks((long)((GetTimespanWidth() / 5) / PixelsPerTick));

            if (time < ViewStartTime) {
                Double offset = time.Ticks * PixelsPerTick;
                SetValue(OffsetProperty, offset);
            }
            else if (time > ViewEndTime.Add(-threshold))    //Auto Scroll
            {
                Double offset = ((time.Ticks - ViewEndTime.Add(-threshold).Ticks) * PixelsPerTick) + Offset;

                Double maxScrollOffset = (MaxTime.Ticks * PixelsPerTick) - GetTimespanWidth();
                if (offset > maxScrollOffset) {
                    offset = maxScrollOffset;
                }
                SetValue(OffsetProperty, offset);
            }
        }
        #endregion

        #region Selection
        /// <summary>
        /// Blocks currently selected, kept in step with their IsSelected flags by BlockSelected and
        /// ClearSelectedItems.
        /// </summary>
        private readonly List<TimelineBlock> m_Selecteditems;

        /// <summary>
        /// Deselects every block except the ones passed in. It works on a copy so the list can be
        /// changed inside the loop, and each block leaves the list before its IsSelected is
        /// cleared, so a re-entering deselect notification finds nothing left to remove.
        /// </summary>
        private void ClearSelectedItems(params TimelineBlock[] remainingBlocks) {

            List<TimelineBlock> selectedItems = SelectedItems.ToList();
            foreach (TimelineBlock block in selectedItems.Except(remainingBlocks)) {
                SelectedItems.Remove(block);
                block.IsSelected = false;
            }
        }

        public List<TimelineBlock> SelectedItems { get { return m_Selecteditems; } }
        #endregion

        private TimelinePanel m_CuePointsPanel;
        private TimelinePanel m_StartEndPanel;

        /// <summary>
        /// The cue point part is an ItemsControl, so its items panel is found by searching its
        /// visual children. Null is returned until the template has been applied and generated.
        /// </summary>
        private TimelinePanel GetCuePointsPanel() {
            if (this.Template != null) {
                ItemsControl cuePointsItemsControl = this.Template.FindName("PART_CuePoints", this) as ItemsControl;
                if(cuePointsItemsControl == null) {
                    return null;
                }
                return cuePointsItemsControl.FindVisualChild<TimelinePanel>();
            }
            return null;
        }

        /// <summary>
        /// The start/end overlay part is itself the panel.
        /// </summary>
        private TimelinePanel GetStartEndPanel() {
            if (this.Template != null) {
                return this.Template.FindName("PART_OverlayPanel", this) as TimelinePanel;
            }
            return null;
        }

        /// <summary>
        /// A new size changes the visible width, so the scroll range, view end and indicators are
        /// recomputed.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);
            RulerSizeChanged();
        }

        /// <summary>
        /// Repeats the style sync after initialization; each sync does nothing until the
        /// frozen-tracks part has been found.
        /// </summary>
        public override void EndInit() {
            base.EndInit();

            SyncGroupStyles();
            SyncTrackStyles();
        }

        /// <summary>
        /// Items that are already TimelineTrack instances are used directly; any other item is
        /// wrapped in a new TimelineTrack.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item){
 	        return item is TimelineTrack;
        }

        protected override DependencyObject GetContainerForItemOverride(){
 	        return new TimelineTrack();
        }

        /// <summary>
        /// Acts only when an item drag, a block drag or a rubber band is active. It releases
        /// capture, commits the block and playhead drags, applies the rubber band, disposes the
        /// playhead updater and clears the shared drag fields before marking the event handled.
        /// Mouse ups with no drag pass through unhandled.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (ms_DragItem != null || ms_DragBlock != null ||
                (m_SelectionRect != null && m_SelectionRect.IsEnabled)) {
                Mouse.Capture(null);

                if (ms_DragBlock != null) {
                    UnDragBlock();
                }

                if (ms_DragItem != null && IsCurrentItem(ms_DragItem)) {
                    UnDragCurrent();
                }

                if (m_SelectionRect != null && m_SelectionRect.IsEnabled) {
                    SelectIntersectingItems(new Rect(m_SelectionRect.SelectionLeft, m_SelectionRect.SelectionTop,
                                                     m_SelectionRect.SelectionWidth, m_SelectionRect.SelectionHeight));
                    m_SelectionRect.IsEnabled = false;
                }

                if (m_TimedStartTimeUpdater != null) {
                    m_TimedStartTimeUpdater.Dispose();
                    m_TimedStartTimeUpdater = null;
                }
                ms_DragItem = null;
                ms_DragBlock = null;

                e.Handled = true;
                Mouse.SetCursor(Cursors.Arrow);
            }

            base.OnPreviewMouseUp(e);
        }
    }
}
