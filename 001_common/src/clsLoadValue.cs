/*
 * Reads a text file of tab-separated name and value lines, and assigns each value to the public
 * field of the given object that has the same name. Lines are first collected into a hashtable,
 * then the object's fields are walked once. Fields with no matching line keep their values.
 * Returns false when the file is missing or any step throws.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;

namespace common
{
    /// <summary>
    /// システム情報管理クラス
    /// </summary>
    public static class clsLoadValue
    {
        /// <summary>
        /// タブ区切りのファイルを読み込み、クラスの同名フィールドへ値をセットする
        /// </summary>
        /// <returns>成功・失敗</returns>
        public static bool LoadFile(string sPath, object objDataClass)
        {
            try
            {
                if (!File.Exists(sPath))
                {
                    return false;
                }

                Hashtable hashtableValue = new Hashtable();

                string[] sSpilt = new string[0];
                string sRead = "";
                using (StreamReader sr = new StreamReader(sPath))
                {
                    while ((sRead = sr.ReadLine()) != null)
                    {
                        // A line of at most one character cannot hold a name, a tab and a value,
                        // so it is skipped.
                        if (sRead.Length <= 1)
                        {
                            //問題外
                            continue;
                        }
                        else if (sRead.Substring(0, 1).Equals('#'))
                        {
                            //コメント行
                            continue;
                        }
                        sSpilt = sRead.Split('\t');
                        // Only the first two columns are used: a line of name, tab, 8080, tab, x
                        // stores name with value 8080, and a line without a tab is skipped.
                        if (sSpilt.Length < 2)
                        {
                            //未対応なので読み飛ばす
                            continue;
                        }
                        // When a name repeats, the first line wins. Names are matched
                        // case-sensitively.
                        if (hashtableValue.Contains(sSpilt[0]))
                        {
                            //同一キーが存在するためありえないが
                            //2個目以降は読み飛ばす
                            continue;
                        }
                        hashtableValue.Add(sSpilt[0], sSpilt[1]);
                    }
                }
                sSpilt = new string[0];
                sRead = null;

                //引数のクラスのメンバ変数名とハッシュテーブルのキーが合致する場合は値をセットする
                foreach (FieldInfo fieldInfo in objDataClass.GetType().GetFields())
                {
                    if (hashtableValue.Contains(fieldInfo.Name))
                    {
                        // The value is always set as a string, so a matching field must be of type
                        // string. Otherwise SetValue throws and the call returns false, after any
                        // earlier fields have already been set.
                        fieldInfo.SetValue(objDataClass, hashtableValue[fieldInfo.Name].ToString());
                    }
                }
                hashtableValue.Clear();
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                return false;
            }
        }
    }
}
