/*
 * Collects every file path and subfolder path under a root into two sorted sets that the caller
 * supplies. It walks the folders with an explicit stack rather than by recursion. Folders that
 * deny access or fail with an IO error are logged and skipped, and the walk goes on. Any other
 * exception stops the walk and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace common
{
    /// <summary>
    /// ドライブ内の全フォルダ・全ファイル一覧取得クラス
    /// </summary>
    public static class clsAllFileList
    {
        /// <summary>
        /// ドライブ以下の全フォルダと全ファイルのパスを取得する。読めないフォルダは飛ばす
        /// </summary>
        public static bool GetAllFileList(string sDriveLetter, ref SortedSet<string> sortedSetAllFolderPath, ref SortedSet<string> sortedSetAllFilePath)
        {
            try
            {
                if (!Directory.Exists(sDriveLetter))
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "全ファイル一覧取得 : ドライブなし " + sDriveLetter);
                    return false;
                }
                // A stack gives a depth-first walk without recursion, so a deep tree cannot
                // overflow the call stack; the root itself is never added to the folder set.
                Stack<string> stackFolder = new Stack<string>();
                stackFolder.Push(sDriveLetter);
                while (stackFolder.Count > 0)
                {
                    string sFolder = stackFolder.Pop();
                    try
                    {
                        // Files are added before subfolders are listed, so a folder whose file
                        // list succeeds but whose subfolder list fails still keeps its files; the
                        // sets are not cleared, so results add to what they already hold.
                        foreach (string sFilePath in Directory.GetFiles(sFolder))
                        {
                            sortedSetAllFilePath.Add(sFilePath);
                        }
                        foreach (string sSubFolder in Directory.GetDirectories(sFolder))
                        {
                            sortedSetAllFolderPath.Add(sSubFolder);
                            stackFolder.Push(sSubFolder);
                        }
                    }
                    catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
                    {
                        clsLogger.WriteLog(LogLevel.DEBUG, "全ファイル一覧取得 : 読み込み不可フォルダ " + sFolder);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString());
                return false;
            }
        }
    }
}
