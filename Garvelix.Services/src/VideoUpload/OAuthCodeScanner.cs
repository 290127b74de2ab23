/*
 * Searches the window titles of every running process for an authorisation code and returns the
 * first one found, or null if no title matches. Scan walks the processes, GetWindowHandles
 * collects each process's windows thread by thread through the user32 P/Invoke declarations,
 * GetWindowTitle reads each title, and ParseCode applies the shared regex. The search stops at the
 * first non-empty code, so when several windows match, the result depends on the order in which
 * processes and threads are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;



namespace Garvelix.Services.VideoUpload
  {
  public static class OAuthCodeScanner
    {
    public static string Scan ()
      {
      Process[] processes = Process.GetProcesses ();

      foreach (Process proc in processes)
        {
        IEnumerable<IntPtr> windowHandles = GetWindowHandles (proc);

        foreach (IntPtr hwnd in windowHandles)
          {
          String windowTitle = GetWindowTitle (hwnd);
          String code        = ParseCode (windowTitle);

          if (!String.IsNullOrEmpty (code))
            return code;
          }
        }

      return null;
      }

    /// <summary>
    /// Collects the windows of every thread in the process; the callback returns true so that
    /// EnumThreadWindows keeps going through the full list instead of stopping after the first
    /// window.
    /// </summary>
    private static IEnumerable<IntPtr> GetWindowHandles (Process process)
      {
      List<IntPtr> hwnds = new List<IntPtr> ();

      foreach (ProcessThread thread in process.Threads)
        EnumThreadWindows (thread.Id, (hWnd, lParam) => { hwnds.Add (hWnd); return true; }, IntPtr.Zero);

      return hwnds;
      }

    /// <summary>
    /// Reads the length first to size the buffer; nMaxCount is one larger to leave room for the
    /// terminating null character. Windows with an empty title give null, which ParseCode treats as
    /// no match.
    /// </summary>
    private static String GetWindowTitle (IntPtr hwnd)
      {
      int length = GetWindowTextLength (hwnd);

      if (length > 0)
        {
        StringBuilder title = new StringBuilder (length);
        GetWindowText (hwnd, title, length + 1);

        return title.ToString();
        }

      return null;
      }

    private static String ParseCode (string windowTitle)
      {
      if (!String.IsNullOrEmpty (windowTitle))
        {
        var regex = ms_Regex.Match (windowTitle);
        if (regex.Success)
          return regex.Groups ["code"].Value;
        }

      return null;
      }

    private delegate bool EnumThreadDelegate (IntPtr hWnd, IntPtr lParam);
    
    [DllImport ("user32.dll")]
    static extern bool EnumThreadWindows (int dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

    [DllImport ("user32.dll")]
    static extern int GetWindowText (IntPtr hWnd, StringBuilder lpString, int nMaxCount);

    [DllImport ("user32.dll")]
    static extern int GetWindowTextLength (IntPtr hWnd);

    /// <summary>
    /// Needs the text "Garvelix ", then any text, then " Code=" followed by hex digits; for a title
    /// such as "Garvelix Upload Code=3fA9" the code group captures "3fA9".
    /// </summary>
    private static Regex ms_Regex = new Regex ("Garvelix (.*) Code=(?<code>[0-9A-Fa-f]+)", RegexOptions.Compiled);
    }
  }
