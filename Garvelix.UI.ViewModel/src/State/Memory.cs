namespace Garvelix.UI.ViewModel.State
{
  using Garvelix.Services.Api;
  using Garvelix.UI.Library;
  using Garvelix.UI.Library.Commands;
  using Garvelix.UI.Library.Extensions;
  using Microsoft.VisualBasic.Devices;
  using System;
  using System.Windows.Threading;

  /// <summary>
  /// Provides extra information about the status of memory usage.
  /// </summary>
  public class Memory : BaseNotify
  {
    /// <summary>
    /// Contains information about memory storage
    /// </summary>
    public class Storage
    {
      /// <summary>Gets or sets the bytes.</summary>
      /// <value>The bytes.</value>
      public ulong Bytes
      {
        get;
        set;
      }

      /// <summary>Gets the kb.</summary>
      /// <value>The kb.</value>
      public double Kb
      {
        // Binary units: 1,048,576 bytes give 1024 Kb and 1 Mb.
        get { return Bytes / 1024.0; }
      }

      /// <summary>Gets the mb.</summary>
      /// <value>The mb.</value>
      public double Mb
      {
        get { return Kb / 1024.0; }
      }

      /// <summary>Gets the gb.</summary>
      /// <value>The gb.</value>
      public double Gb
      {
        get { return Mb / 1024.0; }
      }
    }

    /// <summary>
    /// Lowest used physical memory seen so far; working usage is measured above this baseline.
    /// </summary>
    private ulong? m_InitialUsage = null;
    private NotifyMember<Storage> m_TotalPhysical;
    private NotifyMember<Storage> m_UsedPhysical;
    private NotifyMember<Storage> m_TotalVirtual;
    private NotifyMember<Storage> m_UsedVirtual;
    private NotifyMember<double> m_WorkingUsedPercentage;
    private NotifyMember<bool> m_IsLowMemory;
    private DispatcherTimer m_Timer;
    /// <summary>
    /// Handlers start as empty delegates, so raising the events needs no null check.
    /// </summary>
    private event EventHandler ChangedInternal = delegate { };
    /// <summary>
    /// Occurs when the memory info changes.
    /// </summary>
    public event EventHandler Changed
    {
      add { ChangedInternal += value; }
      remove { ChangedInternal -= value; }
    }

    private event EventHandler IsLowMemoryChangedInternal = delegate { };
    /// <summary>
    /// Occurs when the low memory warning changes.
    /// </summary>
    public event EventHandler IsLowMemoryChanged
    {
      add { IsLowMemoryChangedInternal += value; }
      remove { IsLowMemoryChangedInternal -= value; }
    }

    /// <summary>
    /// Initialises a new instance of the <see cref="Memory"/> class.
    /// </summary>
    public Memory()
    {
      // The timer is built only when the API manager initialises.
      ApiManager.OnInitialise += ApiManager_OnInitialise;
      ApiManager.OnMemoryChanged += ApiManager_OnMemoryChanged;

      m_TotalPhysical = new NotifyMember<Storage>(this, "TotalPhysical", new Storage());
      m_UsedPhysical = new NotifyMember<Storage>(this, "UsedPhysical", new Storage());
      m_TotalVirtual = new NotifyMember<Storage>(this, "TotalVirtual", new Storage());
      m_UsedVirtual = new NotifyMember<Storage>(this, "UsedVirtual", new Storage());
      m_WorkingUsedPercentage = new NotifyMember<double>(this, "WorkingUsedPercentage", 0.0);
      m_IsLowMemory = new NotifyMember<bool>(this, "IsLowMemory", false);
      m_IsLowMemory.Changed += IsLowMemory_Changed;
    }

    /// <summary>
    /// Gets or sets the total physical memory.
    /// </summary>
    /// <value>The total physical memory.</value>
    public Storage TotalPhysical
    {
      get { return m_TotalPhysical.Value; }
      set { m_TotalPhysical.Value = value; }
    }

    /// <summary>
    /// Gets or sets the used physical memory.
    /// </summary>
    /// <value>The used physical memory.</value>
    public Storage UsedPhysical
    {
      get { return m_UsedPhysical.Value; }
      set { m_UsedPhysical.Value = value; }
    }

    /// <summary>
    /// Gets or sets the total virtual memory.
    /// </summary>
    /// <value>The total virtual memory.</value>
    public Storage TotalVirtual
    {
      get { return m_TotalVirtual.Value; }
      set { m_TotalVirtual.Value = value; }
    }

    /// <summary>
    /// Gets or sets the used virtual memory.
    /// </summary>
    /// <value>The used virtual memory.</value>
    public Storage UsedVirtual
    {
      get { return m_UsedVirtual.Value; }
      set { m_UsedVirtual.Value = value; }
    }

    /// <summary>
    /// Gets or sets the working used percentage.
    /// </summary>
    /// <value>The working used percentage.</value>
    public double WorkingUsedPercentage
    {
      get { return m_WorkingUsedPercentage.Value; }
      set { m_WorkingUsedPercentage.Value = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance has low memory.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is low memory; otherwise, <c>false</c>.
    /// </value>
    public bool IsLowMemory
    {
      get { return m_IsLowMemory.Value; }
      set { m_IsLowMemory.Value = value; }
    }

    /// <summary>
    /// Suspends syncing of the statistics.
    /// </summary>
    public void Suspend()
    {
      // m_Timer is created in ApiManager_OnInitialise, so Suspend and Resume need the API to be
      // initialised first.
      m_Timer.Stop();
    }

    /// <summary>
    /// Resumes syncing of the statistics.
    /// </summary>
    public void Resume()
    {
      m_Timer.Start();
    }

    /// <summary>
    /// Syncs the statistics.
    /// </summary>
    private void SyncStats()
    {
      ComputerInfo info = new ComputerInfo();

      // Each tick writes Bytes into the existing Storage objects; the NotifyMember holders keep
      // the same instance, so bindings to these properties are not re-notified here.
      TotalPhysical.Bytes = info.TotalPhysicalMemory;
      UsedPhysical.Bytes = info.TotalPhysicalMemory - info.AvailablePhysicalMemory;

      TotalVirtual.Bytes = info.TotalVirtualMemory;
      UsedVirtual.Bytes = info.TotalVirtualMemory - info.AvailableVirtualMemory;

      // The baseline only moves down, so working usage never counts below the lowest reading.
      if ((m_InitialUsage.HasValue == false) || (m_InitialUsage.Value > UsedPhysical.Bytes))
      {
        m_InitialUsage = UsedPhysical.Bytes;
      }

      // Both subtractions stay non-negative: the baseline never exceeds the used or total physical
      // bytes.
      ulong workingUsed = UsedPhysical.Bytes - m_InitialUsage.Value;
      ulong workingTotal = TotalPhysical.Bytes - m_InitialUsage.Value;
      // Example: total 8 GB, baseline 2 GB, used 5 GB gives 3 / 6 = 50 percent.
      double workingPercentage = ((double)workingUsed / (double)workingTotal) * 100.0;
      // Clamping keeps the bound value between 0 and 100.
      WorkingUsedPercentage = workingPercentage.Clamp(0.0, 100.0);
    }

    /// <summary>
    /// Called when the API Manager is initialised.
    /// </summary>
    private void ApiManager_OnInitialise()
    {
      SyncStats();
      m_Timer = new DispatcherTimer();
      m_Timer.Tick += Timer_Tick;
      // The timer is not started here; ticks begin only once Resume is called.
      m_Timer.Interval = TimeSpan.FromSeconds(1.0);
    }

    /// <summary>
    /// Called when the memory status changes.
    /// </summary>
    /// <param name="isLowMemory">If set to <c>true</c> is low on memory.</param>
    private void ApiManager_OnMemoryChanged(bool isLowMemory)
    {
      // Low memory is reported by the engine, separately from the timer statistics.
      IsLowMemory = isLowMemory;
    }

    /// <summary>
    /// Called when the timer elapses.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void Timer_Tick(object sender, EventArgs e)
    {
      SyncStats();
      // Listeners hear of fresh statistics only through this event.
      ChangedInternal(this, EventArgs.Empty);
    }

    /// <summary>
    /// Called when the low memory state changes.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void IsLowMemory_Changed(object sender, EventArgs e)
    {
      // Low memory changes are also raised as their own event for listeners that do not watch
      // property changes.
      IsLowMemoryChangedInternal(this, EventArgs.Empty);
    }
  }
}
