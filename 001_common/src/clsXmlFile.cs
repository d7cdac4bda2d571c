/*
 * Saves objects as XML files and loads them back through XmlSerializer, with optional DES
 * encryption keyed by a string. Save uses the serializer the constructor built once for its type,
 * while the static Load builds a serializer for the type passed on each call. Both turn the key
 * string into the DES key and IV through ConvertKeyBytes, so a file must be loaded with the same
 * string it was saved with. Load with a key still reads plain XML, choosing the path by the file's
 * first bytes. Failures are returned as false rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

///****************************************************************************
/// <summary>XML形式のオブジェクトデータを読み込む</summary>
/// <remarks>
/// </remarks>
///****************************************************************************
namespace common
{
    public class clsXmlFile
    {
        //****************************************************************
        // 変数のインスタンス化
        //****************************************************************
        private XmlSerializer serializer = null;

        ///*************************************************************************
        /// <summary>コンストラクタ</summary>
        /// <param name="typeData">Type:保存対象クラスのTyoe型</param>
        /// <returns>
        /// </returns>
        ///*************************************************************************
        public clsXmlFile(Type typeData)
        {
            try
            {
                // XmlSerializer throws here for types it cannot serialize; the exception is caught
                // and the instance is still created.
                serializer = new XmlSerializer(typeData);
            }
            catch (Exception)
            {
                StackTrace err = new StackTrace();
            }
        }

        ///*************************************************************************
        /// <summary>XMLデータをファイルに保存する</summary>
        /// <param name="sFilePath">String:保存するXMLファイルパス名</param>
        /// <param name="objSaveClass">Object:保存対象クラスのインスタンス</param>
        /// <remarks>
        /// </remarks>
        ///*************************************************************************
        public bool Save(string sFilePath, object objSaveClass)
        {

            return Save(sFilePath, objSaveClass, "");
        }

        ///*************************************************************************
        /// <summary>XMLデータ暗号化して保存する</summary>
        /// <param name="sFilePath">String:保存するXMLファイルパス名</param>
        /// <param name="objSaveClass">Object:保存対象クラスのインスタンス</param>
        /// <param name="sCryptKey">String:暗号化キーワード</param>
        /// <remarks>
        /// </remarks>
        ///*************************************************************************
        public bool Save(string sFilePath, object objSaveClass, string sCryptKey)
        {
            try
            {
                // Creates the parent directory when the path names one that is missing; a bare
                // file name has an empty directory part and is written relative to the current
                // directory.
                if (!string.IsNullOrEmpty(Path.GetDirectoryName(sFilePath)) && !Directory.Exists(Path.GetDirectoryName(sFilePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(sFilePath));
                }

                if (!string.IsNullOrEmpty(sCryptKey))
                {
                    DESCryptoServiceProvider encryptService = new DESCryptoServiceProvider();
                    // DES uses an 8-byte key and an 8-byte IV, so both are filled from the same
                    // leading bytes of the key string and end up identical.
                    encryptService.Key = ConvertKeyBytes(sCryptKey, encryptService.Key.Length);
                    encryptService.IV = ConvertKeyBytes(sCryptKey, encryptService.IV.Length);

                    byte[] writeBuffer;
                    // Serializes to memory first, so a serialization failure happens before
                    // FileMode.Create empties an existing file.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        serializer.Serialize(ms, objSaveClass);
                        writeBuffer = ms.ToArray();
                    }

                    using (FileStream fsWrite = new FileStream(sFilePath, FileMode.Create, FileAccess.Write))
                    {
                        ICryptoTransform transform = encryptService.CreateEncryptor();
                        // Disposing the CryptoStream writes the final padded block; the file is
                        // incomplete until this block ends.
                        using (CryptoStream csEncript = new CryptoStream(fsWrite, transform, CryptoStreamMode.Write))
                        {
                            csEncript.Write(writeBuffer, 0, writeBuffer.Length);
                        }
                    }
                }
                else
                {
                    // Without a key the object is written straight to the file, replacing any
                    // existing content.
                    using (FileStream fsWrite = new FileStream(sFilePath, FileMode.Create))
                    {
                        serializer.Serialize(fsWrite, objSaveClass);
                    }
                }
                return true;
            }
            catch (Exception )
            {
                StackTrace err = new StackTrace();
                return false;
            }
        }

        ///*************************************************************************
        /// <summary>XMLファイルを読み込む</summary>
        /// <param name="sFilePath">String:読み込み対象ファイルパス</param>
        /// <param name="typeLoadClass">Type:読み込むクラスのインスタンス型情報</param>
        /// <param name="objLoadClass">Object:読み込んだクラスのインスタンス</param>
        /// <returns>true:正常 false:エラー発生</returns>
        /// <remarks>
        /// </remarks>
        ///*************************************************************************
        public static bool Load(string sFilePath, Type typeLoadClass, out object objLoadClass)
        {
            // An empty key makes the overload below read the file as plain XML without checking
            // its header.
            return Load(sFilePath, typeLoadClass, "", out objLoadClass);
        }

        ///*************************************************************************
        /// <summary>暗号化解除してXMLファイルを読み込む</summary>
        /// <param name="sFilePath">String:読み込み対象ファイルパス</param>
        /// <param name="typeLoadClass">Type:読み込むクラスのインスタンス型情報</param>
        /// <param name="objLoadClass">Object:読み込んだクラスのインスタンス</param>
        /// <param name="sCryptKey">String:暗号化キー</param>
        /// <returns>true:正常 false:エラー発生</returns>
        /// <remarks>
        /// </remarks>
        ///*************************************************************************
        public static bool Load(string sFilePath, Type typeLoadClass, string sCryptKey, out object objLoadClass)
        {
            // objLoadClass is null on every failure path, because it is only assigned after a
            // successful Deserialize.
            objLoadClass = null;
            try
            {
                // Stays true, meaning decrypt, when a key is given and either the file is no
                // longer than the 21-character declaration or its first read returns nothing.
                bool isCrypt = true;

                if (string.IsNullOrEmpty(sCryptKey))
                {
                    isCrypt = false;
                }
                else
                {
                    using (FileStream fileRead = new FileStream(sFilePath, FileMode.Open, FileAccess.Read))
                    {
                        if (fileRead.Length > "<?xml version=\"1.0\"?>".Length)
                        {
                            byte[] fileHead = new byte[256];
                            if (fileRead.Read(fileHead, 0, fileHead.Length) > 0)
                            {

                                string sFileHead = "";
                                int nFileHeadPos = 0;
                                // A first byte FF or a second byte FE is taken as a UTF-16
                                // byte-order mark: the 256 bytes decode as 128 characters, and the
                                // comparison starts after the mark at index 1. Otherwise the bytes
                                // decode as ASCII from index 0.
                                if (fileHead[0] == 0xFF || fileHead[1] == 0xFE)
                                {
                                    sFileHead = Encoding.Unicode.GetString(fileHead);
                                    nFileHeadPos = 1;
                                }
                                else
                                {
                                    sFileHead = Encoding.ASCII.GetString(fileHead);
                                    nFileHeadPos = 0;
                                }

                                // Only a file whose header starts with exactly this declaration is
                                // read as plain XML; anything else, including a declaration with
                                // more attributes, is decrypted.
                                if (sFileHead.Substring(nFileHeadPos, "<?xml version=\"1.0\"?>".Length).CompareTo("<?xml version=\"1.0\"?>") != 0)
                                {
                                    isCrypt = true;
                                }
                                else
                                {
                                    isCrypt = false;
                                }
                            }
                        }
                    }
                }

                if (isCrypt)
                {
                    // A wrong key normally ends in a padding error on the last block, and the
                    // caught exception makes Load return false.
                    DESCryptoServiceProvider decryptService = new DESCryptoServiceProvider();
                    decryptService.Key = ConvertKeyBytes(sCryptKey, decryptService.Key.Length);
                    decryptService.IV = ConvertKeyBytes(sCryptKey, decryptService.IV.Length);

                    using (FileStream fsRead = new FileStream(sFilePath, FileMode.Open, FileAccess.Read))
                    {
                        ICryptoTransform transform = decryptService.CreateDecryptor();
                        CryptoStream csDecript = new CryptoStream(fsRead, transform, CryptoStreamMode.Read);
                        using (MemoryStream ms = new System.IO.MemoryStream())
                        {
                            // Decrypts in 256-byte chunks into memory until Read returns 0, then
                            // rewinds the stream to its start, because Deserialize reads from the
                            // current position.
                            byte[] xmlFile = new byte[256];
                            int xmlLen;

                            // 暗号化したXMLファイルを対象クラスにデシリアライズ
                            while ((xmlLen = csDecript.Read(xmlFile, 0, xmlFile.Length)) > 0)
                            {
                                ms.Write(xmlFile, 0, xmlLen);
                            }
                            xmlFile = null;

                            XmlSerializer serializer = new XmlSerializer(typeLoadClass);
                            ms.Position = 0;
                            objLoadClass = serializer.Deserialize(ms);
                        }
                    }
                }
                else
                {
                    XmlSerializer serializer = new XmlSerializer(typeLoadClass);
                    using (FileStream fsRead = new FileStream(sFilePath, FileMode.Open))
                    {
                        // The plain file is parsed into an XmlDocument first. With XmlResolver
                        // null, no external DTD or entity is fetched, and PreserveWhitespace keeps
                        // whitespace-only text. The root element is then handed to the serializer
                        // through an XmlNodeReader.
                        XmlDocument document = new XmlDocument();
                        document.XmlResolver = null;
                        document.PreserveWhitespace = true;
                        document.Load(fsRead);
                        XmlNodeReader reader = new XmlNodeReader(document.DocumentElement);
                        objLoadClass = serializer.Deserialize(reader);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                StackTrace err = new StackTrace();
                return false;
            }
        }

        ///*************************************************************************
        /// <summary>文字列のバイト配列の変換する</summary>
        /// <param name="sCryptKey">String:変換で使うキー文字列</param>
        /// <param name="nSize">Int:生成するバイト配列のサイズ</param>
        /// <returns>byte[]:変換後のバイト配列</returns>
        /// <remarks>
        /// </remarks>
        ///*************************************************************************
        static byte[] ConvertKeyBytes(string sCryptKey, int nSize)
        {
            // Copies the key's UTF-8 bytes into an array of nSize bytes, cutting longer keys and
            // padding shorter ones with zeros. Example: "abc" with nSize 8 gives 61 62 63 00 00 00
            // 00 00, so keys that share their first 8 bytes act alike.
            try
            {
                byte[] sBytes = Encoding.UTF8.GetBytes(sCryptKey);
                byte[] nBytes = new byte[nSize];
                for (int i = 0; i < nBytes.Length; i++)
                {
                    if (i < sBytes.Length)
                    {
                        nBytes[i] = sBytes[i];
                    }
                    else
                    {
                        nBytes[i] = 0;
                    }
                }

                return nBytes;
            }
            catch (Exception)
            {
                StackTrace err = new StackTrace();
                return null;
            }
        }
    }
}
