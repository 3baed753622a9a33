/*
 * Walks the current working directory recursively, computes an MD5 hex digest for each file, and
 * writes a JSON array of name, relative-path and hash records to webfileconfigure.txt in that same
 * directory. Main deletes the previous output first, GetAll gathers full paths, GetMD5HashFromFile
 * hashes each one, and files that fail are left out. MyFile is the record Json.NET serializes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace CalcMD5
{
  [DataContract]
  public class MyFile
  {
    private string name;
    private string path;
    private string md5;

    [DataMember(Order = 0, IsRequired = true)]
    public string Name
    {
      get { return this.name;}
      set { this.name = value;}
    }

    [DataMember(Order = 1)]
    public string Path
    {
      get { return this.path; }
      set { this.path = value; }
    }

    [DataMember(Order = 2)]
    public string MD5
    {
      get { return this.md5; }
      set { this.md5 = value; }
    }
  }

  class Program
  {
    static void Main(string[] args)
    {
      String strCompareDir = Environment.CurrentDirectory;
      string webFileCfgPath = Path.Combine(strCompareDir, "webfileconfigure.txt");
      // Deleting the old output before listing keeps it out of the list, so it is not hashed into
      // its own contents.
      if(File.Exists(webFileCfgPath))
      {
        File.Delete(webFileCfgPath);
      }
      List<MyFile> listFile = new List<MyFile>();
      ArrayList arrayListStr = GetAll(new DirectoryInfo(strCompareDir));
      for (int i = 0; i < arrayListStr.Count; i++)
      {
        string filePath = arrayListStr[i].ToString();
        try
        {
          string md5 = GetMD5HashFromFile(filePath);
          MyFile tmpFile = new MyFile();
          tmpFile.Name = Path.GetFileName(filePath);
          // Removing the root prefix gives a path relative to it; e.g. root C:\site and file
          // C:\site\img\a.png give "\img", then "img" once the leading separator is stripped.
          // Files directly in the root get "".
          string path = Path.GetDirectoryName(filePath).Replace(strCompareDir, "");
          if(path.Length > 0 && path.Substring(0,1).Equals(Path.DirectorySeparatorChar.ToString()))
          {
            path = path.Substring(1);
          }
          tmpFile.Path = path;
          tmpFile.MD5 = md5;
          listFile.Add(tmpFile);
        }
        catch(Exception)
        {
          //此处先不用管，让跑错的文件漏掉吧
        }
      }
      string jsonStr = JsonConvert.SerializeObject(listFile);
      FileStream fileStreamComCfg = new FileStream(webFileCfgPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
      StreamWriter swComCfg = new StreamWriter(fileStreamComCfg);
      //截取文件字符串，避免jsonString如果短在新写，保留上次的没清除干净的字符串
      fileStreamComCfg.SetLength(0);
      swComCfg.Write(jsonStr);
      swComCfg.Close();
    }

    /// <summary>
    /// Returns full paths with this directory's own files first, then each subdirectory's files in
    /// turn, collected recursively.
    /// </summary>
    private static ArrayList GetAll(DirectoryInfo dir)
    {
      //获取文件夹下所有的文件
      ArrayList arrayList = new ArrayList();

      FileInfo[] allFile = dir.GetFiles();//获取目录下（不包含子目录）的文件
      foreach (FileInfo fi in allFile)
      {
        arrayList.Add(fi.FullName);
      }
      DirectoryInfo[] allDir = dir.GetDirectories();//获取dir目录下所有的子目录
      foreach (DirectoryInfo d in allDir)
      {
        arrayList.AddRange(GetAll(d));
      }
      return arrayList;
    }

    //计算文件MD5
    public static String GetMD5HashFromFile(string fileName)
    {
      try
      {
        FileStream file = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] retVal = md5.ComputeHash(file);
        file.Close();
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < retVal.Length; i++)
        {
          // "x2" writes each byte as two lowercase hex digits, so the 16-byte digest becomes 32
          // characters; byte 10 becomes "0a".
          sb.Append(retVal[i].ToString("x2"));
        }
        return sb.ToString();
      }
      catch (Exception ex)
      {
        // Only the inner message is kept. Main catches this and skips the file.
        throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
      }
    }
  }
}
