/*
 * Reads and writes a plain-text version manifest kept under Unity's persistent data path.
 * ReadLocalVersion loads Version.txt from disk, ReadVersion(string) takes manifest text, and both
 * feed the private line parser. That parser returns a name-to-entry dictionary, reports the
 * overall version through its out parameter, and stores the '$' entry in the shared dllPI field.
 * SaveVersion2SD overwrites the same Version.txt, so a later ReadLocalVersion reads it back.
 */
namespace CalriVex
{
  using System.IO;
  using System;
  using System.Text.RegularExpressions;
  using System.Text;
  using System.Collections.Generic;
  using UnityEngine;

  public class PacthInfo
  {
    public string strName;
    public int nVer;
    public uint dwCRC;
  }

  public class PatcherUtils : Singleton<PatcherUtils>
  {
    PacthInfo dllPI;
    /// <summary>
    /// Ends with a slash so file names can be appended directly.
    /// </summary>
    string strLocalAseetPath4CSharp = Application.persistentDataPath + "/";

    public PatcherUtils()
    {
      dllPI = new PacthInfo();
    }

    public Dictionary<string, PacthInfo> ReadLocalVersion(out String strVersion)
    {
      strVersion = "1.0.0";
      if (File.Exists(strLocalAseetPath4CSharp + "Version.txt"))
      {
        string[] lines = File.ReadAllLines(strLocalAseetPath4CSharp + "Version.txt");

        return ReadVersion(lines, out strVersion);
      }
      return new Dictionary<string, PacthInfo>();
    }

    public Dictionary<string, PacthInfo> ReadVersion(string text, out String strVersion)
    {
      string[] lines = text.Split('\n');
      return ReadVersion(lines, out strVersion);
    }

    /// <summary>
    /// Only lines starting with '#', '@' or '$' are used; others are skipped. Fields split on any
    /// whitespace run, so parms[0] is the marker token and data starts at index 1. A repeated '#'
    /// name makes Add throw, and a short or non-numeric line throws from indexing or Parse.
    /// </summary>
    private Dictionary<string, PacthInfo> ReadVersion(string[] lines, out String strVersion)
    {
      strVersion = "1.0.0";
      Dictionary<string, PacthInfo> files = new Dictionary<string, PacthInfo>();
      foreach (string line in lines)
      {
        if (line.StartsWith("#"))		// 资源文件名
        {
          string[] parms = Regex.Split(line, "\\s+");	// #文件名 版本 CRC
          PacthInfo pi = new PacthInfo();
          pi.strName = parms[1];
          pi.nVer = int.Parse(parms[2]);
          pi.dwCRC = uint.Parse(parms[3]);
          files.Add(pi.strName, pi);
        } else if (line.StartsWith("@"))
        {
          string[] parms = Regex.Split(line, "\\s+");	// @ 版本(大)
          strVersion = parms[1];
        }
        else if (line.StartsWith("$"))
        {
          string[] parms = Regex.Split(line, "\\s+");	// $ 文件名 版本 CRC
          // Not added to the returned dictionary; a later '$' line overwrites the earlier one in
          // the shared instance.
          dllPI.strName = parms[1];
          dllPI.nVer = int.Parse(parms[2]);
          dllPI.dwCRC = uint.Parse(parms[3]);
        }
      }

      return files;
    }

    public void SaveVersion2SD(string text)
    {
      string[] lines = text.Split('\n');
      // FileMode.Create truncates any existing manifest; a trailing '\n' in text becomes one extra
      // empty line, which the parser ignores.
      FileStream file = new FileStream(strLocalAseetPath4CSharp + "Version.txt", FileMode.Create);
      StreamWriter sw = new StreamWriter(file, System.Text.Encoding.Default);

      foreach (string line in lines)
      {
        sw.WriteLine(line);
      }

      sw.Close();
      file.Close();
    }
  }
}
