/*
 * Gives typed access to the ASP.NET session of the current request, so the rest of the code shares
 * its state only through HttpContext.Current. Most properties read or write one session key. Log
 * and FileRepostory are created on first read and stored. GenerPage lives in HttpContext.Items and
 * lasts only for the current request. Boolean flags read as false until they are set.
 */
using System;
using System.IO;
using System.Web;
using GWA;
using GWA.Engine;

/// <summary>
/// Stan sesji użytkownika: bieżący wniosek i generator, komunikaty, pliki do pobrania i flagi interfejsu.
/// </summary>
public static class GWASession
{
    /// <summary>
    /// Needs a live request with session state: with no HttpContext.Current or a null Session, the
    /// indexer call throws NullReferenceException.
    /// </summary>
    private static object Get(string key)
    {
        return HttpContext.Current.Session[key];
    }

    private static void Set(string key, object value)
    {
        HttpContext.Current.Session[key] = value;
    }

    private static bool GetBool(string key)
    {
        // A missing key and a value of another type both give false, because 'as bool?' yields
        // null for both.
        return (Get(key) as bool?) ?? false;
    }

    /// <summary>
    /// Przekierowuje na stronę końca sesji, gdy sesja nie ma już wniosku.
    /// </summary>
    public static void Assert()
    {
        // The || stops before CurrentXmlDoc is read when Session is null, so a missing session and
        // a session without a document are both treated as an ended session.
        if (HttpContext.Current.Session == null || CurrentXmlDoc == null)
            GWAApp.SessionEndRedirect();
    }

    public static EngineDefinition CurrentEngine
    {
        get { return (EngineDefinition)Get("CurrentEngine"); }
        set { Set("CurrentEngine", value); }
    }

    public static XmlDocClass CurrentXmlDoc
    {
        get { return (XmlDocClass)Get("CurrentXmlDoc"); }
        set { Set("CurrentXmlDoc", value); }
    }

    public static Logger Log
    {
        get
        {
            // Created lazily so callers never check for null; the new logger is stored before it
            // is returned, so later reads in the same session get the same instance with its
            // messages.
            Logger log = (Logger)Get("Log");
            if (log == null)
                Set("Log", log = new Logger());
            return log;
        }
    }

    /// <summary>
    /// Strona generatora obsługująca bieżące żądanie.
    /// </summary>
    public static Generator GenerPage
    {
        // Items is rebuilt for every request, so this must be set again on each request that needs
        // the page.
        get { return (Generator)HttpContext.Current.Items["GenerPage"]; }
        set { HttpContext.Current.Items["GenerPage"] = value; }
    }

    public static UsersFileRepository FileRepostory
    {
        get
        {
            UsersFileRepository repository = (UsersFileRepository)Get("FileRepostory");
            if (repository == null)
                Set("FileRepostory", repository = new UsersFileRepository());
            return repository;
        }
    }

    public static object Question
    {
        get { return Get("Question"); }
        set { Set("Question", value); }
    }

    public static bool ChecksumWasChanged
    {
        get { return GetBool("ChecksumWasChanged"); }
        set { Set("ChecksumWasChanged", value); }
    }

    public static bool ShowKSI
    {
        get { return GetBool("ShowKSI"); }
        set { Set("ShowKSI", value); }
    }

    public static bool NDW
    {
        get { return GetBool("NDW"); }
        set { Set("NDW", value); }
    }

    public static bool OnKSIPage
    {
        get { return GetBool("OnKSIPage"); }
        set { Set("OnKSIPage", value); }
    }

    public static string FileName
    {
        get { return (string)Get("FileName"); }
        set { Set("FileName", value); }
    }

    public static bool FileNameProvided
    {
        // A null name and an empty name both count as not provided.
        get { return !string.IsNullOrEmpty(FileName); }
    }

    public static void SetFileName(string path)
    {
        GWAApp.SetFileName(path);
    }

    public static string SigningNode
    {
        get { return (string)Get("SigningNode"); }
        set { Set("SigningNode", value); }
    }

    public static string SigningMessage
    {
        get { return (string)Get("SigningMessage"); }
        set { Set("SigningMessage", value); }
    }

    public static string ValidationErrorList
    {
        get { return (string)Get("ValidationErrorList"); }
        set { Set("ValidationErrorList", value); }
    }

    public static string XmlString
    {
        get { return (string)Get("XmlString"); }
        set { Set("XmlString", value); }
    }

    public static string lastsentfilename
    {
        get { return (string)Get("lastsentfilename"); }
        set { Set("lastsentfilename", value); }
    }

    public static string AuthenticateData
    {
        get { return (string)Get("AuthenticateData"); }
        set { Set("AuthenticateData", value); }
    }

    /// <summary>
    /// Katalog sesji w folderze tymczasowym aplikacji na pliki wysłane użytkownikowi.
    /// </summary>
    public static string DirName
    {
        get { return (string)Get("DirName"); }
        set { Set("DirName", value); }
    }

    /// <summary>
    /// Identyfikator oczekiwanego żądania; żądanie z innym hfSequenceID nie zmienia wniosku.
    /// </summary>
    public static string SequenceGUID
    {
        // Before the first GenerateNextSequenceGUID this gives the empty string, never null.
        get { return (string)Get("SequenceGUID") ?? string.Empty; }
    }

    public static void GenerateNextSequenceGUID()
    {
        // Each call replaces the expected ID, so a request that still carries the previous value
        // no longer matches.
        Set("SequenceGUID", Guid.NewGuid().ToString());
    }

    public static void SaveRenderedFile(string fileName, byte[] data)
    {
        try
        {
            // With DirName null the file goes straight into the temp folder; backslashes in
            // DirName become the platform separator, so the same stored value works where the
            // separator is '/'.
            string dir = Path.Combine(GWAApp.TempFolder, (DirName ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(dir);
            // Path.GetFileName keeps only the last segment, so any folders in fileName are dropped
            // and the file lands directly in dir; an existing file of that name is overwritten.
            File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(fileName)), data);
        }
        catch (Exception ex)
        {
            // Failures are only logged, and the caller is not told that the file was not written.
            GWA.GWADebug.LogFile.Append("SaveRenderedFile: " + ex.Message);
        }
    }
}
