/*
 * Builds the text for an about dialog and for bug reports. One part is a product report taken from
 * the view model: version, set file, scene actor counts, options, process up-time, memory and
 * licence. The other is a system report produced by running dxdiag. Both texts are built on first
 * read and cached per instance, while the build year comes from the assembly's PE linker timestamp
 * and is cached in a static shared by all instances. The copy and email commands join the two
 * reports, so the first use of either may run dxdiag and wait for it.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Garvelix.UI.ViewModel.View;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Licence;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.Library.Commands;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Dialogs
{
  #region AboutDialogData

  public class AboutDialogData : BaseDialogData
  {
    #region Fields

    /// <summary>
    /// Cached build date shared by every instance; DateTime.MinValue means not yet read, so
    /// BuildYear opens the assembly file only while the field still holds that value.
    /// </summary>
    private static DateTime ms_BuildDate = DateTime.MinValue;
    #endregion

    #region Properties

    public string BuildYear
    {
      get
      {
        // The year is taken from the local-time date GetBuildDate returns, so a timestamp close to
        // the turn of a UTC year can show a different year depending on the machine's time zone.
        if (ms_BuildDate == DateTime.MinValue)
          ms_BuildDate = GetBuildDate();
        return ms_BuildDate.Year.ToString();
      }
    }

    public String LicenceInfo
    {
      // Calls the licence manager's ToString on every read; nothing is cached here.
      get { return GetVM().Licence.ToString(); }
    }

    private string m_GarvelixInfo = null;
    public String GarvelixInfo
    {
      get
      {
        // The report is built once per instance, so later changes to the scene, options or licence
        // are not reflected until a new AboutDialogData is created.
        if (m_GarvelixInfo == null)
        {
          StringBuilder garvelixInfo = new StringBuilder();
          garvelixInfo.Append("-------\r\n");
          garvelixInfo.Append("Version\r\n");
          garvelixInfo.Append("-------\r\n");
          garvelixInfo.AppendFormat("Version: {0}\r\n", Engine.Version);
          garvelixInfo.AppendLine();
          garvelixInfo.Append("--------\r\n");
          garvelixInfo.Append("Set File\r\n");
          garvelixInfo.Append("--------\r\n");
          garvelixInfo.AppendFormat("Filename: {0}\r\n", GetVM().SetFile.FileName);
          // Each history entry of the set file gets its own indented line after the file name.
          foreach (string history in GetVM().SetFile.History)
            garvelixInfo.AppendFormat(" History: {0}\r\n", history);
          garvelixInfo.AppendLine();

          // ----------
          // Scene info
          // ----------
          garvelixInfo.Append("-----\r\n");
          garvelixInfo.Append("Scene\r\n");
          garvelixInfo.Append("-----\r\n");
          // Each count enumerates AllActors again, and the per-type lines are counted
          // independently of the total.
          int totalCount = GetVM().Actors.AllActors.Count();
          int characterCount = GetVM().Actors.AllActors.OfType<Character>().Count();
          int importedCharacterCount = GetVM().Actors.AllActors.OfType<ImportedCharacter>().Count();
          int attachmentCount = GetVM().Actors.AllActors.OfType<CharacterItem>().Count();
          int propCount = GetVM().Actors.AllActors.OfType<Prop>().Count();
          int importedPropCount = GetVM().Actors.AllActors.OfType<ImportedProp>().Count();
          int lightCount = GetVM().Actors.AllActors.OfType<Light>().Count();
          int backdropCount = GetVM().Actors.AllActors.OfType<Backdrop>().Count();
          int cameraCount = GetVM().Actors.AllActors.OfType<Camera>().Count();
          int effectsCount = GetVM().Actors.AllActors.OfType<Effect>().Count();
          int groupCount = GetVM().Actors.AllActors.OfType<Group>().Count();
          int trackCount = GetVM().Tracks.AllTracks.Count();
          int blockCount = GetVM().Tracks.AllBlocks.Count();

          garvelixInfo.AppendFormat("Total actors: {0}\r\n", totalCount);
          // Zero-count categories are skipped: the conditional format string becomes "" so the
          // argument is dropped and nothing is appended. With 3 characters of which 1 is imported
          // this writes "  Characters: 3(1 imported)" and ends the line; with none imported it
          // just ends the line.
          if (characterCount > 0)
          {
            garvelixInfo.AppendFormat("  Characters: {0}", characterCount);
            garvelixInfo.AppendFormat(importedCharacterCount > 0 ? "({0} imported)\r\n" : "\r\n", importedCharacterCount);
          }
          garvelixInfo.AppendFormat(attachmentCount > 0 ? " Attachments: {0}\r\n" : "", attachmentCount);
          if (propCount > 0)
          {
            garvelixInfo.AppendFormat("       Props: {0}", propCount);
            garvelixInfo.AppendFormat(importedPropCount > 0 ? "({0} imported)\r\n" : "\r\n", importedPropCount);
          }
          garvelixInfo.AppendFormat(lightCount > 0 ? "      Lights: {0}\r\n" : "", lightCount);
          garvelixInfo.AppendFormat(backdropCount > 0 ? "   Backdrops: {0}\r\n" : "", backdropCount);
          garvelixInfo.AppendFormat(cameraCount > 0 ? "     Cameras: {0}\r\n" : "", cameraCount);
          garvelixInfo.AppendFormat(effectsCount > 0 ? "     Effects: {0}\r\n" : "", effectsCount);
          garvelixInfo.AppendFormat(groupCount > 0 ? "      Groups: {0}\r\n" : "", groupCount);
          garvelixInfo.AppendFormat(trackCount > 0 ? "      Tracks: {0}\r\n" : "", trackCount);
          garvelixInfo.AppendFormat(blockCount > 0 ? "      Blocks: {0}\r\n" : "", blockCount);
          garvelixInfo.AppendLine();

          // ------------
          // Options info
          // ------------
          bool canDX11, isDX11;
          float volume;
          bool isMouseInverted;
          uint language;
          // All options are read from the services API in a single call through out parameters.
          ApiManager.GetOptions(out canDX11, out isDX11, out volume, out isMouseInverted, out language);

          // language packs three characters into its low 24 bits, highest byte first, and the top
          // byte is ignored; for example 0x00414243 becomes "ABC".
          string languageCode = new string(new char[]{(char)((language & 0xff0000) >> 16),
                               (char)((language & 0x00ff00) >> 8),
                               (char)((language & 0x0000ff) >> 0)});
          garvelixInfo.Append("-------\r\n");
          garvelixInfo.Append("Options\r\n");
          garvelixInfo.Append("-------\r\n");
          garvelixInfo.AppendFormat("Can DX11: {0}\r\n", canDX11 ? "Yes" : "No");
          garvelixInfo.AppendFormat(" Is DX11: {0}\r\n", isDX11 ? "Yes" : "No");
          garvelixInfo.AppendFormat("Language: {0}\r\n", languageCode);
          garvelixInfo.AppendLine();

          // --------------
          // Process info!
          // --------------
          TimeSpan upTime = DateTime.Now - Process.GetCurrentProcess().StartTime;
          garvelixInfo.Append("-------\r\n");
          garvelixInfo.Append("Process\r\n");
          garvelixInfo.Append("-------\r\n");
          garvelixInfo.Append("Up-time: ");
          // Each unit is printed only once the whole duration exceeds one of that unit, and the
          // printed values are remainders within the larger unit. For 90 minutes, TotalHours is
          // 1.5, so the line reads "1 hours, 30 minutes, 0 seconds". Seconds are always printed.
          garvelixInfo.AppendFormat(upTime.TotalDays > 1 ? "{0} days, " : "", upTime.Days);
          garvelixInfo.AppendFormat(upTime.TotalHours > 1 ? "{0} hours, " : "", upTime.Hours);
          garvelixInfo.AppendFormat(upTime.TotalMinutes > 1 ? "{0} minutes, " : "", upTime.Minutes);
          garvelixInfo.AppendFormat("{0} seconds\r\n", upTime.Seconds);
          garvelixInfo.AppendLine();

          // --------------
          // Memory status!
          // --------------
          garvelixInfo.Append("------\r\n");
          garvelixInfo.Append("Memory\r\n");
          garvelixInfo.Append("------\r\n");
          // {0:N} adds group separators and the culture's default decimal places; {0:#.##} further
          // down keeps at most two decimals.
          garvelixInfo.AppendFormat("Physical memory: {0:N} MB ({1:N} used)\r\n", GetVM().Memory.TotalPhysical.Mb, GetVM().Memory.UsedPhysical.Mb);
          garvelixInfo.AppendFormat(" Virtual memory: {0:N} MB ({1:N} used)\r\n", GetVM().Memory.TotalVirtual.Mb, GetVM().Memory.UsedVirtual.Mb);
          garvelixInfo.AppendFormat(" Working memory: {0:#.##}% used\r\n", GetVM().Memory.WorkingUsedPercentage);
          garvelixInfo.AppendFormat("  Is low memory: {0}\r\n", GetVM().Memory.IsLowMemory ? "Yes" : "No");
          garvelixInfo.AppendLine();

          // ------------
          // Licence info
          // ------------
          LicenceManager licensing = GetVM().Licence;
          string licensee = licensing.UserName;
          string licenseType = licensing.LicenceType;
          string issuedDate = licensing.IssuedDate;
          string startDate = licensing.StartDate;
          string endDate = licensing.EndDate;
          string comment = licensing.Comment;
          garvelixInfo.Append("-------\r\n");
          garvelixInfo.Append("Licence\r\n");
          garvelixInfo.Append("-------\r\n");

          // The licence block is written only when a licensee name is present, with each remaining
          // field printed only if non-empty; otherwise the block is the single word Unlicensed.
          if (!string.IsNullOrEmpty(licensee))
          {
            garvelixInfo.AppendFormat(!string.IsNullOrEmpty(licensee) ? "Licencee: {0}\r\n" : "", licensee);
            garvelixInfo.AppendFormat(!string.IsNullOrEmpty(licenseType) ? "    Type: {0}\r\n" : "", licenseType);
            garvelixInfo.AppendFormat(!string.IsNullOrEmpty(issuedDate) ? "  Issued: {0}\r\n" : "", issuedDate);
            garvelixInfo.AppendFormat(!string.IsNullOrEmpty(startDate) ? "   Start: {0}\r\n" : "", startDate);
            garvelixInfo.AppendFormat(!string.IsNullOrEmpty(endDate) ? "     End: {0}\r\n" : "", endDate);
            garvelixInfo.AppendFormat(!string.IsNullOrEmpty(comment) ? " Comment: {0}\r\n" : "", comment);
          }
          else
            garvelixInfo.Append("Unlicensed\r\n");
          garvelixInfo.AppendLine();

          m_GarvelixInfo = garvelixInfo.ToString();
        }
        return m_GarvelixInfo;
      }
    }

    private string m_SysInfo = null;
    public String SysInfo
    {
      get
      {
        // A null cache means either not yet run or a previous attempt produced nothing, so the
        // next read tries again.
        if (m_SysInfo == null)
        {
          // Any exception while starting dxdiag or reading its report is swallowed, leaving
          // SysInfo null.
          try
          {
            // dxdiag writes its report to a file, which is read back once it exits
            string tempFileName = Path.GetTempFileName();
            // /t makes dxdiag save a text report to the quoted path; /64bit is added only in a
            // 64-bit process, otherwise the empty argument just leaves a double space.
            Process process = Process.Start(new ProcessStartInfo(
              "dxdiag.exe",
              string.Format("/t {0} \"{1}\"",
                System.Environment.Is64BitProcess ? "/64bit" : "",
                tempFileName))
                {
                  UseShellExecute = true,
                });
            if (process != null)
            {
              // The getter blocks here until dxdiag exits, so the first read of SysInfo takes as
              // long as the diagnostics run.
              process.WaitForExit();
              m_SysInfo = System.IO.File.ReadAllText(tempFileName);
              try
              {
                System.IO.File.Delete(tempFileName);
              }
              catch
              {
                // don't care if we can't delete the file.
              }
            }
          }
          catch (Exception)
          {
          }
        }
        return m_SysInfo;
      }
    }

    public bool IsPlayPlusBranding
    {
      get { return GetVM().Licence.IsPlayPlus; }
    }

    /// <summary>
    /// Each read of this property, and of EmailCommand, creates a new command object.
    /// </summary>
    public ICommand CopyToClipboardCommand
    {
      get { return new DelegateCommand(OnCopyToClipboard); }
    }

    public ICommand EmailCommand
    {
      get { return new DelegateCommand(OnEmail); }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Reading SysInfo here may first run dxdiag if no report is cached; a null SysInfo appends
    /// nothing.
    /// </summary>
    private void OnCopyToClipboard()
    {
      StringBuilder buf = new StringBuilder();
      buf.Append(GarvelixInfo);
      buf.AppendLine();
      buf.Append(SysInfo);
      buf.AppendLine();
      Clipboard.SetText(buf.ToString());
    }

    /// <summary>
    /// The mailto body is the placeholder text, four line breaks, then both reports, all escaped
    /// into one URI string that Process.Start is asked to open.
    /// </summary>
    private void OnEmail()
    {
      StringBuilder mailto = new StringBuilder();
      mailto.Append("mailto:bugs@product.example");
      mailto.Append("?subject=Bug submission");
      mailto.Append("&body=<Please describe your issue here.>");
      mailto.AppendLine();
      mailto.AppendLine();
      mailto.AppendLine();
      mailto.AppendLine();
      mailto.Append(GarvelixInfo);
      mailto.AppendLine();
      mailto.Append(SysInfo);

      mailto.Replace("%", "%25"); // replace % with %25 first (to avoid replacing all the %0a's below...)
      mailto.Replace("\r\n", "%0a"); // CRLF line-break (CRLF not always used interchangeably with LF)
      mailto.Replace("\n", "%0a"); // LF-only line-break

      Process.Start(mailto.ToString());
    }

    /// <summary>
    /// Reads the linker timestamp from the PE header of the calling assembly's file. The 32-bit
    /// value at offset 60 is where the PE signature starts, and the timestamp sits 8 bytes after it
    /// as seconds since the Unix epoch in UTC. Only the first 2048 bytes are read, so the header
    /// must begin within them.
    /// </summary>
    private static DateTime GetBuildDate()
    {
      string filePath = Assembly.GetCallingAssembly().Location;
      const int c_PeHeaderOffset = 60;
      const int c_LinkerTimestampOffset = 8;
      byte[] b = new byte[2048];
      using (Stream s = new FileStream(filePath, FileMode.Open, FileAccess.Read))
      {
        s.Read(b, 0, b.Length);
      }
      // For example, if offset 60 holds 128, the timestamp is read from bytes 136 to 139.
      int i = BitConverter.ToInt32(b, c_PeHeaderOffset);
      int secondsSince1970 = BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
      DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      dt = dt.AddSeconds(secondsSince1970);
      dt = dt.ToLocalTime();
      return dt;
    }
    #endregion

    #region BaseDialogData Methods

    /// <summary>
    /// The dialog factory receives this instance as the dialog's data.
    /// </summary>
    protected override IDialog CreateDialog()
    {
      return GetVM().Dialogs.CreateAboutDialog(this);
    }
    #endregion
  }
  #endregion
}
