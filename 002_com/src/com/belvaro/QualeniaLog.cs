using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using com.belvaro;
using UnityEngine;

/// <summary>
/// Simple wrapper around Unity debug logger. Adds optional prefix to each message
/// </summary>
namespace com.belvaro
{
  /// <summary>
  /// Class implementing a proxy for Debug.Log.
  /// </summary>
  public class QualeniaLog
  {
    //---------------------------------------
    // CTOR
    //---------------------------------------
    public QualeniaLog(string prefix = "")
    {
      // A null prefix throws here. An empty prefix leaves messages bare instead of producing "[]
      // ". For example, prefix "Net" gives "[Net] connected".
      if( prefix.Length == 0)
      {
        this.mPrefix = prefix;
      }
      else
      {
        this.mPrefix = "["+prefix+"] ";
      }
    }

    //---------------------------------------
    // Logging functions
    //---------------------------------------
    public void Log( string msg )
    {
      // Messages are written only in the editor or a development build and are dropped in release
      // players.
      if (UnityEngine.Application.isEditor || (UnityEngine.Debug.isDebugBuild))
      {
        UnityEngine.Debug.Log(this.mPrefix + msg);        
      }
    }

    public void LogWarning(string msg)
    {
      if (UnityEngine.Application.isEditor || (UnityEngine.Debug.isDebugBuild))
      {
        UnityEngine.Debug.LogWarning(this.mPrefix + msg);
      }
    }

    public void LogException(Exception ex)
    {
      if (UnityEngine.Application.isEditor || (UnityEngine.Debug.isDebugBuild))
      {
          // The prefix is not applied to exceptions; Unity logs them unchanged.
          UnityEngine.Debug.LogException(ex);
      }
    }

    public void Log( string msg, params object[] args )
    {
      // string.Format runs before the editor/debug check, so its cost and any FormatException
      // occur even when the message is then discarded.
      this.Log(string.Format(msg, args));
    }

    public void LogWarning(string msg, params object[] args)
    {
      this.LogWarning(string.Format(msg, args));
    }

    private string mPrefix = string.Empty;
  }

  /// <summary>
  /// Class implementing access to a logger that is global to the whole app
  /// </summary>
  public class QualeniaLogger
  {
    /// <summary>
    /// Default log
    /// </summary>
    public static QualeniaLog Instance = new QualeniaLog(string.Empty);


    public QualeniaLogger()
    {
      
    }


    /// <summary>
    /// Creates a log with the specified prefix
    /// </summary>
    /// <param name="prefix"></param>
    /// <returns></returns>
    public static QualeniaLog GetLog(string prefix)
    {
      // A new logger is built on every call; nothing is cached per prefix.
      return new QualeniaLog(prefix);
    }

    public static void Log(string msg)
    {
      Instance.Log(msg);
    }

    public static void LogWarning(string msg)
    {
      Instance.LogWarning(msg);
    }

    public static void Log(string msg, params object[] args)
    {
      Instance.Log(string.Format(msg, args));
    }

    public static void LogWarning(string msg, params object[] args)
    {
      Instance.LogWarning(string.Format(msg, args));
    }

    public static void LogException(Exception ex)
    {
      Instance.LogException(ex);
    }
  }
}
