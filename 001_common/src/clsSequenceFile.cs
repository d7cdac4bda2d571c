/*
 * Creates the first free numbered file in a folder, counting up from a start index; if another
 * process takes the same number first, it moves on to the next one.
 */
using System;
using System.IO;

namespace common
{
    /// <summary>
    /// 連番ファイル作成クラス（フォルダ\タイトル + 連番(桁数固定) + 拡張子）
    /// </summary>
    public static class clsSequenceFile
    {
        /// <summary>
        /// nStartIndex から順に、まだ無い番号のファイルを新規作成して開く
        /// </summary>
        public static FileStream OpenFile(string sFolder, string sTitle, string sExt, int nNumberColumn, int nStartIndex, out string sNewFilePath, out int nFileIndex)
        {
            // When the index overflows past int.MaxValue it turns negative, the loop ends, and the
            // IOException below is thrown; a negative start index throws at once.
            for (nFileIndex = nStartIndex; nFileIndex >= 0; nFileIndex++)
            {
                // Example: title log, 4 digits, index 7 and extension .txt give log0007.txt;
                // PadLeft never truncates, so index 12345 gives log12345.txt.
                sNewFilePath = Path.Combine(sFolder, sTitle + nFileIndex.ToString().PadLeft(nNumberColumn, '0') + sExt);
                if (File.Exists(sNewFilePath))
                {
                    continue;
                }
                try
                {
                    return new FileStream(sNewFilePath, FileMode.CreateNew, FileAccess.ReadWrite);
                }
                catch (IOException)
                {
                    // 他プロセスが同じ番号を作成した場合は次の番号へ
                    if (!File.Exists(sNewFilePath))
                    {
                        throw;
                    }
                }
            }
            throw new IOException("連番ファイル番号の上限 : " + sTitle);
        }
    }
}
